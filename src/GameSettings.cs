using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// The build's settings, loaded from Resources/GameSettings.
    /// </summary>
    public class GameSettings : ScriptableObject
    {
        #region Variables
        public GameType gameType;
        public ReleaseType releaseType;

        /// <summary>
        /// Base URL of the data server, ending with '/'.
        /// </summary>
        public string dataServerUrl;
        public string localizationSourceUrl;

        public int programLengthDays = 28;
        #endregion Variables
    }
}
