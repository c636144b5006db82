namespace Drarelin
{
    /// <summary>
    /// The quitting program's schedule, from the profile's program start.
    /// </summary>
    public class ScheduleService
    {
        #region Variables
        public System.DateTime programStart = System.DateTime.Now;

        public Scheduler scheduler;
        #endregion Variables

        #region Functions
        public ScheduleService()
        {
            scheduler = new Scheduler(this);
        }

        /// <summary>
        /// Whole days since the program's start.
        /// </summary>
        public int GetDaysSinceStart()
        {
            return (int)System.Math.Floor((System.DateTime.Now - programStart).TotalDays);
        }

        /// <summary>
        /// 0 at the program's start, 1 at its end and after, over the settings' program length.
        /// </summary>
        public double GetNormalizedProgress()
        {
            double days = (System.DateTime.Now - programStart).TotalDays;
            return System.Math.Clamp(days / GameController.instance.gameSettings.programLengthDays, 0d, 1d);
        }
        #endregion Functions
    }
}
