/*
 * Drives the island's look from one progress value. A soil curve sets an island material parameter
 * and blends the water color used by the river and water materials. A plant curve decides how many
 * deco objects are active. Awake registers the static instance and applies startProgress. Start
 * subscribes to the profile-ready event, which then applies the schedule's normalized progress.
 * OnValidate reapplies the start value in the editor, and OnDestroy sets progress 0.
 */
using UnityEngine;

namespace Drarelin
{
    public class Island : MonoBehaviour
    {
        #region Parameters

        #endregion Parameters

        #region Variables
        public Material islandMaterial;
        public Material riverMaterial;
        public Material waterMaterial;

        public CounterObject counter;

        [HideInInspector]
        [SerializeField]
        public GameObject[] deco;

        public Color waterStart;
        public Color waterEnd;

        public AnimationCurve soilEvolution;
        public AnimationCurve plantEvolution;

        [Range(0, 1)]
        public float startProgress;

        protected GameController game;

        /// <summary>
        /// Holds the last Island to run Awake.
        /// </summary>
        public static Island instance;
        #endregion Variables

        #region Functions
        private void Awake()
        {
            // The island is pinned to the world origin here and in OnValidate.
            transform.position = Vector3.zero;

            instance = this;
            SetIslandProgress(startProgress);
        }

        public void ResetIsland()
        {
            SetIslandProgress(startProgress);
        }
        private void Start()
        {
            game = GameController.instance;

            // Registered with priority 10. The island jumps to the saved schedule progress once
            // the profile is ready.
            game.OnProfileReady.AddEventListener(new System.Action(SetIslandToCurrentProgress), 10);
        }

        public void SetIslandToCurrentProgress()
        {
            SetIslandProgress((float)game.scheduleService.GetNormalizedProgress());
        }
        public void SetIslandProgress(float t = 1f)
        {
            float soilProgress = soilEvolution.Evaluate(t);
            // Curve outputs are clamped, so a curve that overshoots still yields a parameter
            // between 0 and 1.
            soilProgress = Mathf.Clamp01(soilProgress);
            islandMaterial.SetFloat("_fieldT", soilProgress);

            var waterColor = Color.Lerp(waterStart, waterEnd, soilProgress);
            riverMaterial.SetColor("_Diffuse_color", waterColor);
            waterMaterial.SetColor("_Diffuse_color", waterColor);

            float plantProgress = plantEvolution.Evaluate(t);
            plantProgress = Mathf.Clamp01(plantProgress);
            int count = deco.Length;
            // Example: plantProgress 0.5 with 10 deco gives 5. Elements 0 to 4 are shown and the
            // rest hidden, so array order sets the order in which plants appear.
            int activeCount = Mathf.RoundToInt(plantProgress * count);

            for (int i = 0; i < count; i++)
            {
                GameObject obj = deco[i];

                if (i >= activeCount)
                {
                    // SetActive is called only when the state actually changes.
                    if (obj.activeSelf)
                    {
                        obj.SetActive(false);
                    }
                    continue;
                }
                if (!obj.activeSelf)
                {
                    obj.SetActive(true);
                }
            }
        }

        private void OnValidate()
        {
            transform.position = Vector3.zero;
            SetIslandProgress(startProgress);
        }

        private void OnDestroy()
        {
            // The materials are referenced rather than instanced here, so their values outlive the
            // island; this leaves them in the progress-0 state.
            SetIslandProgress(0);
        }
        #endregion Functions
    }
}
