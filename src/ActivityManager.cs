using HedgehogTeam.EasyTouch;
using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// Starts its activity when its box on the map is touched: the camera takes the activity's
    /// close-up view, and the wide view again when the activity exits.
    /// </summary>
    public class ActivityManager : MonoBehaviour
    {
        #region Variables
        public ActivityName activityName;
        public ActivityService activityService;
        public ScriptableObject activityLDParams;
        public BaseActivityObject activityObject;

        public POVCollection povCollection;
        public Camera mainCamera;
        public CommonActivityUI commonActivityUI;

        // The running activity, null when none runs.
        public ActivityBehaviour currentActivity;
        #endregion Variables

        #region Functions
        private void Awake()
        {
            switch (activityName)
            {
                case ActivityName.BOXE:
                    activityService = new BoxeService();
                    activityLDParams = Resources.Load<BoxeLD>("BoxeLD");
                    break;
            }
            EasyTouch.On_TouchStart += OnTouchStart;
        }

        private void OnDestroy()
        {
            EasyTouch.On_TouchStart -= OnTouchStart;
        }

        private void OnTouchStart(Gesture gesture)
        {
            if (currentActivity != null || gesture.pickedObject == null)
            {
                return;
            }
            POVCollectionItem item = povCollection.GetByCollider(gesture.pickedObject.GetComponent<BoxCollider>());
            if (item != null && item.name == activityName)
            {
                StartActivity();
            }
        }

        public void StartActivity()
        {
            switch (activityName)
            {
                case ActivityName.BOXE:
                    currentActivity = gameObject.AddComponent<BoxeBehaviour>();
                    break;
            }
            currentActivity.Init(this);
            povCollection.GetByActivity(activityName).closeup.cameraPOV.ToCamera(mainCamera);
        }

        /// <summary>
        /// Called by the activity as it is destroyed.
        /// </summary>
        public void OnActivityExit()
        {
            currentActivity = null;
            povCollection.GetByActivity(activityName).wide.cameraPOV.ToCamera(mainCamera);
        }
        #endregion Functions
    }
}
