/*
 * The two kinds of impact measurement question: single choice or scale.
 */
namespace Drarelin
{
    public enum ImpactMeasureQType
    {
        SINGLE_CHOICE,
        SCALE
    }
}
