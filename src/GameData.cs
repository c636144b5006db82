using System.Collections.Generic;

namespace Drarelin
{
    /// <summary>
    /// The game data served by the data server, as saved in the cache.
    /// </summary>
    [System.Serializable]
    public class GameData
    {
        #region Variables
        public List<ImpactMeasureQuestionData> impactMeasurementQuestions = new List<ImpactMeasureQuestionData>();
        public List<PopupEventData> healthSuccesses = new List<PopupEventData>();
        public List<PopupEventData> advices = new List<PopupEventData>();
        public List<GameSuccessElementData> gamesuccesses = new List<GameSuccessElementData>();
        public List<RDVEventData> rdvs = new List<RDVEventData>();
        #endregion Variables
    }
}
