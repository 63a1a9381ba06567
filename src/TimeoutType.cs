/*
 * Timeout choices; Balanced has the same value as BombsGas, which is zero.
 */
namespace CymeVan
{
    public enum TimeoutType
    {
        BombsGas = 0,
        Bombs = 1,
        Gas = 2,
        Balanced = BombsGas
    };
}
