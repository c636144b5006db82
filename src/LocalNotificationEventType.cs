/// <summary>
/// The kinds of local notification event; this enum sits in the global namespace, not Drarelin.
/// </summary>
public enum LocalNotificationEventType
{
    ADVICE,
    HEALTH_SUCCESS,
    RDV
}
