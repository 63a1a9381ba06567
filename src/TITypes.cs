/*
 * Says which tile table a TilesInfo describes, with one value for each table, from blocks to
 * power-ups. CBombTI stores CBombTI, which is 3.
 */
namespace CymeVan
{
    public enum TITypes
    {
        CBlockTI = 0,
        CBlock2TI = 1,
        CBlock3TI = 2,
        CBombTI = 3,
        CBombExplodeTI = 4,
        CBoxBurnTI = 5,
        CBreakableBlockTI = 6,
        CBreakableBlock2TI = 7,
        CElevatorTI = 8,
        CElevatorHidersBottomTI = 9,
        CElevatorHidersTopTI = 10,
        CFlamesTI = 11,
        CGasCloudTI = 12,
        CPlayerTI = 13,
        CPowerUpBeansTI = 14,
        CPowerUpBombTI = 15,
        CPowerUpGasTI = 16
    };
}
