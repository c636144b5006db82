/*
 * Save settings: encryption is off by default, and files go to a "saves" folder under
 * persistentDataPath.
 */
using UnityEngine;

namespace Drarelin
{
    public static class SaveManager
    {
        #region Variables
        public static bool ENCRYPT = false;

        public static string saveGameFolder
        {
            get
            {
                return System.IO.Path.Combine(Application.persistentDataPath, "saves");
            }
        }
        #endregion Variables
    }
}
