/*
 * Activity objects each register themselves by activity name in a static dictionary during Awake.
 * They also collect the shared materials of their listed renderers and grow a local bounds box
 * used for a gizmo. Start takes the game controller and applies the current availability with
 * forceValue, so the initial state is always applied. SetAvailable swaps every collected material
 * between a base shader and a desaturated one, and toggles the optional available and disabled
 * child objects. OnDestroy removes the registry entry only when it still points to this object.
 */
using System.Collections.Generic;
using Drarelin;
using UnityEngine;


namespace Drarelin
{
    public class BaseActivityObject : MonoBehaviour
    {
        #region Parameters
        #endregion Parameters

        #region Variables
        /// <summary>
        /// Written into each material's _saturation property whenever the object becomes
        /// unavailable.
        /// </summary>
        public static float defaultSaturation = 0.2f;

        public ActivityName activityName;
        public List<MeshRenderer> renderers;
        public List<SkinnedMeshRenderer> smrenderers;

        private List<Material> materials = new List<Material>();

        public GameObject availableActivityGameObject;
        public GameObject disabledActivityGameObject;

        /// <summary>
        /// Keyed by activity name. Dictionary.Add throws on a duplicate name, which ends that
        /// object's Awake before its renderers are read.
        /// </summary>
        public static Dictionary<ActivityName, BaseActivityObject> allActivityObjects = new Dictionary<ActivityName, BaseActivityObject>();
         
        /// <summary>
        /// Defaults to false, so an object not changed before Start begins in the unavailable,
        /// desaturated look.
        /// </summary>
        protected bool _isAvailable;
        public bool isAvailable
        {
            get
            {
                return _isAvailable;
            }
        }

        protected Vector3 startPosition;
        protected Quaternion startRotation;

        [HideInInspector]
        public Bounds localBounds;

        protected GameController game;
        #endregion Variables



        #region Functions
        private void Log(string str)
        {
        }

        /// <summary>
        /// True when at least one of the two child objects is assigned; set in Awake and read by
        /// SetAvailable.
        /// </summary>
        bool SwitchGameObjectOnAvailabilityChange = false;
        public virtual void Awake()
        {
            if(availableActivityGameObject == null && disabledActivityGameObject == null)
            {
                SwitchGameObjectOnAvailabilityChange = false;
            }
            else
            {
                if(availableActivityGameObject == null)
                {
                    Log("missing availableActivityGameObject");
                }
                if(disabledActivityGameObject == null)
                {
                    Log("missing disabledActivityGameObject");
                }
                SwitchGameObjectOnAvailabilityChange = true;
            }

            startPosition = transform.position;
            startRotation = transform.rotation;
            allActivityObjects.Add(activityName, this);

            // Bounds come only from a MeshFilter on the same object, but the shared material is
            // collected either way. Null entries are skipped.
            foreach (var smr in renderers)
            {
                if (smr == null)
                {
                    continue;
                }
                MeshFilter mf = smr.GetComponent<MeshFilter>();
                if (mf != null)
                {
                    localBounds.Encapsulate(mf.sharedMesh.bounds);
                }
                // Shared materials are collected, so a later shader swap changes every renderer
                // that uses the same material.
                materials.Add(smr.sharedMaterial);
            }

            // Same as the loop above, for skinned renderers: mesh bounds are added only where a
            // MeshFilter sits beside the renderer.
            foreach (var smr in smrenderers)
            {
                if (smr == null)
                {
                    continue;
                }
                MeshFilter mf = smr.GetComponent<MeshFilter>();
                if (mf != null)
                {
                    localBounds.Encapsulate(mf.sharedMesh.bounds);
                }
                materials.Add(smr.sharedMaterial);
            }
        }

        public virtual void Start()
        {
            // game is only set here, so a SetAvailable call made before Start changes the flag and
            // child objects but leaves the shaders alone.
            game = GameController.instance;
            // forceValue bypasses the unchanged-value check, because _isAvailable may already
            // equal the state being applied.
            SetAvailable(_isAvailable, true);
        }

        public virtual void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            // The matrix maps the mesh-space bounds onto the object's world position, rotation and
            // scale.
            Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Gizmos.matrix = m;
            Gizmos.DrawWireCube(localBounds.center, localBounds.size);
        }

        /// <summary>
        /// Returns early when the value is unchanged, unless forceValue is true. The shader swap
        /// needs game, so it waits until Start has run.
        /// </summary>
        public void SetAvailable(bool value, bool forceValue = false)
        {
            if (!forceValue && _isAvailable == value)
            {
                return;
            }

            if (game != null)
            {
                foreach (Material m in materials)
                {
                    if (value == true)
                    {
                        m.shader = game.shaderActivityBase;
                    }
                    else
                    {
                        m.shader = game.shaderActivitySaturated;
                        // _saturation is set only on the saturated shader; switching back to the
                        // base shader leaves the value in the material.
                        m.SetFloat("_saturation", defaultSaturation);
                    }
                }
            }
            _isAvailable = value;

            // When only one of the two objects is set, the missing one is logged in Awake and
            // skipped here.
            if (SwitchGameObjectOnAvailabilityChange)
            {
                if (availableActivityGameObject != null)
                {
                    availableActivityGameObject.gameObject.SetActive(_isAvailable);
                }
                if (disabledActivityGameObject != null)
                {
                    disabledActivityGameObject.gameObject.SetActive(!_isAvailable);
                }
            }
        }

        public virtual void OnDestroy()
        {
            // An object whose Add failed leaves the registered one in place.
            if (allActivityObjects.TryGetValue(activityName, out BaseActivityObject registered) && registered == this)
            {
                allActivityObjects.Remove(activityName);
            }
        }
        #endregion Functions
    }
}
