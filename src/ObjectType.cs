/*
 * Kinds of map object. NumTypes is 10 and DamagedBlock comes after it at 11; Empty, Nothing and
 * Unknown all equal None.
 */
namespace CymeVan
{
    public enum ObjectType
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
        NumTypes = 10,
        DamagedBlock = 11,
        Empty = None,
        Nothing = None,
        Unknown = None
    };
}
