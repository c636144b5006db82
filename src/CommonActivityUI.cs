using UnityEngine;
using UnityEngine.UI;

namespace Drarelin
{
    /// <summary>
    /// The UI every activity shares: the bar, the coin texts and the coins-per-second text.
    /// </summary>
    public class CommonActivityUI : MonoBehaviour
    {
        #region Variables
        public ActivityBarUI barUI;
        public Sprite[] activityPicto;
        public CoinTextPool coinTextPool;
        public Text coinRateText;
        #endregion Variables
    }
}
