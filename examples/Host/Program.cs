/*
 * Runs the game without a display. It reads paired command-line options, seeds Unity's random
 * generator, builds the scene, applies the server and localization URLs, and pumps frames until
 * the game data has loaded, then prints "ready". After that it echoes each non-blank, non-# line
 * of standard input with "> ", hands it to Run, and follows it with exactly one PlayerLoop.Frame,
 * so a command plus its frame is the unit of simulated time. The touch commands share the fingers
 * map, which lets "up" release the finger that was pressed at the same x.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Drarelin;
using HedgehogTeam.EasyTouch;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: plays the engine's part. It builds the scene, then runs one frame per command step,
    /// reading commands from standard input.
    /// Arguments: --data FOLDER (persistent data path), --server URL (data server base URL),
    /// --loc URL (localization source), --seed N.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Kept static so Run, Show and the exit command can reach the objects that Build created.
        /// </summary>
        static Scene scene;
        /// <summary>
        /// Maps each held finger id to the x it was pressed at. New presses take the lowest free
        /// id.
        /// </summary>
        static readonly Dictionary<int, float> fingers = new Dictionary<int, float>();

        public static void Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            // Options are read as name/value pairs. A trailing unpaired word is ignored, so
            // "--seed 7 --data" yields only seed=7. Leading dashes are stripped, and a repeated
            // name keeps its last value.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i].TrimStart('-')] = args[i + 1];
            }
            string value;
            if (options.TryGetValue("data", out value))
            {
                // Set before the scene is built, so anything that reads the data path while the
                // scene is being constructed already sees the new folder.
                Application.persistentDataPath = value;
            }
            // Without --seed the seed is 1, so runs stay repeatable. A non-numeric value makes
            // int.Parse throw.
            UnityEngine.Random.InitState(options.TryGetValue("seed", out value) ? int.Parse(value) : 1);

            scene = new Scene();
            scene.Build();
            // These settings can only be applied after Build, because game is assigned there.
            if (options.TryGetValue("server", out value))
            {
                scene.game.gameSettings.dataServerUrl = value;
            }
            if (options.TryGetValue("loc", out value))
            {
                scene.game.gameSettings.localizationSourceUrl = value;
            }
            // Returns after ten seconds even if loading has not finished, and "ready" is printed
            // either way.
            RunUntil(() => GameDataManager.instance.isLoaded);
            Console.WriteLine("ready");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Splits on spaces only and drops empty entries, so "down   200" gives two words.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Blank and # lines are neither echoed nor followed by a frame.
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                // The echo comes first so that anything the command prints appears under its own
                // line.
                Console.WriteLine("> " + line);
                Run(words);
                // Unknown commands also get this frame.
                PlayerLoop.Frame();
            }
        }

        /// <summary>
        /// One command of the host's language; the frame that follows it is run by the caller.
        /// </summary>
        public static void Run(string[] words)
        {
            // Each command reads its arguments by position without checking them, so a missing
            // argument throws.
            switch (words[0])
            {
                case "frames":
                    // Runs N-1 frames because Main adds the last one. For example, "frames 5" runs
                    // 4 here plus 1 in Main, and N of 1 or less runs none here.
                    for (int i = int.Parse(words[1]); i > 1; i--)
                    {
                        PlayerLoop.Frame();
                    }
                    break;
                case "down":
                    float x = float.Parse(words[1], CultureInfo.InvariantCulture);
                    // Finds the lowest unused id. With fingers 0 and 2 held, the new press gets 1.
                    int finger = 0;
                    while (fingers.ContainsKey(finger))
                    {
                        finger++;
                    }
                    fingers[finger] = x;
                    // Every touch is at half the screen height, so only x varies. The optional
                    // third word names the object the touch picks, and GameObject.Find gives null
                    // when no object has that name.
                    EasyTouch.TouchDown(finger, new Vector2(x, Screen.height / 2), words.Length > 2 ? GameObject.Find(words[2]) : null);
                    break;
                case "up":
                    float upX = float.Parse(words[1], CultureInfo.InvariantCulture);
                    // Prefers the finger recorded at exactly this x, otherwise takes the first
                    // entry, and with no fingers held releases id 0. "up 200" matches "down 200"
                    // because the same text parses to the same float.
                    int upFinger = fingers.OrderBy(f => f.Value == upX ? 0 : 1).Select(f => f.Key).DefaultIfEmpty(0).First();
                    fingers.Remove(upFinger);
                    EasyTouch.TouchUp(upFinger, new Vector2(upX, Screen.height / 2));
                    break;
                case "mouse":
                    // "mouse B down" presses button B. Any other third word releases it.
                    Input.SetMouseButton(int.Parse(words[1]), words[2] == "down");
                    break;
                case "lang":
                    LangService.instance.SetLanguage(words[1]);
                    break;
                case "sync":
                    bool synced = false;
                    // The completion callback only sets a flag, and RunUntil pumps frames until
                    // that flag is set.
                    GameDataManager.instance.SyncGameData(() => synced = true, null);
                    RunUntil(() => synced);
                    break;
                case "eval":
                    bool evaluated = false;
                    GameData data = GameDataManager.instance.gameData;
                    // Only advices and health successes are evaluated here. Show also prints rdvs
                    // and game successes.
                    GameDataManager.instance.ThreadedGameDataEval(data.advices.Concat(data.healthSuccesses).ToList(), () => evaluated = true);
                    RunUntil(() => evaluated);
                    break;
                case "available":
                    // Enum.Parse throws on an unknown activity name. Any word other than "on"
                    // makes the prop unavailable.
                    BaseActivityObject.allActivityObjects[Enum.Parse<ActivityName>(words[1])].SetAvailable(words[2] == "on");
                    break;
                case "exit":
                    // Does nothing when no activity runs. Otherwise ActivityExit destroys the
                    // behaviour, and its OnDestroy removes the UI and moves the camera back to the
                    // wide view.
                    if (scene.boxeManager.currentActivity != null)
                    {
                        scene.boxeManager.currentActivity.ActivityExit();
                    }
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine("unknown command " + words[0]);
                    break;
            }
        }

        /// <summary>
        /// Runs frames until the condition holds, giving downloads and the parser thread up to ten
        /// seconds of real time.
        /// </summary>
        public static void RunUntil(Func<bool> done)
        {
            // The limit is measured in wall-clock time, not game time. On timeout the method
            // returns silently, and callers do not check whether the condition held.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                PlayerLoop.Frame();
                // Sleeping yields the processor so download and parser threads can make progress
                // between frames.
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Prints a snapshot of coins, bar UI, falling notes, island, camera, props and game data
        /// for comparing runs.
        /// </summary>
        static void Show()
        {
            ActivityManager manager = scene.boxeManager;
            CommonActivityUI ui = scene.commonUI;
            Console.WriteLine("coins: " + manager.activityService.coins + "  multiplier: " + ui.barUI.currentGameMult.text
                + "  gauge: " + ui.barUI.jauge.value + "/" + ui.barUI.jauge.maxValue + "  timer: " + ui.barUI.gameTimer.value
                + "  coin rate: " + ui.coinRateText.text);
            // Notes are listed only while the running activity's UI is a BoxeUI.
            BoxeUI boxeUI = manager.currentActivity != null ? manager.currentActivity.activityUI as BoxeUI : null;
            if (boxeUI != null)
            {
                // Iterating a Transform visits its direct children, which are the spawned notes.
                foreach (Transform note in boxeUI.noteSpawnZone.transform)
                {
                    RectTransform rt = note.rectTransform();
                    Console.WriteLine("  note " + note.name + " y=" + rt.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y.ToString("0.#") + " height=" + rt.rect.height.ToString("0.#"));
                }
            }
            Island island = scene.island;
            Console.WriteLine("island: fieldT=" + island.islandMaterial.GetFloat("_fieldT").ToString("0.###") + " water=" + island.waterMaterial.GetColor("_Diffuse_color")
                + " decorations=" + string.Join(",", island.deco.Where(d => d.activeSelf).Select(d => d.name)));
            Console.WriteLine("camera: " + scene.mainCamera.transform.position);
            foreach (BaseActivityObject prop in BaseActivityObject.allActivityObjects.Values)
            {
                Console.WriteLine("prop " + prop.activityName + ": available=" + prop.isAvailable + " shaders="
                    + string.Join(",", prop.renderers.Select(r => r.sharedMaterial.shader.name + "(" + r.sharedMaterial.GetFloat("_saturation") + ")")));
            }
            GameData data = GameDataManager.instance.gameData;
            // The explicit type argument lets lists with different element types be chained as
            // GameDataEvent.
            foreach (GameDataEvent e in data.advices.Concat<GameDataEvent>(data.healthSuccesses).Concat(data.rdvs).Concat(data.gamesuccesses))
            {
                // Game successes print their type. Every other event prints its condition
                // expression and the result of its last evaluation.
                string extra = e is GameSuccessElementData ? " type=" + ((GameSuccessElementData)e).gameSuccessType : " condition '" + e.conditionExpr + "'=" + e.conditionResult;
                Console.WriteLine("  " + e.GetType().Name + " " + e.id + ": " + e.title + " | " + e.message + extra);
            }
            foreach (ImpactMeasureQuestionData q in data.impactMeasurementQuestions)
            {
                Console.WriteLine("  question " + q.id + ": " + q.title + " | " + q.message + " valid=" + q.isValid
                    + " answers=" + (q.answers == null || q.answers.answersLabels == null ? "" : string.Join(",", q.answers.answersLabels)));
            }
        }
    }
}
