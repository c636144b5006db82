/*
 * More event data classes: a local notification with translation keys and a display condition, an
 * RDVEventData with duration, multiplier and ratio, a tutorial story element with its type, and a
 * popup event with source fields. The first two are declared outside the Drarelin namespace.
 */
#pragma warning disable 169
#pragma warning disable 649
#pragma warning disable 108
#pragma warning disable 114

using Newtonsoft.Json;

[System.Serializable]
public class LocalNotificationEventData
{
    public LocalNotificationEventType type;
    public string titleKey;
    public string messageKey;
    public double displayConditions;
}

public class RDVEventData : Drarelin.GameDataEvent
{
    public double rdvDuration;
    /// <summary>
    /// The field initializers, 1 and 0.5, stay in place when the JSON leaves these fields out.
    /// </summary>
    public double rdvMultiplier = 1d;
    public double rdvRatio = 0.5;
}

namespace Drarelin
{
    [System.Serializable]
    public class TutoElementData : StoryElementData
    {
        public TutoElementType tutoType;

        /// <summary>
        /// Prints the title rather than the conversation fields used by the base ToString.
        /// </summary>
        public override string ToString()
        {
            return "[TutoElementData] " + id + " " + title;
        }
    }

    public class PopupEventData : GameDataEvent
    {
        public string src;
        public string srcurl;
    }
}
