/*
 * Groups the camera views for each activity. Each item links an activity name with a wide and a
 * close-up MapView and a box collider. Awake indexes the items by activity in itemsDic. The two
 * lookups scan the list and return the first match, or null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Drarelin
{
    public class POVCollection : MonoBehaviour
    {
        #region Parameters
        #endregion Parameters

        #region Variables

        public List<POVCollectionItem> items;

        [HideInInspector]
        public Dictionary<ActivityName, POVCollectionItem> itemsDic;
        #endregion Variables

        #region Functions
        private void Awake()
        {
            itemsDic = new Dictionary<ActivityName, POVCollectionItem>();
            foreach (var item in items)
            {
                // Dictionary.Add throws on a duplicate activity name, which ends Awake with a
                // partly filled dictionary.
                itemsDic.Add(item.name, item);
            }
        }
        private void Start()
        {

        }

        private void Update()
        {

        }

        /// <summary>
        /// Scans the list rather than itemsDic, so it works before Awake and returns the first
        /// match.
        /// </summary>
        public POVCollectionItem GetByActivity(ActivityName activity)
        {
            foreach (var item in items)
            {
                if (item.name == activity)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by collider reference; returns null when no item owns the collider.
        /// </summary>
        public POVCollectionItem GetByCollider(Collider collider)
        {
            foreach (var item in items)
            {
                if (item.box == collider)
                {
                    return item;
                }
            }

            return null;
        }
        #endregion Functions
    }

    [System.Serializable]
    public class POVCollectionItem
    {
        public ActivityName name;
        public MapView wide;
        public MapView closeup;
        public BoxCollider box;
    }
}
