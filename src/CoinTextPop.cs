/*
 * A pooled "+gain" label: SetCoinGainText sets the text and starts the timer, and Update keeps it
 * on its particle and deactivates it after lifeTime, which frees it for CoinTextPool.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Drarelin
{
    /// <summary>
    /// A "+coins" text shown for lifeTime seconds, following its coin particle if it has one.
    /// </summary>
    public class CoinTextPop : MonoBehaviour
    {
        #region Variables
        public Text text;
        public float lifeTime = 1f;

        private float popTime;
        private CoinParticle particle;
        #endregion Variables

        #region Functions
        public void SetCoinGainText(double gain)
        {
            // Two decimals and three digits at most, so a gain of 1234567 shows as "+1.23M".
            text.text = "+" + NumberFormat.formatBigNumber(gain, 2, 3);
            popTime = Time.time;
        }

        public void FollowCoinParticle(CoinParticle coinParticle)
        {
            particle = coinParticle;
        }

        private void Update()
        {
            if (particle != null)
            {
                transform.position = particle.transform.position;
            }
            // Only SetCoinGainText resets popTime, so a reused pop must get it again or it hides
            // on its next frame.
            if (Time.time - popTime >= lifeTime)
            {
                gameObject.SetActive(false);
            }
        }
        #endregion Functions
    }
}
