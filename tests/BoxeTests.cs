/*
 * Plays the boxing activity through the host scene with scripted EasyTouch presses and single
 * PlayerLoop frames, then checks coins, multiplier, gauge, sounds, cursors and the note list.
 * Every test begins with StartBoxe, which builds a fresh scene, opens the activity by touching the
 * punching ball's box and seeds Random so spawns repeat. Notes are read from and planted into the
 * activity's private notesList by reflection, so a test can choose which note is at the front
 * (index 0). Dispose resets the player loop so one test's objects never reach the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Drarelin;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Xunit;

/// <summary>
/// The boxing activity from the scene's start: the punching ball's box touched, real touches on
/// the screen's sides (x 200 left, 880 right of 1080), frames of 1/60 s.
/// </summary>
public class BoxeTests : IDisposable
{
    /// <summary>
    /// Filled by StartBoxe, so every test must call it before using any of these.
    /// </summary>
    Host.Scene scene;
    BoxeBehaviour boxe;
    BoxeUI ui;
    ActivityService service;
    ActivityBarUI bar;

    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            PlayerLoop.Frame();
        }
    }

    /// <summary>
    /// The press goes in with no touched object and a fixed y of 960, so only x picks the side. The
    /// frame after it lets per-frame code react; Release mirrors this for the lift.
    /// </summary>
    static void Touch(int finger, float x)
    {
        EasyTouch.TouchDown(finger, new Vector2(x, 960), null);
        PlayerLoop.Frame();
    }

    static void Release(int finger, float x)
    {
        EasyTouch.TouchUp(finger, new Vector2(x, 960));
        PlayerLoop.Frame();
    }

    /// <summary>Builds the scene and touches the punching ball's box; no frame has run since.</summary>
    void StartBoxe(int seed)
    {
        PlayerLoop.Reset();
        // A new temp folder per start, so saves written by one test or one restart are never read
        // by the next.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "boxetests_" + Guid.NewGuid().ToString("N"));
        scene = new Host.Scene();
        scene.BuildGameController();
        scene.BuildBoxing();
        PlayerLoop.Frame();
        // Finger 5 keeps the opening touch apart from fingers 0 and 1, which the tests use.
        // Passing punchingBallBox as the touched object is what opens the activity.
        EasyTouch.TouchDown(5, new Vector2(540, 960), scene.punchingBallBox);
        EasyTouch.TouchUp(5, new Vector2(540, 960));
        boxe = (BoxeBehaviour)scene.boxeManager.currentActivity;
        ui = (BoxeUI)boxe.activityUI;
        service = scene.boxeManager.activityService;
        bar = scene.commonUI.barUI;
        // Seeded after the activity opens, so every roll from the first activity frame on depends
        // only on the seed.
        UnityEngine.Random.InitState(seed);
    }

    List<GameObject> Notes()
    {
        // The private field is found by name at run time, so renaming notesList breaks these tests
        // only when they run, not when they compile.
        return (List<GameObject>)typeof(BoxeBehaviour).GetField("notesList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boxe);
    }

    static float Bottom(GameObject note)
    {
        return note.GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y;
    }

    /// <summary>A still note of prefab index with its bottom at y, put at index in the notes list.</summary>
    GameObject Place(int prefab, float y, int index)
    {
        GameObject note = UnityEngine.Object.Instantiate(scene.punchingBall.notes[prefab], ui.noteSpawnZone.transform);
        RectTransform rt = note.GetComponent<RectTransform>();
        // localPosition.y is the note's middle, so half the height is added to put its bottom at
        // y. A note 100 high placed at -650 gets -600.
        rt.localPosition = new Vector3(rt.localPosition.x, y + rt.sizeDelta.y / 2, 0);
        // The insert index sets the order in which hits meet the notes; index 0 is the front note.
        Notes().Insert(index, note);
        return note;
    }

    [Fact]
    public void TouchingTheBoxPlaysHitsMissesAndExits()
    {
        StartBoxe(3);
        // Opening the activity moves the camera to the close-up point of view.
        Assert.Equal(scene.closeupView.cameraPOV.position, scene.mainCamera.transform.position);
        Assert.Equal(5, service.maxActivityMultiplier);
        Frames(2);
        Assert.Same(scene.commonUI.activityPicto[3], bar.gamePicto.sprite);
        GameObject note = Notes()[0];
        Assert.Equal("note_Right(Clone)", note.name);
        float y = Bottom(note);
        Frames(1);
        // One frame moves the note down 10 units, which is 600 per second at 1/60 s a frame.
        Assert.Equal(y - 10f, Bottom(note), 2);
        // Runs frames until the note's bottom is at or below -460. The time check after the loop
        // puts that between 2 and 2.5 s after the scene's start.
        while (Bottom(note) > -460)
        {
            PlayerLoop.Frame();
        }
        Assert.InRange(Time.time, 2f, 2.5f);

        // A right-side tap on the front right note pays one coin, removes and destroys the note,
        // pops "+1" and sets the rate text to 0.2.
        Touch(0, 880);
        Release(0, 880);
        Assert.Equal(1, service.coins);
        Assert.DoesNotContain(note, Notes());
        // Unity's overloaded == makes a destroyed object equal null; Assert.Null would not see
        // that.
        Assert.True(note == null);
        Assert.Equal("+1", scene.commonUI.coinTextPool.pops[0].text.text);
        Assert.Equal("0.2", scene.commonUI.coinRateText.text);
        Assert.True(scene.game.audioManager.isPlaying(SoundName.FRAPPE_2));

        // With the multiplier set to 3, this left tap lowers it by one, to 2. The bar shows the
        // new value and its container gets the "down" trigger.
        service.ActivityMultiplier = 3;
        Touch(0, 200);
        Release(0, 200);
        Assert.Equal(2, service.ActivityMultiplier);
        Assert.Equal("2", bar.currentGameMult.text);
        Assert.Equal("down", bar.currentGameMultContainer.lastTrigger);

        // The list is copied before exit, so the test still holds the notes afterwards and can
        // check that each one was destroyed.
        List<GameObject> notes = new List<GameObject>(Notes());
        boxe.ActivityExit();
        // The frame after ActivityExit lets the exit's teardown finish before the checks below.
        PlayerLoop.Frame();
        Assert.Null(scene.boxeManager.currentActivity);
        Assert.True(ui == null);
        Assert.All(notes, n => Assert.True(n == null));
        // Exit puts the multiplier back to 1, the camera back at the wide view, and hides the cat.
        Assert.Equal(1, service.ActivityMultiplier);
        Assert.Equal(scene.wideView.cameraPOV.position, scene.mainCamera.transform.position);
        Assert.False(scene.punchingBall.cat.activeSelf);
    }

    [Fact]
    public void DoubleNoteNeedsBothSides()
    {
        StartBoxe(1);
        // A double note (prefab 2) sits at the front. The note behind it keeps the list from
        // emptying after the hit. The left touch alone pays nothing and keeps the note; the right
        // one then pays 2 coins and removes it.
        GameObject note = Place(2, -650, 0);
        Place(0, 600, 1);
        Touch(0, 200);
        Assert.Equal(0, service.coins);
        Assert.Contains(note, Notes());
        Touch(1, 880);
        Assert.Equal(2, service.coins);
        Assert.DoesNotContain(note, Notes());
        Assert.True(scene.game.audioManager.isPlaying(SoundName.FRAPPE_3));
        Assert.Equal(1, ui.leftCursor.transform.childCount);
        Assert.Equal(1, ui.rightCursor.transform.childCount);
    }

    [Fact]
    public void HitsThatEmptyOrShrinkTheListKeepTheTaps()
    {
        // A left hit on the only note, then the finger lifted before the next frame spawns one.
        StartBoxe(1);
        Place(0, -650, 0);
        // No frame runs between these presses and the checks, so the hit and the coins are settled
        // during the press itself. taps keeps each pressed finger until its TouchUp.
        EasyTouch.TouchDown(0, new Vector2(200, 960), null);
        Assert.Empty(Notes());
        Assert.Single(boxe.taps);
        Assert.True(scene.game.audioManager.isPlaying(SoundName.FRAPPE_1));
        EasyTouch.TouchUp(0, new Vector2(200, 960));
        Assert.Empty(boxe.taps);

        // Both sides on a double note alone on screen.
        StartBoxe(1);
        Place(2, -650, 0);
        EasyTouch.TouchDown(0, new Vector2(200, 960), null);
        EasyTouch.TouchDown(1, new Vector2(880, 960), null);
        Assert.Equal(2, service.coins);
        Assert.Equal(2, boxe.taps.Count);
        Assert.True(scene.game.audioManager.isPlaying(SoundName.FRAPPE_3));

        // Both sides where the left check takes the front note and leaves one left note.
        StartBoxe(1);
        Place(0, -650, 0);
        // Prefab 6 is at index 1 behind the front note. The right press then the left press pay
        // only one coin, and this note stays in the list, unclicked.
        GameObject next = Place(6, 600, 1);
        EasyTouch.TouchDown(0, new Vector2(880, 960), null);
        EasyTouch.TouchDown(1, new Vector2(200, 960), null);
        Assert.Equal(1, service.coins);
        Assert.Equal(2, boxe.taps.Count);
        Assert.Same(next, Notes().Single());
        Assert.False(next.GetComponent<BoxeNoteManager>().hasBeenClicked);
    }

    [Fact]
    public void LongNotePaysWhileHeldAndOnRelease()
    {
        StartBoxe(1);
        // A long note (prefab 3) at the front, held by the left finger; the press fires the cat's
        // "charge" trigger once.
        GameObject note = Place(3, -700, 0);
        Place(1, 600, 1);
        Touch(0, 200);
        Assert.Equal(1, scene.punchingBall.cat.GetComponent<Animator>().triggerCounts["charge"]);
        // The Touch frame plus these 29 make 30 frames, or 0.5 s. Payments at 0, 0.2 and 0.4 s of
        // 0.2 coin each give 0.6. The release then adds 1, for 1.6.
        Frames(29);
        // Held half a second: paid at once, then every 0.2 s.
        Assert.Equal(0.6, service.coins, 3);
        Assert.Equal(0.75f, bar.jauge.value, 3);
        Release(0, 200);
        Assert.Equal(1.6, service.coins, 3);
        Assert.DoesNotContain(note, Notes());
        Assert.Equal(1, ui.leftCursor.transform.childCount);
    }

    [Fact]
    public void MultiplierNotePaysEachTapAndCountsOnce()
    {
        StartBoxe(1);
        // A multiplier note (prefab 7) at the front: each of the two right taps pays one coin. The
        // note stays at the front, marked clicked, and the gauge rises to 1 only once.
        GameObject note = Place(7, -700, 0);
        Place(0, 600, 1);
        for (int i = 0; i < 2; i++)
        {
            Touch(0, 880);
            Release(0, 880);
        }
        Assert.Equal(2, service.coins);
        Assert.Equal(1f, bar.jauge.value);
        Assert.Same(note, Notes()[0]);
        Assert.True(note.GetComponent<BoxeNoteManager>().hasBeenClicked);
    }

    [Fact]
    public void FullGaugeSendsBerserkNoteForItsTime()
    {
        StartBoxe(1);
        // Filling the gauge to 30 makes a berserk note spawn within at most 180 frames (3 s). The
        // loop stops on the first frame that spawns one.
        bar.jauge.value = 30;
        GameObject berserk = null;
        for (int i = 0; i < 180 && berserk == null; i++)
        {
            PlayerLoop.Frame();
            berserk = Notes().Find(n => n.name.Contains("berserk"));
        }
        Assert.NotNull(berserk);
        // On the spawn frame the game timer has run one frame down from 6 s.
        Assert.Equal(6f - 1f / 60, bar.gameTimer.value, 3);
        PlayerLoop.Frame();
        Assert.Equal(3600f, berserk.GetComponent<RectTransform>().rect.height, 2);
        // Counting the frame at 338, 360 frames (6 s) follow the spawn frame, more than the 6 -
        // 1/60 s left. Both the timer and the gauge must read exactly 0 afterwards.
        Frames(359);
        Assert.Equal(0f, bar.gameTimer.value);
        Assert.Equal(0f, bar.jauge.value);
    }

    [Fact]
    public void LongAndMultiplierHeightsSnapToNearestStep()
    {
        StartBoxe(1);
        // Rolls: 65..84 long notes, 85..99 multiplier notes (LD 50/15/20/15); the long rolls are
        // taken from 70 on, past the long band's end when the double share is left out.
        foreach (int band in new[] { 70, 85 })
        {
            // Tries seeds until the first roll falls in the band's 15 values and the height lands
            // in the upper half of a 170.6 step. Such a height snaps up: 500 gives (500-394) %
            // 170.6 = 106 ≥ 85.3, so the expected height is 394 + 1 × 170.6 = 564.6.
            int seed = 0;
            float height;
            while (true)
            {
                UnityEngine.Random.InitState(++seed);
                int roll = UnityEngine.Random.Range(0, 100);
                height = UnityEngine.Random.Range(394f, 906f);
                if (roll >= band && roll < band + 15 && (height - 394) % 170.6f >= 85.3f)
                {
                    break;
                }
            }
            // The list is emptied so the note spawned by the next frame is Notes()[0].
            Notes().Clear();
            UnityEngine.Random.InitState(seed);
            PlayerLoop.Frame();
            GameObject note = Notes()[0];
            Assert.Contains(band == 70 ? "long" : "mult", note.name);
            Assert.Equal(394 + ((int)((height - 394) / 170.6f) + 1) * 170.6f, note.GetComponent<RectTransform>().rect.height, 2);
            Assert.Equal(960f, Bottom(note), 2);
        }
    }
}
