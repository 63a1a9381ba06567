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
        /// <summary>
        /// EndOfList is followed by further values, so it does not mark the last value.
        /// </summary>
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
        FinishLine = 27

    };

}
