namespace Drarelin
{
    /// <summary>
    /// The activities of the map.
    /// </summary>
    public enum ActivityName
    {
        BOXE
    }
}
