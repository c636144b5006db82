using HedgehogTeam.EasyTouch;
using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// A running activity, added by its ActivityManager. It gets the touches and a PlayUpdate each
    /// frame until ActivityExit destroys it, which removes its UI and gives the map back.
    /// </summary>
    public class ActivityBehaviour : MonoBehaviour
    {
        #region Variables
        public ActivityUI activityUI;
        public ActivityManager activityManager;
        public CommonActivityUI commonActivityUI;
        public GameController game;

        // Coins per second the activity earns without taps.
        public double coinPerSecond;
        #endregion Variables

        #region Functions
        public virtual void Init(ActivityManager mngr)
        {
            activityManager = mngr;
            game = GameController.instance;
            commonActivityUI = mngr.commonActivityUI;
            EasyTouch.On_TouchStart += OnTouchDown;
            EasyTouch.On_TouchUp += OnTouchUp;
            mngr.activityService.onCoinGain += OnCoinGain;
        }

        /// <summary>
        /// Clones the activity's UI prefab beside the common activity UI.
        /// </summary>
        public void LoadActivityUI(string uiName)
        {
            GameObject ui = Instantiate(Resources.Load<GameObject>(uiName), commonActivityUI.transform.parent);
            activityUI = ui.GetComponent<ActivityUI>();
        }

        public virtual void Start()
        {
        }

        protected void Update()
        {
            PlayUpdate();
        }

        public virtual void PlayUpdate()
        {
        }

        public virtual void ActivityExit()
        {
            Destroy(this);
        }

        protected virtual void OnTouchDown(Gesture gesture)
        {
        }

        protected virtual void OnTouchUp(Gesture gesture)
        {
        }

        public virtual void OnCoinGain(double inc, CountUpdateType type, CoinParticle particle, ActivityName sourceActivity)
        {
        }

        /// <summary>
        /// The multiplier container plays "up" when the multiplier grows (factor above 1) and "down"
        /// when it shrinks.
        /// </summary>
        public void MultiplierChange(float factor)
        {
            commonActivityUI.barUI.currentGameMultContainer.SetTrigger(factor > 1f ? "up" : "down");
        }

        public virtual void OnDestroy()
        {
            EasyTouch.On_TouchStart -= OnTouchDown;
            EasyTouch.On_TouchUp -= OnTouchUp;
            activityManager.activityService.onCoinGain -= OnCoinGain;
            Destroy(activityUI.gameObject);
            commonActivityUI.barUI.currentGameMultContainer.gameObject.SetActive(false);
            activityManager.OnActivityExit();
        }
        #endregion Functions
    }
}
