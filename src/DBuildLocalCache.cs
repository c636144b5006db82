using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// The game data bundled with the build, used until a save exists.
    /// </summary>
    public class DBuildLocalCache : ScriptableObject
    {
        #region Variables
        public long lastUpdateTimestamp;

        /// <summary>
        /// The game data as JSON text.
        /// </summary>
        public string baseGameData;
        #endregion Variables

        #region Functions
        /// <summary>
        /// The Resources path of the game type's cache.
        /// </summary>
        public static string GetPath(GameType gameType)
        {
            return "DBuildLocalCache_" + gameType;
        }
        #endregion Functions
    }
}
