using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// The game's screen-wide UI state: the popups and the white flash of a hit.
    /// </summary>
    public class UIManager
    {
        #region Variables
        public PopupManager popupManager = new PopupManager();

        public float flashDuration = 0.2f;
        private float flashStart = -1000f;

        /// <summary>
        /// Opacity of the white screen overlay: 1 when a flash starts, fading to 0 over
        /// flashDuration.
        /// </summary>
        public float flashAlpha
        {
            get
            {
                return Mathf.Lerp(1f, 0f, (Time.time - flashStart) / flashDuration);
            }
        }
        #endregion Variables

        #region Functions
        public void FlashWhite()
        {
            flashStart = Time.time;
        }
        #endregion Functions
    }
}
