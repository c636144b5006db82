using System.Collections.Generic;

namespace Drarelin
{
    /// <summary>
    /// The arguments the events' conditions may name, taken from the schedule.
    /// </summary>
    public class Scheduler
    {
        #region Variables
        public ScheduleService scheduleService;

        /// <summary>
        /// "days": whole days since the program's start; "progress": 0..1 through the program.
        /// </summary>
        public Dictionary<string, double> conditionArguments = new Dictionary<string, double>();
        #endregion Variables

        #region Functions
        public Scheduler(ScheduleService scheduleService)
        {
            this.scheduleService = scheduleService;
        }

        public void UpdateConditionArguments()
        {
            conditionArguments["days"] = scheduleService.GetDaysSinceStart();
            conditionArguments["progress"] = scheduleService.GetNormalizedProgress();
        }
        #endregion Functions
    }
}
