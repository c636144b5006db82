namespace Drarelin
{
    /// <summary>
    /// The sounds the audio manager plays.
    /// </summary>
    public enum SoundName
    {
        FRAPPE_1,
        FRAPPE_2,
        FRAPPE_3,
        CHAT_CHARGE
    }
}
