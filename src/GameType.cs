/*
 * The build's game variant; GetPath makes DBuildLocalCache_SMOKITTEN from SMOKITTEN.
 */
namespace Drarelin
{
    public enum GameType
    {
        SMOKITTEN,
        SMOKITTEN_PARK,
        SMOKITTEN_B2B
    }
}
