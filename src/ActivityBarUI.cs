using UnityEngine;
using UnityEngine.UI;

namespace Drarelin
{
    /// <summary>
    /// The activity bar: multiplier text, berserk gauge, berserk timer and activity picto.
    /// </summary>
    public class ActivityBarUI : MonoBehaviour
    {
        #region Variables
        // Its animator plays "up" or "down" when the multiplier changes.
        public Animator currentGameMultContainer;
        public Text currentGameMult;
        public Slider jauge;
        public Slider gameTimer;
        public Image gamePicto;
        #endregion Variables
    }
}
