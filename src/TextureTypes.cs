/*
 * Texture kinds, numbered the same as ObjectType from None up to NumTypes but without its aliases.
 */
namespace CymeVan
{
    public enum TextureTypes
    {
        None = 0,
        Player = 1,
        BreakableBlock = 2,
        Block = 3,
        Bomb = 4,
        FakeBomb = 5,
        Flame = 6,
        Elevator = 7,
        PowerUp = 8,
        GasCloud = 9,
        NumTypes = 10
    };
}
