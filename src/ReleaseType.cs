/*
 * The build kind set in GameSettings.releaseType: development or release.
 */
namespace Drarelin
{
    public enum ReleaseType
    {
        DEV,
        RELEASE
    }
}
