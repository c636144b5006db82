/*
 * Serializable shapes for app version info: one VersionInfo per game type, holding a bundle
 * version, an update flag and lists of id/value texts for the message and button labels and link.
 * getVersionInfo picks the entry for a game type.
 */
using System.Collections.Generic;

namespace Drarelin
{
    [System.Serializable]
    public class VersionInfo
    {
        public string bundleVersion;
        public bool updateNeeded;
        public List<VersionInfoTexts> message;
        public List<VersionInfoTexts> downloadButtonLabel;
        public List<VersionInfoTexts> downloadButtonLink;
        public List<VersionInfoTexts> closeButtonLabel;
    }

    [System.Serializable]
    public class VersionInfoGameTypes
    {
        public VersionInfo SMOKITTEN;
        public VersionInfo SMOKITTEN_PARK;
        public VersionInfo SMOKITTEN_B2B;

        /// <summary>
        /// Returns the field named after the type; any other game type gives null.
        /// </summary>
        public VersionInfo getVersionInfo(GameType type)
        {
            switch (type)
            {
                case GameType.SMOKITTEN: return SMOKITTEN;
                case GameType.SMOKITTEN_PARK: return SMOKITTEN_PARK;
                case GameType.SMOKITTEN_B2B: return SMOKITTEN_B2B;
            }

            return null;
        }
    }

    [System.Serializable]
    public class VersionInfoTexts
    {
        public string id;
        public string value;
    }
}
