/*
 * Tracks sounds by their start time without producing any audio. PlaySound records Time.time, and
 * isPlaying reports true while less than the sound's listed length has passed, so calling
 * PlaySound again restarts the clock.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// Plays the game's sounds. A sound plays for its length from the time it was started.
    /// </summary>
    public class AudioManager
    {
        #region Variables
        public Dictionary<SoundName, float> soundLengths = new Dictionary<SoundName, float>
        {
            { SoundName.FRAPPE_1, 0.3f },
            { SoundName.FRAPPE_2, 0.3f },
            { SoundName.FRAPPE_3, 0.4f },
            { SoundName.CHAT_CHARGE, 1.2f }
        };

        private Dictionary<SoundName, float> startTimes = new Dictionary<SoundName, float>();
        #endregion Variables

        #region Functions
        public void PlaySound(SoundName sound)
        {
            startTimes[sound] = Time.time;
        }

        public bool isPlaying(SoundName sound)
        {
            float start;
            // A sound never started reports false. FRAPPE_3 started at 2.0 still plays at 2.3 but
            // not at 2.4. A started sound missing from soundLengths makes the indexer throw.
            return startTimes.TryGetValue(sound, out start) && Time.time - start < soundLengths[sound];
        }
        #endregion Functions
    }
}
