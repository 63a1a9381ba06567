/*
 * Lists what a level-editor tile can hold, numbered from zero. Mine_0 to Mine_9 follow FinishLine
 * and take the values 28 to 37.
 */
namespace CymeVan
{
    public enum EditorObject
    {
        Clear = 0,
        SolidBlock = 1,
        DestroyedBlock = 2,
        Hole = 3,
        Crate = 4,
        SpawnPoint = 5,
        Elevator = 6,
        Gas = 7,
        Fluid = 8,
        Powerup_Gas = 9,
        Powerup_Bomb = 10,
        Powerup_Beans = 11,
        EndOfList = 12,
        Bomb = 13,
        FlameRight = 14,
        RunningGuyRight = 15,

        Flag0 = 16,
        Flag1 = 17,
        Flag2 = 18,
        Flag3 = 19,
        Flag4 = 20,
        Flag5 = 21,
        Flag6 = 22,
        Flag7 = 23,
        Flag8 = 24,
        Flag9 = 25,
        MineMarker = 26,
        FinishLine = 27,
        Mine_0, Mine_1, Mine_2, Mine_3, Mine_4, Mine_5, Mine_6, Mine_7, Mine_8, Mine_9,
        /// <summary>
        /// These aliases reuse mine values: Gas_CenterUp equals Mine_0 (28) and Gas_EdgeUnknown
        /// equals Mine_9 (37). Because of this, a switch cannot use both names of a pair as cases.
        /// </summary>
        Gas_CenterUp = Mine_0,
        Gas_EdgeUnknown = Mine_9,
        Empty = Clear,
        NONE = -1,

    };

}
