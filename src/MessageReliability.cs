namespace CymeVan
{
    /// <summary>
    /// Values for NetMessage.reliable and NetMessage.forward; Send tests them against 1.
    /// </summary>
    public enum MessageReliability
    {
        UNRELIABLE = 0,
        RELIABLE = 1,
    };
}
