using System.Collections.Generic;
using Newtonsoft.Json;

namespace Drarelin
{
    /// <summary>
    /// Base of the game data events: keys translated into title and message, and a condition
    /// computed on the parser thread with a copy of the scheduler's arguments.
    /// </summary>
    [System.Serializable]
    public class GameDataEvent
    {
        #region Variables
        public int id;
        public string idGSheet;
        public string conditionExpr;
        public string titleKey;
        public string messageKey;
        public string title;
        public string message;
        public SchedulerEventType eventType;

        /// <summary>
        /// The scheduler's condition arguments as copied for the parser thread.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, double> argumentValues = new Dictionary<string, double>();

        /// <summary>
        /// The condition's value at the last evaluation; false when it failed.
        /// </summary>
        [JsonIgnore]
        public bool conditionResult;
        #endregion Variables

        #region Functions
        public virtual void Initialize()
        {
            Translate();
        }

        public virtual void Translate()
        {
            title = titleKey.Translate(TranslationFailDefault.WARNING);
            message = messageKey.Translate(TranslationFailDefault.WARNING);
        }

        public void RefreshArgumentValues()
        {
            argumentValues = new Dictionary<string, double>(GameController.instance.scheduleService.scheduler.conditionArguments);
        }
        #endregion Functions
    }
}
