using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// Level-design values of the boxing activity (Resources/BoxeLD.json).
    /// </summary>
    public class BoxeLD : ScriptableObject
    {
        #region Variables
        // Multiplier maximum at the start, and after difficultyTimerMaxValue seconds of play.
        public int maxMultiplier;
        public int maxMultiplierHard;

        // Gauge clicks that start a berserk note, and the berserk time in seconds.
        public int berserkClicks;
        public float berserkTimer;

        // Extra height, in UI units, of a note's hit window on both ends.
        public float tolerance;

        // A held long note pays every clickHoldTimer seconds and adds clickHoldMultiplier to the gauge.
        public float clickHoldTimer;
        public float clickHoldMultiplier;

        // Fall speed in UI units per second.
        public float notesSpeed;
        public float minNoteHeight;
        public float maxNoteHeight;

        // Percent chances of simple, double, long and multiplier notes (sum 100).
        public int probaS;
        public int probaD;
        public int probaL;
        public int probaM;

        // Notes per second at the start and at the end of the difficulty timer, at multiplier 1
        // and at the maximum multiplier.
        public float minNotePerSec;
        public float maxNotePerSec;
        public float minNotePerSecMaxCombo;
        public float maxNotePerSecMaxCombo;
        public float difficultyTimerMaxValue;
        #endregion Variables
    }
}
