/*
 * Object animations: Idle is zero and Invalid is one.
 */
namespace CymeVan
{
    public enum ObjectAnim
    {
        OBJECTANIM_Idle = 0,
        OBJECTANIM_Invalid = 1  
    };
}
