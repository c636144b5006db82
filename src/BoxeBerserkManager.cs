using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// The berserk note: as tall as it falls in Berserktime seconds, so it stays in the event zone
    /// for its time and can be punched all along.
    /// </summary>
    public class BoxeBerserkManager : MonoBehaviour
    {
        #region Variables
        public float Berserktime;
        public float speed;
        #endregion Variables

        #region Functions
        private void Start()
        {
            transform.rectTransform().SetHeight(speed * Berserktime, CoordinateSystem.IgnoreAnchorsAndPivot);
        }

        private void Update()
        {
            transform.localPosition += Vector3.down * speed * Time.deltaTime;
        }
        #endregion Functions
    }
}
