using UnityEngine;
using UnityEngine.UI;

namespace Drarelin
{
    /// <summary>
    /// A falling note of the boxing activity.
    /// </summary>
    public class BoxeNoteManager : MonoBehaviour
    {
        #region Variables
        public float speed;
        public bool hasBeenClicked;

        public Image image;
        public Sprite unclickedSprite;
        #endregion Variables

        #region Functions
        private void Update()
        {
            transform.localPosition += Vector3.down * speed * Time.deltaTime;
        }

        /// <summary>
        /// The note went past the event zone: it takes its unclicked look.
        /// </summary>
        public void setUnclicked()
        {
            image.sprite = unclickedSprite;
        }
        #endregion Functions
    }
}
