namespace Drarelin
{
    /// <summary>
    /// How a coin count changed: by the automatic rate or by a player's action.
    /// </summary>
    public enum CountUpdateType
    {
        AUTO_ADD,
        MANUAL_ADD
    }
}
