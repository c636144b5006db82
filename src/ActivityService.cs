using System;

namespace Drarelin
{
    /// <summary>
    /// Coins and multiplier of one activity. A manual tap pays its base gain times the current
    /// multiplier, and every gain is reported to the listeners of onCoinGain.
    /// </summary>
    public class ActivityService
    {
        #region Variables
        public ActivityName activityName;

        public double coins;
        public double baseManualGain = 1;

        public int maxActivityMultiplier = 1;
        public float onAcitivityTime;

        public event Action<double, CountUpdateType, CoinParticle, ActivityName> onCoinGain;

        private int activityMultiplier = 1;

        /// <summary>
        /// Kept between 1 and maxActivityMultiplier.
        /// </summary>
        public int ActivityMultiplier
        {
            get
            {
                return activityMultiplier;
            }
            set
            {
                activityMultiplier = Math.Max(1, Math.Min(maxActivityMultiplier, value));
            }
        }

        public double manualGain
        {
            get
            {
                return baseManualGain * ActivityMultiplier;
            }
        }
        #endregion Variables

        #region Functions
        public ActivityService(ActivityName name)
        {
            activityName = name;
        }

        public void ManualIncrement()
        {
            ManualIncrement(manualGain);
        }

        public void ManualIncrement(double inc)
        {
            coins += inc;
            if (onCoinGain != null)
            {
                onCoinGain(inc, CountUpdateType.MANUAL_ADD, null, activityName);
            }
        }

        public void ResetActivityMultiplier()
        {
            ActivityMultiplier = 1;
        }
        #endregion Functions
    }
}
