/*
 * Names elevator animations; Idle, at zero, is the only one.
 */
namespace CymeVan
{
    enum ElevatorAnim
    {
        Idle = 0,
    };
}
