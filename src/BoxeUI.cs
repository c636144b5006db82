using UnityEngine;
using UnityEngine.UI;

namespace Drarelin
{
    /// <summary>
    /// The boxing screen: notes spawn in noteSpawnZone and fall through eventZone, where taps hit
    /// them, down to bottomZone, under which they are gone.
    /// </summary>
    public class BoxeUI : ActivityUI
    {
        #region Variables
        public GameObject noteSpawnZone;
        public GameObject eventZone;
        public GameObject leftCursor;
        public GameObject rightCursor;
        public GameObject bottomZone;

        public Text successText;
        public string[] successLevels = { "Good!", "Great!", "Awesome!", "Perfect!" };
        public float successTextDuration = 1f;

        private float successTextTime;
        #endregion Variables

        #region Functions
        /// <summary>
        /// Shows the success level of a multiplier progress from 0 (multiplier 1) to 1 (maximum).
        /// </summary>
        public void ShowSuccessText(float multPercent)
        {
            successText.text = successLevels[Mathf.RoundToInt(Mathf.Lerp(0, successLevels.Length - 1, multPercent))];
            successText.gameObject.SetActive(true);
            successTextTime = Time.time;
        }

        private void Update()
        {
            if (successText.gameObject.activeSelf && Time.time - successTextTime >= successTextDuration)
            {
                successText.gameObject.SetActive(false);
            }
        }
        #endregion Functions
    }
}
