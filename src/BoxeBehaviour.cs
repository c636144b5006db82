/*
 * Runs a rhythm boxing activity: notes spawn at the top of a zone and scroll down, and the player
 * presses the left or right half of the screen while a note overlaps a fixed event zone. Touch
 * handlers turn presses into BoxeTap records held in taps. CheckTaps sorts each new press into
 * left, right or both, and Tap and VerifyTap test the first two entries of notesList against the
 * event zone, widened by boxeLD.tolerance. verifiedNote pays out, removes the note and advances
 * the combo. Each frame PlayUpdate ages a one-second gains window, raises difficulty, spawns notes
 * through createNote, retires missed notes, drives berserk state from the jauge and gameTimer
 * bars, and pays for held long notes. Init caches everything the other methods read, so it must
 * run first.
 */
using HedgehogTeam.EasyTouch;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Drarelin
{
    /// <summary>
    /// Activity behaviour for the punching-ball game. It keeps the playable notes, the held
    /// touches, the combo and the recent-gains window as instance state shared by the touch
    /// callbacks and the per-frame loop.
    /// </summary>
    public class BoxeBehaviour : ActivityBehaviour
    {
        // private definitions
        BoxeLD boxeLD;
        /// <summary>
        /// Scene object that holds the note prefabs (indexed 0 to 8 in createNote), the hit
        /// effects, the cursors' effects and the cat.
        /// </summary>
        PunchingBallObject punchingBallObject;
        /// <summary>
        /// Animator taken from the punching ball; SetAnimationTrigger enables it only for the
        /// triggers in animationTriggers1.
        /// </summary>
        private Animator catAnimator;
        /// <summary>
        /// Animator on the cat itself; it is enabled only for triggers outside animationTriggers1,
        /// such as "charge".
        /// </summary>
        private Animator catAnimator2;
        private GameObject cat;

        protected BoxeUI boxeUI;

        private float avgBPM;
        private float delta;
        private float deltaPercent = 100;
        /// <summary>
        /// Fixed time at which a tap last started a long note.
        /// </summary>
        private float lastLongTap;
        /// <summary>
        /// Notes still playable, in spawn order, so index 0 is the oldest note and the first one to
        /// reach the event zone. Tap, VerifyTap and the retire loop all read from the front, and
        /// only the first two entries are ever tested for a hit.
        /// </summary>
        protected List<GameObject> notesList = new List<GameObject>();
        /// <summary>
        /// Missed notes that keep scrolling after leaving notesList; PlayUpdate destroys each one
        /// once it is fully below bottomZone.
        /// </summary>
        protected List<GameObject> noteListToDestroy = new List<GameObject>();
        /// <summary>
        /// Successful hits since the last miss. Every fifth hit raises the activity multiplier, and
        /// Tap resets it to 0 on a miss.
        /// </summary>
        protected int comboEvolution;

        /// <summary>
        /// Rect of the note spawn zone, captured once in Init.
        /// </summary>
        protected Rect worldScreensize;
        /// <summary>
        /// Set when the jauge bar fills and cleared when the berserk timer runs out. While it is
        /// set, createNote may spawn a berserk note.
        /// </summary>
        protected bool berserkMod;

        /// <summary>
        /// Set by every touch down, even under a popup, and cleared by the once-per-second
        /// difficulty step. Difficulty therefore advances only in seconds during which the player
        /// touched the screen.
        /// </summary>
        protected bool hasDownTouch;
        /// <summary>
        /// Time.time of the last spawn, used with spawnRate to space out notes.
        /// </summary>
        float noteInitTime;

        /// <summary>
        /// gainsList and gainsTimeList are parallel lists: entry i of one is the amount and entry i
        /// of the other is the fixed time of a payout. coinsGetLastSec is their running sum, and
        /// PlayUpdate subtracts entries once they are older than one second, so the displayed rate
        /// counts about the last second of manual gains.
        /// </summary>
        protected List<double> gainsList = new List<double>();
        protected List<float> gainsTimeList = new List<float>();
        protected double coinsGetLastSec;

        /// <summary>
        /// Bottom and top y of the event zone, cached in Init and compared with note spans on every
        /// tap.
        /// </summary>
        float botomEventZonePos;
        float topEventZonePos;
        protected GameObject lastNoteClicked;

        /// <summary>
        /// Frame count of the last verifiedNote call. Tap skips its miss penalty in that same
        /// frame.
        /// </summary>
        protected int lastFrameClicked;

        BoxeService boxeService;

        /// <summary>
        /// Presses still held, both real touches and fake mouse taps. CheckTaps reads them to
        /// detect a press on both sides at once.
        /// </summary>
        [HideInInspector]
        public List<BoxeTap> taps = new List<BoxeTap>();
        /// <summary>
        /// Scratch list of taps to remove. It is filled first and then removed from taps, because
        /// removing from a List inside a foreach over it throws.
        /// </summary>
        [HideInInspector]
        public List<BoxeTap> tapsGC = new List<BoxeTap>();

        /// <summary>
        /// Fixed time of the last hold payout. It starts at -1 so the first hold check passes, and
        /// it is shared by both long-note checks, so payouts are throttled together.
        /// </summary>
        float lastTapTime = -1;

        /// <summary>
        /// Triggers in this list go to the punching-ball animator; any other trigger goes to the
        /// cat's animator.
        /// </summary>
        private List<string> animationTriggers1 = new List<string> { "right", "left" };
        private List<string> animationTriggers2 = new List<string> { "charge" };


        #region init
        /// <summary>
        /// Wires the activity to its manager. It loads the UI and casts the service, level data and
        /// scene object, which the rest of the class uses without null checks. It then resets the
        /// multiplier to 1 and both bars to 0. The jauge bar fills towards berserkClicks, and the
        /// timer bar counts down from berserkTimer during berserk.
        /// </summary>
        public override void Init(ActivityManager mngr)
        {
            base.Init(mngr);
            boxeService = (BoxeService)mngr.activityService;
            LoadActivityUI("BoxeUI");

            boxeUI = activityUI as BoxeUI;
            boxeLD = activityManager.activityLDParams as BoxeLD;
            boxeService.maxActivityMultiplier = boxeLD.maxMultiplier;
            punchingBallObject = activityManager.activityObject as PunchingBallObject;
            cat = punchingBallObject.cat;

            catAnimator = punchingBallObject.punchingBallAnimator ;
            catAnimator2 = punchingBallObject.cat.GetComponent<Animator>();

            cat.SetActive(true);

            catAnimator.speed = 2;

            worldScreensize = boxeUI.noteSpawnZone.GetComponent<RectTransform>().rect;

            commonActivityUI.barUI.currentGameMultContainer.gameObject.SetActive(true);

            boxeService.ActivityMultiplier = 1;
            commonActivityUI.barUI.currentGameMult.text = string.Empty + boxeService.ActivityMultiplier;

            commonActivityUI.barUI.jauge.value = 0;
            commonActivityUI.barUI.gameTimer.value = 0;

            commonActivityUI.barUI.jauge.maxValue = boxeLD.berserkClicks;
            commonActivityUI.barUI.gameTimer.maxValue = boxeLD.berserkTimer;

            commonActivityUI.transform.parent.GetComponent<Canvas>().sortingOrder = 4;

            // The event zone bounds are read once here. If the zone is moved or resized later, the
            // hit tests keep using these values, except removingLongTap and the retire loop, which
            // read the zone again.
            botomEventZonePos = boxeUI.eventZone.GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y;
            topEventZonePos = boxeUI.eventZone.GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y + boxeUI.eventZone.GetComponent<RectTransform>().rect.height;

            
			// The cat's animator starts disabled. SetAnimationTrigger enables it only when a
			// trigger outside animationTriggers1 is fired.
			punchingBallObject.cat.GetComponent<Animator>().enabled = false;
        }

		public override void Start()
		{
            commonActivityUI.barUI.gamePicto.sprite = commonActivityUI.activityPicto[3];
            
        }

        /// <summary>
        /// Hides the cat before the base exit runs.
        /// </summary>
        public override void ActivityExit()
        {
            cat.SetActive(false);
            base.ActivityExit();
        }
        #endregion

        /// <summary>
        /// Records a press as a BoxeTap and scores it at once. A press at or left of Screen.width /
        /// 2 (integer division) counts as LEFT. For example, on a 1080-wide screen, x = 540 is left
        /// and x = 541 is right.
        /// </summary>
        protected override void OnTouchDown(Gesture gesture)
        {
            base.OnTouchDown(gesture);

            // Set before the popup check, so a touch on a popup still counts as activity for the
            // difficulty timer.
            hasDownTouch = true;

            if (game.uiManager.popupManager.hasActivePopup)
                return;

            BoxeTap tap = new BoxeTap();
            tap.gesture = gesture;
            tap.time = Time.unscaledTime;

            if (gesture.position.x <= Screen.width / 2)
            {
                tap.fingerId = gesture.fingerIndex;
                tap.frappe = FrappeType.LEFT;
            }
            else if (gesture.position.x > Screen.width / 2)
            {
                tap.fingerId = gesture.fingerIndex;
                tap.frappe = FrappeType.RIGHT;
            }
            // Only a tap with a non-negative finger index is scored and kept. CheckTaps runs
            // before Add, but it also skips the new tap by reference, so the order does not change
            // the result.
            if (tap.fingerId > -1)
            {
                CheckTaps(tap);
                taps.Add(tap);
            }

        }

        /// <summary>
        /// Ends a press. If the oldest note is a long note on the released side, a charged effect
        /// plays on that cursor and removingLongTap may validate the note. The taps with the
        /// released finger index are then dropped.
        /// </summary>
        protected override void OnTouchUp(Gesture gesture)
        {
            base.OnTouchUp(gesture);
            // The long note test reads only notesList[0], and only when a note is on screen. A
            // pressure of 0 is treated like a left release. The outer condition groups the left test
            // and the right test with || so that either one triggers the release burst.
            if (notesList.Count > 0 && ((gesture.pressure == 0f || gesture.position.x <= Screen.width / 2) && (notesList[0].name.Contains("long") && notesList[0].name.Contains("Left")) || (gesture.position.x > Screen.width / 2 && notesList[0].name.Contains("long") && notesList[0].name.Contains("Right"))))
            {
                // Repeats the left half of the outer test to choose the cursor. Every other case
                // that passed the outer test is the right-side long note.
                if ((gesture.pressure == 0f || gesture.position.x <= Screen.width / 2) && notesList[0].name.Contains("long") && notesList[0].name.Contains("Left"))
                {
                    Instantiate(punchingBallObject.chargedFrapFx, boxeUI.leftCursor.transform);
                }
                else
                {
                    Instantiate(punchingBallObject.chargedFrapFx, boxeUI.rightCursor.transform);
                }

                removingLongTap();

            }
            // Remove any taps we get correctly by the FingerID.

            tapsGC.Clear();
            // Fake mouse taps carry no real finger index, so they are skipped here and are
            // released only through FakeTap.
            foreach (var yourObject in taps)
            {
                if(yourObject.fakeMouseTap)
                    continue;

                if (gesture.fingerIndex == yourObject.fingerId)
                {
                    tapsGC.Add(yourObject);
                }
            }
            foreach (var yourObject in tapsGC)
            {
                taps.Remove(yourObject);
            }
        }

        /// <summary>
        /// Classifies a new press. If a different held tap is on the opposite side, it scores as
        /// both (2). Otherwise it scores as its own side (0 left, 1 right). For example, holding
        /// left and then pressing right gives Tap(2), while two left presses give Tap(0).
        /// </summary>
        private void CheckTaps(BoxeTap lastTap)
        {
            bool lastTapIsLeft = lastTap.frappe == FrappeType.LEFT;
            bool onLeft = false;
            bool onRight = false;

            // Look for other taps still held on each side.
            for (var i = 0; i < taps.Count; i++)
            {
                if (taps[i] == lastTap)
                    continue;

                if (taps[i].frappe == FrappeType.LEFT) onLeft = true;
                if (taps[i].frappe == FrappeType.RIGHT) onRight = true;
            }

            if (lastTapIsLeft && onRight || (!lastTapIsLeft && onLeft))
            {
                Tap(2);
            }
            else if (lastTapIsLeft)
            {
                Tap(0);
            }
            else if (!lastTapIsLeft)
            {
                Tap(1);
            }
            
           
        }

        /// <summary>
        /// Validates the oldest note on release if it is a long note whose lower edge (its y) is at
        /// or below the top of the event zone. The caller ensures notesList is not empty. The punch
        /// animation plays whether or not the note is validated.
        /// </summary>
        private void removingLongTap()
        {

            float startNoteY = notesList[0].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y;
            float endNoteY = notesList[0].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y + notesList[0].GetComponent<RectTransform>().rect.height;
            float startEventY = boxeUI.eventZone.GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y;
            float endEventY = boxeUI.eventZone.GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y + boxeUI.eventZone.GetComponent<RectTransform>().rect.height;

            SetAnimationTrigger("right");
            if (notesList[0].name.Contains("long" ) && startNoteY <= endEventY)
            {
                // verifiedNote pays, destroys the note and advances the combo, so the long note
                // leaves notesList here instead of in the retire loop.
                verifiedNote(0);
            }
        }


        /// <summary>
        /// Only one of the two animators is enabled at a time. Firing a trigger switches to the
        /// animator that owns it, so the other one stops driving its object.
        /// </summary>
        private void SetAnimationTrigger(string triggerName)
        {
            if (animationTriggers1.Contains(triggerName))
            {
                catAnimator.enabled = true;
                catAnimator2.enabled = false;
                catAnimator.SetTrigger(triggerName);
            }
            else
            {
                catAnimator.enabled = false;
                catAnimator2.enabled = true;
                catAnimator2.SetTrigger(triggerName);
            }
        }

        /// <summary>
        /// Scores one press: 0 is left, 1 is right and 2 is both. It does nothing when there are no
        /// notes. A hit marks or removes notes through VerifyTap or verifiedNote. A miss lowers the
        /// multiplier and clears the combo.
        /// </summary>
        private void Tap(int tapType)
        {
            if (notesList == null || notesList.Count == 0) return;

            Debug.Log(tapType);
            
            // A note's span runs from y - tolerance to y + height + tolerance. It counts as in the
            // zone when low >= zone bottom and high <= zone top. For example, y 100, height 50 and
            // tolerance 10 give the span 90..160, which overlaps a zone of 150..250.
            float note1High = notesList[0].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y - boxeLD.tolerance;
            float note1Low = notesList[0].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y + notesList[0].GetComponent<RectTransform>().rect.height + boxeLD.tolerance;

            float note2High = 0;
            float note2Low = 0;

            if (notesList.Count > 1)
            {
                note2High = notesList[1].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y - boxeLD.tolerance;
                note2Low = notesList[1].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y + notesList[1].GetComponent<RectTransform>().rect.height + boxeLD.tolerance;
            }

            FrappeType typeDone = FrappeType.NONE;
            bool hasHitNote = false;

            if (notesList.Count > 0)
            {
                if (tapType == 0) // Left
                {
                    hasHitNote = VerifyTap(tapType, 0);
                    if (notesList.Count > 1)
                    {
                        // The || short-circuits, so the second note is tested only if the first
                        // one missed. A hit on the first note may remove it and shift the indexes.
                        hasHitNote = hasHitNote || VerifyTap(tapType, 1);
                    }

                    if (hasHitNote)
                    {
                        typeDone = FrappeType.LEFT;
                    }
                    else
                    {
                        typeDone = FrappeType.FAILED;
                    }
                }
                else if (tapType == 1) // Right
                {
                    hasHitNote = VerifyTap(tapType, 0);
                    if (notesList.Count > 1)
                    {
                        hasHitNote = hasHitNote || VerifyTap(tapType, 1);
                    }

                    if (hasHitNote)
                    {
                        typeDone = FrappeType.RIGHT;
                    }
                    else
                    {
                        typeDone = FrappeType.FAILED;
                    }
                }
                else if (tapType == 2) // Both
                {
                    // Double and berserk notes need a press on both sides while the oldest note
                    // overlaps the zone. Both cursors flash, and the player gets two payouts.
                    if (notesList[0].name.Contains("double") || notesList[0].name.Contains("berserk"))
                    {
                        if (note1Low >= botomEventZonePos && note1High <= topEventZonePos)
                        {
                            Instantiate(punchingBallObject.lowFrapFx, boxeUI.rightCursor.transform);
                            Instantiate(punchingBallObject.lowFrapFx, boxeUI.leftCursor.transform);

                            hasHitNote = true;
                            SetAnimationTrigger("right");

                            // A double note is marked and removed through verifiedNote, which
                            // makes one payout. A berserk note stays on screen and instead makes
                            // an extra payout right here. Either way the unconditional payout
                            // below brings the total to two.
                            if (!notesList[0].name.Contains("berserk"))
                            {
                                SetBoxeNoteManagerHasBeenClicked(0, true);
                                verifiedNote(0);
                            }
                            else
                            {
                                boxeService.ManualIncrement();
                                gainsList.Add(boxeService.manualGain * boxeLD.clickHoldTimer);
                                gainsTimeList.Add(Time.fixedTime);
                                coinsGetLastSec += boxeService.manualGain * boxeLD.clickHoldTimer;
                            }

                            boxeService.ManualIncrement();
                            gainsList.Add(boxeService.manualGain * boxeLD.clickHoldTimer);
                            gainsTimeList.Add(Time.fixedTime);
                            coinsGetLastSec += boxeService.manualGain * boxeLD.clickHoldTimer;

                            typeDone = FrappeType.BOTH;
                        }
                    }
                    else if (notesList.Count > 1)
                    {
                        // For other note types, a both-sides tap needs a left match and a right
                        // match among the first two notes; a left hit removes its note, so the right
                        // check reads a second note only if one is left. typeDone stays NONE here,
                        // so no sound plays.
                        hasHitNote = (VerifyTap(0, 0) || VerifyTap(0, 1)) && (VerifyTap(1, 0) || (notesList.Count > 1 && VerifyTap(1, 1)));
                    }
                    else
                    {
                        // A both-sides press with only one non-double note on screen is a miss.
                        typeDone = FrappeType.FAILED;
                    }
                }
            }

            // Plays the sound that matches the result. NONE and FAILED stay silent.
            DoSound(typeDone);


            // Check if we missed, lose activity multiplier
            if (!hasHitNote && lastFrameClicked != Time.frameCount)
            {
                boxeService.ActivityMultiplier--;

                MultiplierChange(0.8f);
                commonActivityUI.barUI.currentGameMult.text = string.Empty + boxeService.ActivityMultiplier;

                comboEvolution = 0;
            }            
        }

        /// <summary>
        /// Reports whether the note at noteIndex has already been scored. A note without a
        /// BoxeNoteManager reports false. The index must be in range.
        /// </summary>
        private bool GetBoxeNoteManagerHasBeenClicked(int noteIndex)
        {
            var newNoteManager = GetBoxNoteManager(noteIndex);
            if (newNoteManager != null)
            {
                return newNoteManager.hasBeenClicked;
            }
            else
            {
                return false;
            }
        } 

        /// <summary>
        /// Sets the scored flag on the note at noteIndex. Notes without a BoxeNoteManager are left
        /// unchanged.
        /// </summary>
        private void SetBoxeNoteManagerHasBeenClicked(int noteIndex, bool val)
        {
            var newNoteManager = GetBoxNoteManager(noteIndex);
            if (newNoteManager != null)
            {
                newNoteManager.hasBeenClicked = val;
            }
        }

        /// <summary>
        /// Returns the note's BoxeNoteManager, or null when the object is gone. Unity's == treats a
        /// destroyed GameObject as null. An out-of-range index throws.
        /// </summary>
        private BoxeNoteManager GetBoxNoteManager(int noteIndex)
        {
            GameObject noteGo = notesList[noteIndex];
            if (noteGo != null)
            {
                return noteGo.GetComponent<BoxeNoteManager>();
            }

            return null;
        }


        /// <summary>
        /// Tests one side against one note. A note matches the left press if its name contains
        /// "Left" or "berserk", and the right press likewise with "Right". It must also overlap the
        /// event zone with tolerance. Simple notes are removed through verifiedNote. Multiplier
        /// ("mult") notes stay on screen and pay on every press. Long notes only start a charge.
        /// Returns whether the note was hit.
        /// </summary>
        private bool VerifyTap(int tapType, int noteIndex)
        {
            float noteHigh = notesList[noteIndex].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y - boxeLD.tolerance;
            float noteLow = notesList[noteIndex].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y + notesList[noteIndex].GetComponent<RectTransform>().rect.height + boxeLD.tolerance;
            bool hitNote = false;
            if (notesList.Count > 0)
            {
                if (tapType == 0) // Left
                {
                    if (notesList[noteIndex].name.Contains("Left") || notesList[noteIndex].name.Contains("berserk"))
                    {
                        if (noteLow >= botomEventZonePos && noteHigh <= topEventZonePos)
                        {
                            if (!notesList[noteIndex].name.Contains("long"))
                            {
                                Instantiate(punchingBallObject.lowFrapFx, boxeUI.leftCursor.transform);
                                // A multiplier note advances the combo and the jauge only the
                                // first time it is pressed, as tracked by hasBeenClicked. Each
                                // later press still pays manualGain.
                                if (notesList[noteIndex].name.Contains("mult"))
                                {
                                    if (!notesList[noteIndex].name.Contains("berserk") && GetBoxeNoteManagerHasBeenClicked(noteIndex) == false)
                                    {
                                        lastNoteClicked = notesList[noteIndex];
                                        comboEvolution++;
                                        // Every fifth combo step raises the multiplier. For
                                        // example, comboEvolution 5 or 10 gives a raise, while 6
                                        // does not.
                                        if(comboEvolution % 5 == 0)
                                        {                                        
                                            boxeService.ActivityMultiplier++;
                                            MultiplierChange(1.5f);
                                            commonActivityUI.barUI.currentGameMult.text = string.Empty + boxeService.ActivityMultiplier;
                                            // Shows how far the multiplier is between 1 and its
                                            // maximum. For example, multiplier 3 with a maximum of
                                            // 5 gives (3 - 1) / (5 - 1) = 0.5.
                                            float currentMultPercent = (boxeService.ActivityMultiplier - 1f) / (boxeService.maxActivityMultiplier - 1f);
                                            boxeUI.ShowSuccessText(currentMultPercent);
                                        }

                                        commonActivityUI.barUI.jauge.value += 1;
                                    }
                                    boxeService.ManualIncrement();
                                    gainsList.Add(boxeService.manualGain);
                                    gainsTimeList.Add(Time.fixedTime);
                                    coinsGetLastSec += boxeService.manualGain;
                                    SetBoxeNoteManagerHasBeenClicked(noteIndex, true);
                                }
                                else
                                {
                                    verifiedNote(noteIndex);
                                }
                                SetAnimationTrigger("left");
                            }
                            else
                            {
                                // A long note does not pay on the press. checkLongNoteMaintain
                                // pays while it is held, and the release in OnTouchUp validates
                                // it.
                                SetAnimationTrigger("charge");
                                lastLongTap = Time.fixedTime;
                                SetBoxeNoteManagerHasBeenClicked(noteIndex, true);
                            }
                            // A simple note was removed by verifiedNote, so only notes that stay
                            // are marked as clicked.
                            hitNote = true;
                        }
                    }

                }
                else if (tapType == 1) // Right
                {
                    // Mirror of the left branch for the right cursor and "Right" notes.
                    if (notesList[noteIndex].name.Contains("Right") || notesList[noteIndex].name.Contains("berserk"))
                    {
                        if (noteLow >= botomEventZonePos && noteHigh <= topEventZonePos)
                        {
                            if (!notesList[noteIndex].name.Contains("long"))
                            {
                                Instantiate(punchingBallObject.lowFrapFx, boxeUI.rightCursor.transform);
                                if (notesList[noteIndex].name.Contains("mult"))
                                {
                                    if (!notesList[noteIndex].name.Contains("berserk") && GetBoxeNoteManagerHasBeenClicked(noteIndex) == false)
                                    {
                                        lastNoteClicked = notesList[noteIndex];
                                        comboEvolution++;
                                        if (comboEvolution % 5 == 0)
                                        {
                                            boxeService.ActivityMultiplier++;
                                            MultiplierChange(1.5f);
                                            commonActivityUI.barUI.currentGameMult.text = string.Empty + boxeService.ActivityMultiplier;
                                            float currentMultPercent = (float)(boxeService.ActivityMultiplier-1) / (float)(boxeService.maxActivityMultiplier-1);
                                            boxeUI.ShowSuccessText(currentMultPercent);
                                        }

                                        commonActivityUI.barUI.jauge.value += 1;
                                    }
                                    boxeService.ManualIncrement();
                                    gainsList.Add(boxeService.manualGain);
                                    gainsTimeList.Add(Time.fixedTime);
                                    coinsGetLastSec += boxeService.manualGain;
                                    SetBoxeNoteManagerHasBeenClicked(noteIndex, true);
                                }
                                else
                                {
                                    verifiedNote(noteIndex);
                                }
                                SetAnimationTrigger("right");
                            }
                            else
                            {
                                // Besides the charge animation, this branch starts the charge
                                // sound. DoSound avoids restarting it while it is still playing.
                                SetAnimationTrigger("charge");
                                DoSound(FrappeType.CHARGE);
                                lastLongTap = Time.fixedTime;
                                SetBoxeNoteManagerHasBeenClicked(noteIndex, true);
                            }
                            hitNote = true;
                        }
                    }
                }
            }
            return hitNote;
        }


        /// <summary>
        /// Maps a press result to a sound. For CHARGE it plays only if the charge sound is not
        /// already playing, so repeated long presses do not stack copies.
        /// </summary>
        private void DoSound(FrappeType frappeType)
        {
            switch (frappeType)
            {
                case FrappeType.NONE: break;
                case FrappeType.FAILED: break;
                case FrappeType.LEFT: game.audioManager.PlaySound(SoundName.FRAPPE_1); break;
                case FrappeType.RIGHT: game.audioManager.PlaySound(SoundName.FRAPPE_2); break;
                case FrappeType.BOTH: game.audioManager.PlaySound(SoundName.FRAPPE_3); break;
                case FrappeType.CHARGE:
                    if (!game.audioManager.isPlaying(SoundName.CHAT_CHARGE))
                        game.audioManager.PlaySound(SoundName.CHAT_CHARGE);
                    break;
            }
        }

        /// <summary>
        /// Scores a hit that removes its note. It flashes the screen, stamps the frame for Tap's
        /// miss check, pays manualGain × clickHoldTimer and removes the note. It then advances the
        /// combo and adds 1 to the jauge. After removal, the later notes shift down one index, so a
        /// second note at index 1 becomes index 0.
        /// </summary>
        protected void verifiedNote(int noteIndex = 0)
        {
            game.uiManager.FlashWhite();

            lastFrameClicked = Time.frameCount;
            boxeService.ManualIncrement();
            gainsList.Add(boxeService.manualGain * boxeLD.clickHoldTimer);
            gainsTimeList.Add(Time.fixedTime);
            coinsGetLastSec += boxeService.manualGain * boxeLD.clickHoldTimer;
            // Destroy takes effect at the end of the frame, but the note leaves notesList
            // immediately, so later checks in this frame no longer see it.
            Destroy(notesList[noteIndex]);
            notesList.Remove(notesList[noteIndex]);

            comboEvolution++;
            if (comboEvolution % 5 == 0)
            {
                boxeService.ActivityMultiplier++;
                MultiplierChange(1.5f);
                commonActivityUI.barUI.currentGameMult.text = string.Empty + boxeService.ActivityMultiplier;

                // Same (mult - 1) / (max - 1) ratio as in VerifyTap, so a multiplier shows the same
                // success level whichever note type completed the combo step.
                float currentMultPercent = (boxeService.ActivityMultiplier - 1f) / (boxeService.maxActivityMultiplier - 1f);
                boxeUI.ShowSuccessText(currentMultPercent);
            }

            commonActivityUI.barUI.jauge.value += 1;
        }

        #region callbacks

        /// <summary>
        /// Ignores gains from other activities, and the base handler is not called for them. For
        /// this activity, a positive automatic or manual gain pops a coin text that follows the
        /// particle, when a text pool exists.
        /// </summary>
        public override void OnCoinGain(double inc, CountUpdateType type, CoinParticle particle, ActivityName sourceActivity)
        {
            Debug.Log("OnCoinGain " + inc + " " + sourceActivity + " " + boxeService.activityName);

            if (sourceActivity != boxeService.activityName)
                return;

            if (inc > 0)
            {
                if (type == CountUpdateType.AUTO_ADD || type == CountUpdateType.MANUAL_ADD)
                {
                    if (commonActivityUI.coinTextPool != null)
                    {
                        CoinTextPop coinPop = commonActivityUI.coinTextPool.PopCoin();
                        coinPop.SetCoinGainText(inc);
                        coinPop.FollowCoinParticle(particle);
                    }
                }
            }

            base.OnCoinGain(inc, type, particle, sourceActivity);
        }

        #endregion

        /// <summary>
        /// Simulates a press without a touch. On down, it adds a fake tap of the given side and
        /// scores it through CheckTaps. On up, it removes every fake tap of that side, leaving real
        /// touches alone.
        /// </summary>
        private void FakeTap(FrappeType type, bool down = true)
        {
            if(down)
            {
                BoxeTap tap = new BoxeTap();
                tap.fakeMouseTap = true;
                tap.frappe = type;

                taps.Add(tap);
                CheckTaps(tap);
            }
            else
            {
                tapsGC.Clear();
                foreach (var yourObject in taps)
                {
                    if (!yourObject.fakeMouseTap)
                        continue;

                    if (yourObject.frappe == type)
                    {
                        tapsGC.Add(yourObject);
                    }
                }
                foreach (var yourObject in tapsGC)
                {
                    taps.Remove(yourObject);
                }
            }
        }

        #region loop

        /// <summary>
        /// Per-frame game loop, skipped while the game is frozen. The order matters: gains are aged
        /// before the rate is shown, notes spawn before the retire pass, and the berserk timer is
        /// updated before long notes pay out.
        /// </summary>
        public override void PlayUpdate()
        {
            base.PlayUpdate();
            if (game.freezGame)
                return;

            boxeUI.noteSpawnZone.GetComponent<Canvas>().sortingOrder = 1;

            // Remove old gainsList
            for (int i = 0; i < gainsList.Count; i++)
            {
                if (gainsTimeList[0] + 1 < Time.fixedTime)
                {
                    coinsGetLastSec -= gainsList[0];
                    gainsList.Remove(gainsList[0]);
                    gainsTimeList.Remove(gainsTimeList[0]);
                }
            }

            commonActivityUI.coinRateText.text = NumberFormat.formatBigNumber((coinPerSecond + coinsGetLastSec), 2, 3);

            //we need difficulty increasing
            if (Time.fixedTime % 1 <= Time.deltaTime)
            {
                if(hasDownTouch)
                {
                    boxeService.onAcitivityTime++;

                    //updating max combo each seconds
                    boxeService.maxActivityMultiplier = (int)Mathf.Lerp(boxeLD.maxMultiplier, boxeLD.maxMultiplierHard, boxeService.onAcitivityTime / boxeLD.difficultyTimerMaxValue);
                    hasDownTouch = false;
                }
            }

            //////////////////////////////////////
            // Calculate rate of noteSpawn
            float spawnRate = Mathf.Lerp(Mathf.Lerp(boxeLD.minNotePerSec, boxeLD.minNotePerSecMaxCombo, ((float)boxeService.ActivityMultiplier / (float)boxeService.maxActivityMultiplier)),
                Mathf.Lerp(boxeLD.maxNotePerSec, boxeLD.maxNotePerSecMaxCombo, ((float)boxeService.ActivityMultiplier / (float)boxeService.maxActivityMultiplier)), boxeService.onAcitivityTime / boxeLD.difficultyTimerMaxValue);

            float lowestNoteHeight = 0;
            if (notesList.Count != 0)
            {
                lowestNoteHeight = notesList[notesList.Count - 1].transform.localPosition.y * 2 - notesList[notesList.Count - 1].transform.parent.rectTransform().rect.height;
            }

            // Spawn notes
            if (notesList.Count == 0 || Time.time - noteInitTime >= 1/spawnRate )
            {
                noteInitTime = Time.time;
                createNote();
            }

            // Retire notes that went past the event zone without being tapped
            for (var i = 0; i < notesList.Count; i++)
            {
                if (notesList[0].name.Contains("long"))
                {
                    if (notesList[0].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y + notesList[0].GetComponent<RectTransform>().rect.height + boxeLD.tolerance < boxeUI.eventZone.GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y)
                    {
                        BoxeNoteManager noteManager = GetBoxNoteManager(0);
                        if (noteManager != null)
                            noteManager.setUnclicked();
                        noteListToDestroy.Add(notesList[0]);
                        notesList.Remove(notesList[0]);

                    }
                }
                else if (notesList[0].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y + notesList[0].GetComponent<RectTransform>().rect.height + boxeLD.tolerance < boxeUI.eventZone.GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y)
                {
                    // Berserk notes skip setUnclicked and go straight to the destroy list.
                    if (!notesList[0].name.Contains("berserk"))
                    {
                        BoxeNoteManager noteManager = GetBoxNoteManager(0);
                        
                        if (noteManager != null)
                            noteManager.setUnclicked();

                        if (notesList[0].name.Contains("mult") && notesList[0].GetComponent<BoxeNoteManager>().hasBeenClicked == true)
                        {
                            Destroy(notesList[0]);
                        }
                        else
                        {
                            noteListToDestroy.Add(notesList[0]);
                        }
                    }
                    else
                    {

                        noteListToDestroy.Add(notesList[0]);
                        
                    }

                    notesList.Remove(notesList[0]);
                }


            }

            // Destroy notes if off-screen
            for (int i = 0; i < noteListToDestroy.Count; i++)
            {
                if (noteListToDestroy[0].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y + noteListToDestroy[0].GetComponent<RectTransform>().rect.height < boxeUI.bottomZone.GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y)
                {
                    Destroy(noteListToDestroy[0]);
                    noteListToDestroy.Remove(noteListToDestroy[0]);
                }
            }

            //update berserkers 
            if (commonActivityUI.barUI.gameTimer.value > 0)
            {
                commonActivityUI.barUI.gameTimer.value -= UnityEngine.Time.deltaTime;

                //end berserk time
                if (commonActivityUI.barUI.gameTimer.value <= 0)
                {
                    berserkMod = false;
                    commonActivityUI.barUI.jauge.value = 0;
                }
            }
            //enter in Berserk mod
            if (commonActivityUI.barUI.jauge.value >= commonActivityUI.barUI.jauge.maxValue && berserkMod == false)
            {
                berserkMod = true;
            }

            // Hold payouts are checked for the two oldest notes only.
            checkLongNoteMaintain(0);
            checkLongNoteMaintain(1);
        }

        /// <summary>
        /// Pays for holding a long note. If the note at index is long, at least clickHoldTimer
        /// seconds have passed since the last payout, the matching side is held and the note
        /// overlaps the event zone (without tolerance), the player gets manualGain × clickHoldTimer
        /// and the jauge rises by clickHoldMultiplier. For example, a timer of 0.2 allows up to
        /// five payouts per second, about manualGain per second of hold.
        /// </summary>
        protected void checkLongNoteMaintain(int index)
        {
            // Skip if out of bounds
            if (index > notesList.Count - 1 || index < 0)
                return;

            if (notesList[index].name.Contains("long") && Time.fixedTime - lastTapTime > boxeLD.clickHoldTimer)
            {
                //make gains for a maintained Long note and change fillbar
                float endNoteY = notesList[index].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y + notesList[index].GetComponent<RectTransform>().rect.height;

                // && binds tighter than ||, so this reads as (left held and a Left note) or (right
                // held and a Right note). Left means mouse button 0 or a first touch left of
                // centre; right means mouse button 1 or a first touch at or right of centre. Only
                // the first touch is checked.
                if ((Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.GetTouch(0).position.x < Screen.width / 2)) && notesList[index].name.Contains("Left") || ((Input.GetMouseButton(1) || (Input.touchCount > 0 && Input.GetTouch(0).position.x >= Screen.width / 2)) && notesList[index].name.Contains("Right")))
                {
                    //checking if the tap is in the correct zone
                    if (notesList[index].GetComponent<RectTransform>().GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y <= topEventZonePos && endNoteY >= botomEventZonePos)
                    {
                        lastTapTime = Time.fixedTime;
                        commonActivityUI.barUI.jauge.value += boxeLD.clickHoldMultiplier;//addinng to the bar
                        boxeService.ManualIncrement(boxeService.manualGain * boxeLD.clickHoldTimer);
                        gainsList.Add(boxeService.manualGain * boxeLD.clickHoldTimer);
                        gainsTimeList.Add(Time.fixedTime);
                        coinsGetLastSec += boxeService.manualGain * boxeLD.clickHoldTimer;
                    }
                }
            }
        }


 
        /// <summary>
        /// Picks and spawns one note. Left and right notes are blocked while the newest or
        /// second-newest note on that side is still too high, and double notes are allowed only
        /// when neither side is blocked. The result is added to notesList, or nothing is added when
        /// every allowed choice is blocked.
        /// </summary>
        void createNote()
        {
            bool noteLeftCanBeCreated = true;
            bool noteRightCanBeCreated = true;
            bool anyNoteCanBeCreated = true;
            //checking if you are not creating a too high for the player double Note
            if (notesList.Count != 0)
            {
                // Position figure for the newest note, compared below against the negated height
                // of note prefab 1. fourth_lowestNoteHeight does the same for the second-newest
                // note against prefab 0, and its default is already below that limit, so a lone
                // note never blocks through it.
                float third_lowestNoteHeight = notesList[notesList.Count - 1].transform.localPosition.y * 2 -
                    notesList[notesList.Count - 1].transform.parent.rectTransform().rect.height;

                float fourth_lowestNoteHeight = -1f - ((PunchingBallObject)activityManager.activityObject).notes[0].transform.rectTransform().rect.height;
                if (notesList.Count > 1)
                {

                    fourth_lowestNoteHeight = notesList[notesList.Count - 2].transform.localPosition.y * 2 - notesList[notesList.Count - 2].transform.parent.rectTransform().rect.height;
                }

                // A side is blocked while either of the two newest notes occupies it and is still
                // above its limit. Double and berserk notes occupy both sides. The second-newest
                // note is checked only when there are at least two notes.
                noteLeftCanBeCreated =
                (!(notesList[notesList.Count - 1].name.Contains("Left") || notesList[notesList.Count - 1].name.Contains("double") || notesList[notesList.Count - 1].name.Contains("berserk")) || (third_lowestNoteHeight <= -((PunchingBallObject)activityManager.activityObject).notes[1].transform.rectTransform().rect.height)) &&
                (notesList.Count > 1 ? (!(notesList[notesList.Count - 2].name.Contains("Left") || notesList[notesList.Count - 2].name.Contains("double") || notesList[notesList.Count - 2].name.Contains("berserk")) || fourth_lowestNoteHeight <= -((PunchingBallObject)activityManager.activityObject).notes[0].transform.rectTransform().rect.height) : true);

                noteRightCanBeCreated =
                (!(notesList[notesList.Count - 1].name.Contains("Right") || notesList[notesList.Count - 1].name.Contains("double") || notesList[notesList.Count - 1].name.Contains("berserk")) || (third_lowestNoteHeight <= -((PunchingBallObject)activityManager.activityObject).notes[1].transform.rectTransform().rect.height)) &&
                (notesList.Count > 1 ? (!(notesList[notesList.Count - 2].name.Contains("Right") || notesList[notesList.Count - 2].name.Contains("double") || notesList[notesList.Count - 2].name.Contains("berserk")) || fourth_lowestNoteHeight <= -((PunchingBallObject)activityManager.activityObject).notes[0].transform.rectTransform().rect.height) : true);

                anyNoteCanBeCreated = noteLeftCanBeCreated && noteRightCanBeCreated;

            }

            // Roll from 0 to 99, compared against cumulative thresholds: simple, then double, then
            // long, then multiplier.
            int randomNoteType = UnityEngine.Random.Range(0, 100);
            GameObject newNote = null;
            bool isBerserkNote = false;

            // When doubles are blocked, their share is spread in thirds over simple, long and
            // multiplier notes. For example, with S40 D15 L25 M20 the normal bands are simple
            // 0–39, double 40–54, long 55–79 and multiplier 80–99. Blocked, they become simple
            // 0–44, long 45–74 and multiplier 75–99.
            int probaS = boxeLD.probaS + (anyNoteCanBeCreated == false ? boxeLD.probaD / 3 : 0);
            int probaL = boxeLD.probaS + boxeLD.probaL + (anyNoteCanBeCreated == false ? boxeLD.probaD * 2 / 3 : boxeLD.probaD);
            int probaM = boxeLD.probaS + boxeLD.probaL + boxeLD.probaM + (anyNoteCanBeCreated == false ? boxeLD.probaD : 0);

            //detecting if we can have a berserk note (not out of screen)
            if (berserkMod == true && (notesList.Count == 0 || !notesList[0].name.Contains("berserk")) && commonActivityUI.barUI.gameTimer.value == 0
                && (anyNoteCanBeCreated == true || notesList.Count == 0)) //we can have a new berserk note
            {
                newNote = Instantiate(((PunchingBallObject)activityManager.activityObject).notes[8], boxeUI.noteSpawnZone.transform);

                newNote.GetComponent<BoxeBerserkManager>().Berserktime = boxeLD.berserkTimer;
                newNote.GetComponent<BoxeBerserkManager>().speed = boxeLD.notesSpeed;

                commonActivityUI.barUI.gameTimer.value = commonActivityUI.barUI.gameTimer.maxValue;
                isBerserkNote = true;
            }
            else if (randomNoteType < probaS) // Simple note
            {
                // Left if the roll falls in the lower half of the simple band (or, when blocked,
                // if left is free). Otherwise right if right is free; if neither, no note is made.
                if ((anyNoteCanBeCreated == true && (randomNoteType < probaS / 2)) || (anyNoteCanBeCreated == false && noteLeftCanBeCreated == true)) // We have more chance to get a left note than a right note but if we can't get a left note we get a Right note
                {
                    newNote = Instantiate(((PunchingBallObject)activityManager.activityObject).notes[0], boxeUI.noteSpawnZone.transform); //Create a left note
                }
                else if (noteRightCanBeCreated == true)
                {
                    newNote = Instantiate(((PunchingBallObject)activityManager.activityObject).notes[1], boxeUI.noteSpawnZone.transform); //Create a Right note

                }

            }
            else if (anyNoteCanBeCreated == true && randomNoteType < boxeLD.probaS + boxeLD.probaD) // Double note
            {
                //Double note
                newNote = Instantiate(((PunchingBallObject)activityManager.activityObject).notes[2], boxeUI.noteSpawnZone.transform);
            }
            else if (randomNoteType < probaL)
            {
                //Long note
                if ((anyNoteCanBeCreated == true && (randomNoteType - boxeLD.probaS - boxeLD.probaD < boxeLD.probaL / 2)) || (anyNoteCanBeCreated == false && noteLeftCanBeCreated == true))
                {
                    //Long note left
                    newNote = Instantiate(((PunchingBallObject)activityManager.activityObject).notes[3], boxeUI.noteSpawnZone.transform);
                }
                else if (noteRightCanBeCreated == true)
                {
                    //long note right
                    newNote = Instantiate(((PunchingBallObject)activityManager.activityObject).notes[4], boxeUI.noteSpawnZone.transform);
                }

                float randomNoteHeight = UnityEngine.Random.Range(boxeLD.minNoteHeight, boxeLD.maxNoteHeight);
                // Long and multiplier note heights are snapped to the nearest step of a grid of
                // 170.6-unit steps starting at 394: the remainder past the whole steps rounds up
                // when it is at least half a step (85.3). For example, a random height of 700
                // gives (700 - 394) / 170.6 ≈ 1.79 steps, a remainder of 135.4 that rounds up to
                // 2 steps, so the final height is 394 + 2 * 170.6 = 735.2.
                randomNoteHeight = 394 + (int)((randomNoteHeight - 394) / 170.6f) * (170.6f) + ((((randomNoteHeight - 394) % 170.6f) < 85.3) ? 0 : 170.6f);
                // If no note was made, SetRectTransformHeight only logs a warning.
                SetRectTransformHeight(newNote, randomNoteHeight);
            }
            else
            {
                //greenMultiplier note
                if ((anyNoteCanBeCreated == true && (randomNoteType - boxeLD.probaS - boxeLD.probaD - boxeLD.probaL < boxeLD.probaM / 2)) || (anyNoteCanBeCreated == false && noteLeftCanBeCreated == true))
                {
                    //multiplier note left
                    newNote = Instantiate(((PunchingBallObject)activityManager.activityObject).notes[6], boxeUI.noteSpawnZone.transform);
                }
                else if (noteRightCanBeCreated == true)
                {
                    //multiplier note right
                    newNote = Instantiate(((PunchingBallObject)activityManager.activityObject).notes[7], boxeUI.noteSpawnZone.transform);
                }


                float randomNoteHeight = UnityEngine.Random.Range(boxeLD.minNoteHeight, boxeLD.maxNoteHeight);
                // Same height snapping as the long note above.
                randomNoteHeight = 394 + (int)((randomNoteHeight -394)/170.6f) * (170.6f) + ( (((randomNoteHeight - 394) % 170.6f) < 85.3) ? 0 : 170.6f);

                SetRectTransformHeight(newNote, randomNoteHeight);

            }



            //we give a note legit speed
            if (newNote != null && !isBerserkNote)
            {
                BoxeNoteManager noteMan = newNote.GetComponent<BoxeNoteManager>();
                if (noteMan != null)
                {
                    noteMan.speed = boxeLD.notesSpeed;
                }
            }


            // Check if the GO exist before adding it to the list
            if (newNote != null)
            {
                notesList.Add(newNote);
            }

        }

        /// <summary>
        /// Sets a note's height with anchors and pivot ignored. A null object or a missing
        /// RectTransform only logs a warning.
        /// </summary>
        private void SetRectTransformHeight(GameObject go, float h)
        {
            if (go == null)
            {
                Debug.LogWarning("SetRectTransformHeight GameObject is null ");
                return;
            }
            RectTransform rt = go.GetComponent<RectTransform>();
            if (rt != null)
            {
                rt.SetHeight(h, CoordinateSystem.IgnoreAnchorsAndPivot);
            }
            else
            {
                Debug.LogWarning("Couldn't find RectTransform on " + go.name);
            }
        }

        /// <summary>
        /// Destroys the playable notes and the notes still scrolling off screen, empties both lists
        /// and resets the activity multiplier before the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            foreach (GameObject gamo in notesList)
            {
                if (gamo != null)
                    Destroy(gamo);
            }

            foreach (GameObject gamo in noteListToDestroy)
            {
                if (gamo != null)
                    Destroy(gamo);
            }

            notesList.Clear();
            noteListToDestroy.Clear();
            boxeService.ResetActivityMultiplier();
            base.OnDestroy();
        }
        #endregion

    }
}
