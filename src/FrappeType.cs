namespace Drarelin
{
    /// <summary>
    /// The kind of punch a boxing tap made.
    /// </summary>
    public enum FrappeType
    {
        NONE,
        FAILED,
        LEFT,
        RIGHT,
        BOTH,
        CHARGE
    }
}
