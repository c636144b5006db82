using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// The punching ball prop of the boxing activity, with its cat, punch effects and note prefabs.
    /// </summary>
    public class PunchingBallObject : BaseActivityObject
    {
        #region Variables
        public GameObject cat;
        public Animator punchingBallAnimator;
        public GameObject chargedFrapFx;
        public GameObject lowFrapFx;

        // Left, Right, double, long Left, long Right, mult double, mult Left, mult Right, berserk.
        public GameObject[] notes;
        #endregion Variables
    }
}
