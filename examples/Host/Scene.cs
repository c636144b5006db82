/*
 * Builds the whole scene in code in a fixed order: the game controller, then the island, then the
 * boxing activity. Each object gets its components and field values while inactive and is
 * activated only afterwards, so Awake never sees unset references. Program calls Build once and
 * then applies the URL options to the game controller's settings.
 */
using Drarelin;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the scene in code, as the engine would load it: each object is created inactive, its
    /// serialized fields are set, then it is activated so Awake sees them.
    /// </summary>
    public partial class Scene
    {
        public GameController game;
        public Island island;

        /// <summary>
        /// The call order is the creation order, and therefore the order in which these objects run
        /// Awake.
        /// </summary>
        public void Build()
        {
            BuildGameController();
            BuildIsland();
            BuildBoxing();
        }

        public void BuildGameController()
        {
            GameObject go = new GameObject("GameController");
            go.SetActive(false);
            game = go.AddComponent<GameController>();
            game.shaderActivityBase = Shader.Find("Drarelin/ActivityBase");
            game.shaderActivitySaturated = Shader.Find("Drarelin/ActivitySaturated");
            go.SetActive(true);
        }

        public void BuildIsland()
        {
            GameObject go = new GameObject("Island");
            go.SetActive(false);
            island = go.AddComponent<Island>();
            island.islandMaterial = new Material(Shader.Find("Drarelin/Island")) { name = "Island" };
            island.riverMaterial = new Material(Shader.Find("Drarelin/Water")) { name = "River" };
            island.waterMaterial = new Material(Shader.Find("Drarelin/Water")) { name = "Water" };
            island.waterStart = new Color(0.45f, 0.35f, 0.2f, 1f);
            island.waterEnd = new Color(0.1f, 0.55f, 0.9f, 1f);
            island.soilEvolution = AnimationCurve.Linear(0, 0, 1, 1);
            island.plantEvolution = AnimationCurve.Linear(0, 0, 1, 1);
            // Eight decoration children, created active under the inactive island. Show lists
            // those whose own active flag is still set.
            island.deco = new GameObject[8];
            for (int i = 0; i < island.deco.Length; i++)
            {
                island.deco[i] = new GameObject("Deco" + i);
                island.deco[i].transform.parent = go.transform;
            }
            go.SetActive(true);
        }
    }
}
