/*
 * Marks a named camera viewpoint in the scene. In Awake it registers in a static list and copies
 * the attached camera's position and projection into cameraPOV. It then disables the camera and
 * destroys every component except the Transform and itself, leaving only data behind. GetByName
 * finds a view by its GameObject name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Drarelin
{
    public class MapView : MonoBehaviour
    {
        #region Parameters

        #endregion Parameters

        #region Variables

        public static List<MapView> list = new List<MapView>();

        /// <summary>
        /// A linear scan that returns the first view with a matching GameObject name. When none
        /// matches, it logs an error and returns null.
        /// </summary>
        public static MapView GetByName(string mapviewname)
        {
            foreach (MapView item in list)
            {
                if (item.gameObject.name == mapviewname)
                {
                    return item;
                }
            }
            Debug.LogError("[MapView.GetByName] couldn't find map view of name " + mapviewname);

            return null;
        }

        public CameraPOV cameraPOV = new CameraPOV();
        #endregion Variables

        #region Functions

        private void Awake()
        {
            list.Add(this);

            // A Camera component is required; without one, the next line throws.
            Camera cam = GetComponent<Camera>();
            cam.enabled = false;
            // target is not taken from the camera, so it keeps the serialized value of cameraPOV.
            cameraPOV.position = cam.transform.position;
            cameraPOV.fieldOfView = cam.fieldOfView;
            cameraPOV.orthographic = cam.orthographic;
            cameraPOV.orthographicSize = cam.orthographicSize;
            // Runs after the camera values have been read, so the copied data survives the
            // Camera's removal.
            foreach (var comp in GetComponents<Component>())
            {
                if (comp is Transform || comp is MapView) continue;
                DestroyImmediate(comp);
            }
        }

        /// <summary>
        /// In the editor, keeps the stored field of view in step with the Camera while it still
        /// exists.
        /// </summary>
        private void OnValidate()
        {
            Camera cam = GetComponent<Camera>();
            if (cam != null)
            {
                cameraPOV.fieldOfView = cam.fieldOfView;
            }
        }

        private void OnDestroy()
        {
            if (list.Contains(this))
            {
                list.Remove(this);
            }
        }
        #endregion Functions
    }
}
