using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// A coin flying from a gain to the coin counter; coin texts follow it.
    /// </summary>
    public class CoinParticle : MonoBehaviour
    {
    }
}
