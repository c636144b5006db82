/*
 * The event kinds of GameDataEvent.eventType; values count from 0 in declared order.
 */
namespace Drarelin
{
    public enum SchedulerEventType
    {
        Advice,
        HealthSuccess,
        GameSuccess,
        Rdv,
        Story,
        Tuto,
        ImpactMeasure
    }
}
