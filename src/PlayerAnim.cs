/*
 * Player animation numbers, zero to five; GameTypes compares against Died.
 */
namespace CymeVan
{
    public enum PlayerAnim
    {
        CaughtFire = 0,
        Died = 1,
        VictoryDance = 2,
        Idle = 3,
        Walk = 4,
        RunOnFire = 5,
    };
}
