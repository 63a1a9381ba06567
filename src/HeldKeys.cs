namespace CymeVan
{
    /// <summary>
    /// Key bits an AI holds through SetKeysHeld; the same bits as DSKeys that ProcessKeys reads.
    /// button1 is bit 1, which a player with no controller keeps as its bomb button.
    /// </summary>
    public enum HeldKeys
    {
        button1 = DSKeys.KEY_A,
        right = DSKeys.KEY_RIGHT,
        left = DSKeys.KEY_LEFT,
        up = DSKeys.KEY_UP,
        down = DSKeys.KEY_DOWN,
    };
}
