/*
 * Event data classes filled by Json.NET. GameSuccessElementData maps its variable key to a success
 * type once deserialization finishes. ImpactMeasureQuestionData sets its scheduler event type and
 * translates itself on Initialize. Translation resolves the title, the message and an answers JSON
 * string, which is then parsed into label and value lists.
 */
#pragma warning disable 169
#pragma warning disable 649
#pragma warning disable 108
#pragma warning disable 114


using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Drarelin
{




    [System.Serializable]
    public class GameSuccessElementData : GameDataEvent
    {
        /// <summary>
        /// Maps each variable key found in the data to a success type; any key not listed gives
        /// UNKNOWN.
        /// </summary>
        public static Dictionary<string, GameSuccessType> gameSuccessTypeKeys = new Dictionary<string, GameSuccessType>()
        {
            { "tps_consec", GameSuccessType.SESSION_TIME},
            { "tps_total", GameSuccessType.ACC_TIME},
            { "nb_clics_total", GameSuccessType.TOTAL_CLICKS},
            { "nb_papillon", GameSuccessType.COLLECTED_BUTTERFLIES},
            { "nb_seq_lettre", GameSuccessType.NB_KONG_COLLECTED},
            { "nb_combo_max", GameSuccessType.NB_COMBO_MAX},
            { "nb_crabe", GameSuccessType.NB_CRAB},
            { "niceblob", GameSuccessType.NICE_BLOB},
            { "nb_bossCrabe", GameSuccessType.NB_CRAB_BOSS},
            { "nb_divin", GameSuccessType.NB_DIVIN},
            { "nb_berserk", GameSuccessType.NB_BERSERK},
            { "poids_fishtotal", GameSuccessType.POIDS_FISH_TOTAL},
            { "nb_seq_fruits", GameSuccessType.NB_SEQ_FRUITS},
            { "nb_solo", GameSuccessType.NB_SOLO},
            { "tps_debut", GameSuccessType.TPS_DEBUT}
        };

        public GameSuccessType gameSuccessType;

        public string variable;
        public float multiplier;
        public float variableValue;

        public float multiplierDuration;


        /// <summary>
        /// Runs after Json.NET has filled the fields. It resets the type first, so a serialized
        /// gameSuccessType is always replaced, and a null or unknown variable yields UNKNOWN.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            gameSuccessType = GameSuccessType.UNKNOWN;
            if (variable != null && gameSuccessTypeKeys.ContainsKey(variable))
            {
                gameSuccessType = gameSuccessTypeKeys[variable];
            }
        }
    }





    /// <summary>
    /// Both lists stay null unless the answers JSON supplies them.
    /// </summary>
    [System.Serializable]
    public class AnswersAndValuesPairs
    {
        public List<string> answersLabels = null;
        public List<int> answersValues = null;
    }

    [System.Serializable]
    public class ImpactMeasureQuestionData : GameDataEvent
    {
        public ImpactMeasureQType questionType;
        public double displayConditions;
        public string displayConditionsInfos;
        public string answersKey;

        /// <summary>
        /// Not serialized; becomes true once the answers JSON parses. A later failed parse leaves
        /// isValid and answers as they were.
        /// </summary>
        [System.NonSerialized]
        public bool isValid = false;

        public AnswersAndValuesPairs answers;

        public override void Initialize()
        {
            eventType = SchedulerEventType.ImpactMeasure;
            Translate();
        }

        /// <summary>
        /// Translation failures fall back to the WARNING default. A parse error of the answers
        /// string is logged with the id and the raw string, and is not thrown.
        /// </summary>
        public override void Translate()
        {
            base.Translate();
            title = titleKey.Translate(TranslationFailDefault.WARNING);
            message = messageKey.Translate(TranslationFailDefault.WARNING);
            string answersString = answersKey.Translate(TranslationFailDefault.WARNING);
            try
            {
                var ans = JsonConvert.DeserializeObject<AnswersAndValuesPairs>(answersString);
                this.answers = ans;
                this.isValid = true;
            }
            catch (System.Exception)
            {
                UnityEngine.Debug.LogError("[ImpactMeasureQuestionData] error parsing answers for " + id + " (" + answersString + ")");
            }
        }
    }

}
