/*
 * Power-up kinds: None is zero, then Bomb, Gas and Beans.
 */
namespace CymeVan
{
    public enum PowerType
    {
        None = 0,
        Bomb = 1,
        Gas = 2,
        Beans =3,
    };
}
