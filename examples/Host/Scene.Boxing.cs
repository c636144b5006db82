/*
 * Builds the boxing activity: cameras, prefab templates, the punching-ball prop with its notes,
 * the POV collection, the common UI canvas, the boxing UI prefab and the ActivityManager. Obj
 * creates top-level objects inactive and records them in roots, and all of them are activated
 * together at the end. This means each Awake, such as the manager's, which creates its service and
 * subscribes to touches, runs only after every cross-reference is set. Children are parented
 * rather than recorded, so they follow their root's state. The Prefabs holder and the BoxeUI root
 * are never activated and serve only as templates to clone.
 */
using System.Collections.Generic;
using Drarelin;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The boxing part of the scene, built as the engine loads it: objects are created inactive,
    /// their components added and fields set, then activated (which runs their Awake).
    /// UI units: the canvas is 1080 x 1920 with its pivot in the middle; the notes, the event zone
    /// and the bottom zone share that space (the note spawn zone covers the whole screen, and the
    /// notes start just above its top edge).
    /// </summary>
    public partial class Scene
    {
        public Camera mainCamera;
        public MapView wideView;
        public MapView closeupView;
        public POVCollection povCollection;
        public GameObject punchingBallBox;
        public PunchingBallObject punchingBall;
        public ActivityManager boxeManager;
        public CommonActivityUI commonUI;
        /// <summary>
        /// The boxing screen template, registered with Resources under the name BoxeUI.
        /// </summary>
        public GameObject boxeUIPrefab;

        public void BuildBoxing()
        {
            var roots = new List<GameObject>();
            // Roots start inactive and are remembered for activation at the end. Children are
            // parented with worldPositionStays false, so the local values set afterwards are kept
            // as given.
            GameObject Obj(string name, Transform parent)
            {
                var g = new GameObject(name);
                if (parent == null)
                {
                    g.SetActive(false);
                    roots.Add(g);
                }
                else
                {
                    g.transform.SetParent(parent, false);
                }
                return g;
            }
            // x and y are local to the parent, and w and h become sizeDelta. With the middle
            // pivot, a rect at y 860 of height 200 spans 760 to 960.
            RectTransform Rect(string name, Transform parent, float x, float y, float w, float h)
            {
                RectTransform rt = Obj(name, parent).AddComponent<RectTransform>();
                rt.sizeDelta = new Vector2(w, h);
                rt.localPosition = new Vector3(x, y, 0);
                return rt;
            }
            Text Label(string name, Transform parent, float x, float y, string text)
            {
                // Every label is 400 by 80.
                Text t = Rect(name, parent, x, y, 400, 80).gameObject.AddComponent<Text>();
                t.text = text;
                return t;
            }
            // The view's camera sits at position, and its POV target is stored for ActivityManager
            // to apply to the main camera through ToCamera.
            MapView View(string name, Vector3 position, Vector3 target, float fieldOfView)
            {
                GameObject g = Obj(name, null);
                g.transform.position = position;
                g.AddComponent<Camera>().fieldOfView = fieldOfView;
                MapView view = g.AddComponent<MapView>();
                view.cameraPOV.target = target;
                return view;
            }

            // Cameras: the main one starts on the wide view of the map.
            wideView = View("WideView", new Vector3(0, 40, -60), Vector3.zero, 50);
            // The close-up looks at the middle height of the punching ball, which stands at (6, 0,
            // 2).
            closeupView = View("BoxeCloseup", new Vector3(6, 3, -4), new Vector3(6, 1.5f, 2), 40);
            GameObject cam = Obj("Main Camera", null);
            cam.tag = "MainCamera";
            cam.transform.position = wideView.transform.position;
            // LookRotation of the negated position points the camera at the origin, which is the
            // wide view's target. From (0, 40, -60) it looks along (0, -40, 60).
            cam.transform.rotation = Quaternion.LookRotation(-wideView.transform.position, Vector3.up);
            mainCamera = cam.AddComponent<Camera>();
            mainCamera.fieldOfView = 50;

            // Prefabs: never active in the scene, only cloned.
            GameObject prefabs = new GameObject("Prefabs");
            // The holder is not in roots, so its children never run Awake or Update until they are
            // cloned.
            prefabs.SetActive(false);
            GameObject chargedFx = Rect("ChargedFrapFx", prefabs.transform, 0, 0, 300, 300).gameObject;
            GameObject lowFx = Rect("LowFrapFx", prefabs.transform, 0, 0, 200, 200).gameObject;
            Text coinText = Label("CoinText", prefabs.transform, 0, 0, "");
            coinText.gameObject.AddComponent<CoinTextPop>().text = coinText;

            // Notes start with their bottom on the spawn zone's top edge (y 960).
            var missed = new Sprite("note_missed");
            GameObject Note(string name, float x, float w, float h)
            {
                // Centring the note at 960 + h/2 puts its bottom on the spawn zone's top edge. A
                // 170-tall note is centred at 1045 and spans 960 to 1130.
                RectTransform rt = Rect(name, prefabs.transform, x, 960 + h / 2, w, h);
                Image image = rt.gameObject.AddComponent<Image>();
                image.sprite = new Sprite(name);
                // Berserk notes get BoxeBerserkManager, which sets its own height at Start. All
                // other notes share the missed sprite, which setUnclicked swaps in.
                if (!name.Contains("berserk"))
                {
                    BoxeNoteManager manager = rt.gameObject.AddComponent<BoxeNoteManager>();
                    manager.image = image;
                    manager.unclickedSprite = missed;
                }
                else
                {
                    rt.gameObject.AddComponent<BoxeBerserkManager>();
                }
                return rt.gameObject;
            }

            // Punching ball prop, its box on the map and its cat.
            GameObject ball = Obj("PunchingBall", null);
            // Same x and z as the close-up camera's target.
            ball.transform.position = new Vector3(6, 0, 2);
            punchingBall = ball.AddComponent<PunchingBallObject>();
            punchingBall.activityName = ActivityName.BOXE;
            punchingBall.renderers = new List<MeshRenderer>();
            punchingBall.smrenderers = new List<SkinnedMeshRenderer>();
            foreach (string part in new[] { "Bag", "Stand" })
            {
                MeshRenderer r = Obj(part, ball.transform).AddComponent<MeshRenderer>();
                // Each part gets its own material with the ActivityBase shader, named after the
                // part, which is what Show prints as shaders.
                r.sharedMaterial = new Material(Shader.Find("Drarelin/ActivityBase")) { name = part };
                punchingBall.renderers.Add(r);
            }
            punchingBall.punchingBallAnimator = ball.AddComponent<Animator>();
            punchingBall.cat = Obj("Cat", ball.transform);
            punchingBall.cat.AddComponent<Animator>();
            // The cat starts hidden under the prop.
            punchingBall.cat.SetActive(false);
            punchingBall.availableActivityGameObject = Obj("AvailableSign", ball.transform);
            punchingBall.disabledActivityGameObject = Obj("LockedSign", ball.transform);
            // The box is a child of the ball, so its world centre is (6, 1.5, 2). ActivityManager
            // recognises a touch on the activity by finding this collider in the POV collection.
            punchingBallBox = Obj("PunchingBallBox", ball.transform);
            BoxCollider box = punchingBallBox.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 1.5f, 0);
            box.size = new Vector3(2, 3, 2);
            punchingBall.chargedFrapFx = chargedFx;
            punchingBall.lowFrapFx = lowFx;
            // Side notes are 500 wide at x ±270, centred in each half of the 1080-wide screen.
            // Double and berserk notes span the full width. Heights are 170 for short notes and
            // 394 for long and multiplier notes.
            punchingBall.notes = new[]
            {
                Note("note_Left", -270, 500, 170), Note("note_Right", 270, 500, 170),
                Note("note_double", 0, 1080, 170),
                Note("note_long_Left", -270, 500, 394), Note("note_long_Right", 270, 500, 394),
                Note("note_mult_double", 0, 1080, 394),
                Note("note_mult_Left", -270, 500, 394), Note("note_mult_Right", 270, 500, 394),
                Note("note_berserk_mult", 0, 1080, 170)
            };

            // A single item ties BOXE to both views and the box. ActivityManager looks it up by
            // collider when the box is touched and by activity name when it moves the camera.
            povCollection = Obj("POVCollection", null).AddComponent<POVCollection>();
            povCollection.items = new List<POVCollectionItem>
            {
                new POVCollectionItem { name = ActivityName.BOXE, wide = wideView, closeup = closeupView, box = box }
            };

            // The common activity UI on its canvas.
            RectTransform canvas = Rect("ActivityCanvas", null, 0, 0, 1080, 1920);
            canvas.gameObject.AddComponent<Canvas>();
            commonUI = Rect("CommonActivityUI", canvas, 0, 0, 1080, 1920).gameObject.AddComponent<CommonActivityUI>();
            ActivityBarUI bar = Rect("Bar", commonUI.transform, 0, 860, 1080, 200).gameObject.AddComponent<ActivityBarUI>();
            bar.currentGameMultContainer = Rect("MultContainer", bar.transform, -400, 0, 200, 150).gameObject.AddComponent<Animator>();
            // Starts hidden. ActivityBehaviour.OnDestroy hides it again when an activity ends.
            bar.currentGameMultContainer.gameObject.SetActive(false);
            bar.currentGameMult = Label("Mult", bar.currentGameMultContainer.transform, 0, 0, "1");
            bar.jauge = Rect("Jauge", bar.transform, 100, 40, 600, 40).gameObject.AddComponent<Slider>();
            bar.gameTimer = Rect("GameTimer", bar.transform, 100, -40, 600, 40).gameObject.AddComponent<Slider>();
            bar.gamePicto = Rect("GamePicto", bar.transform, 460, 0, 120, 120).gameObject.AddComponent<Image>();
            commonUI.barUI = bar;
            commonUI.activityPicto = new[] { new Sprite("picto_coins"), new Sprite("picto_time"), new Sprite("picto_berserk"), new Sprite("picto_boxe") };
            commonUI.coinTextPool = Rect("CoinTextPool", commonUI.transform, 0, 500, 1080, 400).gameObject.AddComponent<CoinTextPool>();
            commonUI.coinTextPool.coinTextPrefab = coinText.gameObject;
            commonUI.coinRateText = Label("CoinRate", commonUI.transform, 0, 720, "0");

            // The boxing screen prefab: spawn zone over the whole screen, event zone from y -710
            // to -460, bottom zone at the bottom edge.
            RectTransform ui = Rect("BoxeUI", null, 0, 0, 1080, 1920);
            // Removed from roots so the template stays inactive and only its clones wake.
            roots.Remove(ui.gameObject);
            BoxeUI boxeUI = ui.gameObject.AddComponent<BoxeUI>();
            boxeUI.noteSpawnZone = Rect("NoteSpawnZone", ui, 0, 0, 1080, 1920).gameObject;
            boxeUI.noteSpawnZone.AddComponent<Canvas>();
            // The event zone is centred at -585 with height 250, spanning -710 to -460. The bottom
            // zone is centred at -885 with height 150, spanning -960 to -810, on the canvas's
            // bottom edge.
            boxeUI.eventZone = Rect("EventZone", ui, 0, -585, 1080, 250).gameObject;
            boxeUI.bottomZone = Rect("BottomZone", ui, 0, -885, 1080, 150).gameObject;
            // The cursors sit in the middle of the event zone, over the left and right note
            // columns.
            boxeUI.leftCursor = Rect("LeftCursor", ui, -270, -585, 200, 200).gameObject;
            boxeUI.rightCursor = Rect("RightCursor", ui, 270, -585, 200, 200).gameObject;
            boxeUI.successText = Label("SuccessText", ui, 0, 200, "");
            boxeUI.successText.gameObject.SetActive(false);
            boxeUIPrefab = Resources.RegisterPrefab("BoxeUI", ui.gameObject);

            // Its fields are set while it is inactive because Awake reads activityName to create
            // the service and load BoxeLD.
            boxeManager = Obj("BoxeActivityManager", null).AddComponent<ActivityManager>();
            boxeManager.activityName = ActivityName.BOXE;
            boxeManager.activityObject = punchingBall;
            boxeManager.povCollection = povCollection;
            boxeManager.mainCamera = mainCamera;
            boxeManager.commonActivityUI = commonUI;

            // Activation follows creation order, so the manager, created last, wakes after the
            // cameras, ball, POV collection and canvas.
            foreach (GameObject g in roots)
            {
                g.SetActive(true);
            }
        }
    }
}
