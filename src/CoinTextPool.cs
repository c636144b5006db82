/*
 * Hands out coin texts: PopCoin reactivates the first inactive pop in the list, or else clones
 * coinTextPrefab under this transform and keeps it, so the pool grows to the most texts shown at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// Reuses the coin texts that are done, and clones its prefab when all are showing.
    /// </summary>
    public class CoinTextPool : MonoBehaviour
    {
        #region Variables
        public GameObject coinTextPrefab;

        public List<CoinTextPop> pops = new List<CoinTextPop>();
        #endregion Variables

        #region Functions
        public CoinTextPop PopCoin()
        {
            foreach (CoinTextPop pop in pops)
            {
                if (!pop.gameObject.activeSelf)
                {
                    pop.gameObject.SetActive(true);
                    return pop;
                }
            }
            // The prefab must carry a CoinTextPop, or GetComponent returns null and the next line
            // throws.
            CoinTextPop newPop = Instantiate(coinTextPrefab, transform).GetComponent<CoinTextPop>();
            newPop.gameObject.SetActive(true);
            pops.Add(newPop);
            return newPop;
        }
        #endregion Functions
    }
}
