namespace Drarelin
{
    /// <summary>
    /// What Translate does when a term is missing.
    /// </summary>
    public enum TranslationFailDefault
    {
        /// <summary>Logs a warning and gives the key back.</summary>
        WARNING
    }
}
