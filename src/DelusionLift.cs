/*
 * Moves a lift carriage between two anchor transforms in stages. ActivateLift puts the lift in a
 * moving state and starts the closing animation. When overrideAnimations is set, ActivateLift
 * calls LiftAnimClosed itself; otherwise it must be called from outside. LiftAnimClosed starts the
 * MoveToPosition coroutine, which advances a 0-to-1 fraction while FixedUpdate writes the lerped
 * carriage position, so both share currentMovePos, moveDestination, timeLeft and isMoving. When
 * the fraction reaches 1, EndLiftMovement plays the arrival animations and settles liftPosition on
 * Top or Bot. Movement is gated by a key item, the disabled flag and, for the two recall methods,
 * the recall lock, which a saved activation flag clears on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//This script controls the movement of an elevator/lift
//it is a 2 stage movement - with a close anim - move - and an open anim
[RequireComponent(typeof(QuestObject))]
public class DelusionLift : MonoBehaviour, ISaveable
{
    /// <summary>
    /// Top and Bot are resting states. MovingDown and MovingUp mark a trip in progress, and no
    /// method here starts a new trip while the lift is in either of them.
    /// </summary>
    public enum LiftPosition { Top, Bot, MovingDown, MovingUp };
    [Header("Must be used first?")]
    public bool recallLocked = false;

    /// <summary>
    /// Blocks ActivateLift and both recalls. It does not stop a trip already running.
    /// </summary>
    public bool liftDisabled = false;

    [Header("MUST be checked if there are no anims")]
    public bool overrideAnimations = false;

    [Header("QuestStuff")]
    public bool onlyTriggersAfterJourney = false;
    private QuestObject questObjectRef;
    [Tooltip("this fact is set true any time the elevator is used. Use this to check if a locked elevator has been unlocked, for example")]
    public string factToSetWhenUsed;

    [Header("Item Needed")]
    public string keyItemNeeded;

    [Header("Assignments")]
    public GameObject liftCarriage;
    public Animator liftAnim;
    [Tooltip("optionalAnim will hard play: MovingDown / MovingUp / ArrivedDown / ArrivedUp ")]
    public Animator optionalAnim;
    public AudioSource liftAudio;
    public GameObject doorClipping;
    public GameObject killCube;
    public DelusionLever leverTop;
    public DelusionLever leverBot;
    public Transform topPos;
    public Transform botPos;
    public Action liftAnimationComplete;
    /// <summary>
    /// bounceBackActive is set by the first PlayerBounceBackTrigger call and is never cleared here.
    /// playerIsOnBounceBackLift follows the latest enter or exit report.
    /// </summary>
    bool bounceBackActive = false;
    bool playerIsOnBounceBackLift = false;
    public LiftPosition liftPosition;
    public LiftPosition startingLiftPosition;
    /// <summary>
    /// Trip length in seconds, used to divide each frame's delta. At 10 s and 0.02 s per frame,
    /// progress grows by 0.002 a frame, so a trip takes 500 frames.
    /// </summary>
    public float liftTimer = 10f;
    /// <summary>
    /// Keeps the fact from being written more than once for this instance.
    /// </summary>
    bool factIsSet;
    [HideInInspector] public SaveData saveData = new SaveData();

    private void Start()
    {
        // Snaps the carriage and liftPosition to the starting floor, so a lift always begins at
        // rest.
        PositionInstant(startingLiftPosition);
        //a backup in case the quest script isn't found
        if (questObjectRef == null)
        {
            // questObjectRef is private and not serialized, so in practice it is still null here
            // and is looked up, or added, at this point.
            questObjectRef = GetComponent<QuestObject>();
            if (questObjectRef == null)
            {
                questObjectRef = gameObject.AddComponent<QuestObject>();
            }
        }
    }

    private void OnEnable()
    {
        // Deactivating the object stops its coroutines, so a lift disabled mid-trip would stay in
        // a moving state forever. It is snapped back to its starting floor instead.
        StopAllCoroutines();
        if (liftPosition == LiftPosition.MovingDown || liftPosition == LiftPosition.MovingUp)
        {
            isMoving = false;
            PositionInstant(startingLiftPosition);
        }
    }

    IEnumerator DelayedReset()
    {
        // Yielding a plain number waits a single frame before the snap.
        yield return 2;
        PositionInstant(startingLiftPosition);
    }

    public bool CheckLiftInDefaultPos()
    {
        // Mid-trip states never match a Top or Bot starting position, so a moving lift reports
        // false.
        if (liftPosition == startingLiftPosition)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void PlayerBounceBackTrigger(bool hasEntered)
    {
        // Both entering and leaving toggle the carriage at once; the toggle is ignored if the lift
        // is moving. Marking the player as off also lets EndLiftMovement send the lift back after
        // it arrives anywhere but its starting floor.
        bounceBackActive = true;
        if (hasEntered)
        {
            playerIsOnBounceBackLift = true;
            TryActivateCarriage(true);
        }
        else
        {
            playerIsOnBounceBackLift = false;
            TryActivateCarriage(true);
        }
    }

    //can be used by script triggers or cinematic events
    public void ToggleLiftActive(bool isActive, bool instant = false)
    {
        // Disabling only blocks new trips. With instant set, any running trip is cancelled and the
        // lift snaps to its starting floor, whichever value isActive has.
        if (isActive == true)
        {
            liftDisabled = false;
        }
        else
        {
            liftDisabled = true;
        }
        if (instant)
        {
            PositionInstant(startingLiftPosition);
        }
    }

    /// <summary>
    /// Sends a resting lift to the other floor and returns whether the trip started. It ignores
    /// recallLocked, so this is the path that first unlocks the recall methods.
    /// </summary>
    public bool TryActivateCarriage(bool isPrimaryInput)
    {
        // With isPrimaryInput false this only reports whether the lift is at rest on a floor.
        switch (liftPosition)
        {
            case LiftPosition.Top:
                if (isPrimaryInput)
                {
                    return ActivateLift(LiftPosition.Bot);
                }
                return true;
            case LiftPosition.Bot:
                if (isPrimaryInput)
                {
                    return ActivateLift(LiftPosition.Top);
                }
                return true;
            default:
                return false;
        }
    }

    public bool TryRecallTop()
    {
        if (recallLocked || liftDisabled)
        {
            LiftInactive();
            return false;
        }
        // Only a lift resting at the bottom is called up. The silent key check avoids a note here;
        // ActivateLift then checks again and shows the use-item note. The top lever is pulled, and
        // true is returned without reading ActivateLift's result.
        switch (liftPosition)
        {
            case LiftPosition.Top:
                LiftAlreadyHere();
                return false;
            case LiftPosition.Bot:
                if (MissingKeyItem(false))
                {
                    return false;
                }
                ActivateLift(LiftPosition.Top);
                ActivateLever(leverTop);
                return true;
            default:
                return false;
        }
    }

    public bool TryRecallBot()
    {
        if (recallLocked || liftDisabled)
        {
            LiftInactive();
            return false;
        }
        // Mirror of TryRecallTop: only a lift resting at the top is sent down, and the bottom
        // lever is pulled.
        switch (liftPosition)
        {
            case LiftPosition.Top:
                if (MissingKeyItem(false))
                {
                    return false;
                }
                ActivateLift(LiftPosition.Bot);
                ActivateLever(leverBot);
                return true;
            case LiftPosition.Bot:
                LiftAlreadyHere();
                return false;
            default:
                return false;
        }
    }

    private void NeedItem()
    {
        // Uses the same note key as LiftInactive.
        DelusionNote.Instance.StartSimpleNote("EmblemCross", "NOTE_LIFT_INACTIVE", false);
    }

    private void ActivateLever(DelusionLever lever)
    {
        if (lever)
        {
            lever.PullLever();
        }
    }

    private void LiftAlreadyHere()
    {
        DelusionNote.Instance.StartSimpleNote("EmblemCross", "NOTE_LIFT", false);
    }

    private void LiftInactive()
    {
        DelusionNote.Instance.StartSimpleNote("EmblemCross", "NOTE_LIFT_INACTIVE", false);
    }

    /// <summary>
    /// Returns true only when keyItemNeeded is set and the inventory check fails. An empty or null
    /// name means no item is needed. With hasNote set, a present item produces a note naming it,
    /// and a missing one produces the need-item note.
    /// </summary>
    private bool MissingKeyItem(bool hasNote)
    {
        if (!string.IsNullOrEmpty(keyItemNeeded))
        {
            if (DelusionInventory.instance.CheckItemInInventory(keyItemNeeded, ItemRarity.Poor, false))
            {
                if (hasNote)
                {
                    ItemInstance item = DelusionInventory.instance.GetItemFromInvAnyRarity(keyItemNeeded);
                    string itemname = item.ReturnItemName();
                    string text = DelusionTextFiles.instance.GetText("NOTE_LIFT_USEITEM") + " " + itemname;
                    Sprite icon = DelusionItemDatabase.instance.ReturnSprite("EmblemLock");
                    DelusionNote.Instance.StartNewNote(icon, text, false);
                }
                return false;
            }
            else
            {
                if (hasNote)
                {
                    DelusionNote.Instance.StartSimpleNote("EmblemLock", "NOTE_LIFT_NEEDITEM", false);
                }
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    bool ActivateLift(LiftPosition newPos)
    {
        // The key check runs before the disabled check, so a lift with a missing key shows the
        // need-item note even when disabled.
        if (MissingKeyItem(true))
        {
            return false;
        }
        if (liftDisabled)
        {
            LiftInactive();
            return false;
        }
        //don't try already moving elevator
        if (liftPosition == LiftPosition.MovingDown || liftPosition == LiftPosition.MovingUp)
        {
            return false;
        }
        else if (liftPosition == newPos)
        {
            Debug.LogError("[LIFT] Lift already at this position!");
            return false;
        }

        Debug.Log("[LIFT]: Starting Lift Movement");
        if (!onlyTriggersAfterJourney)
        {
            TriggerFactsAndTasks();
        }
        // Every trip that starts unlocks recall and marks saveData active. CaptureState persists
        // that flag, and RestoreState turns it back into an unlocked recall.
        recallLocked = false;
        saveData.ToggleActivate(true);


        // The atTop bool records the floor being left: true when heading down, false when heading
        // up.
        if (newPos == LiftPosition.Bot)
        {
            if (liftAnim != null)
            {
                liftAnim.SetBool("atTop", true);
            }
            // The moving state must be set before LiftAnimClosed runs, because LiftAnimClosed
            // reads it to pick the destination.
            liftPosition = LiftPosition.MovingDown;
        }
        else if (newPos == LiftPosition.Top)
        {
            if (liftAnim != null)
            {
                liftAnim.SetBool("atTop", false);
            }
            liftPosition = LiftPosition.MovingUp;
        }

        if (!overrideAnimations)
        {
            if (liftAnim)
            {
                liftAnim.SetBool("active", true);
            }
            if (liftAnim)
            {
                liftAnim.Play("lift_close", 0);
            }
        }

        if (liftAudio)
        {
            liftAudio.Play();
        }
        if (doorClipping)
        {
            doorClipping.SetActive(true);
        }
        if(optionalAnim != null)
        {
            if (newPos == LiftPosition.Bot)
            {
                optionalAnim.Play("MovingDown");
            }
            if (newPos == LiftPosition.Top)
            {
                optionalAnim.Play("MovingUp");
            }
        }

        // With no animations, nothing else would call LiftAnimClosed, so it is called here
        // directly.
        if (overrideAnimations)
        {
            LiftAnimClosed();
        }
        return true;
    }

    //triggers when anim is finished closing
    public void LiftAnimClosed()
    {
        // Acts only in a moving state, so a call while resting does nothing. MovingDown leads to
        // Bot and MovingUp to Top.
        switch (liftPosition)
        {
            case LiftPosition.MovingDown:
                StartLiftMovement(LiftPosition.Bot);
                break;
            case LiftPosition.MovingUp:
                StartLiftMovement(LiftPosition.Top);
                break;
        }
    }

    void StartLiftMovement(LiftPosition newPos)
    {
        if (newPos == LiftPosition.Bot)
        {
            // The kill cube is enabled only for downward trips and switched off for upward ones.
            StartCoroutine(MoveToPosition(liftCarriage.transform, botPos.position, liftTimer, newPos));
            if (killCube)
            {
                killCube.SetActive(true);
            }
        }
        else if (newPos == LiftPosition.Top)
        {
            StartCoroutine(MoveToPosition(liftCarriage.transform, topPos.position, liftTimer, newPos));
            if (killCube)
            {
                killCube.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shared with MoveToPosition: the coroutine sets the start point, the destination and the
    /// progress fraction, and FixedUpdate applies them while isMoving is true.
    /// </summary>
    bool isMoving;
    private Vector3 currentMovePos;
    private Vector3 moveDestination;
    private float timeLeft;
    private void FixedUpdate()
    {
        if (isMoving)
        {
            // timeLeft is a progress fraction rising from 0, despite its name. Vector3.Lerp clamps
            // it, so a value past 1 still lands on the destination.
            liftCarriage.transform.position = Vector3.Lerp(currentMovePos, moveDestination, timeLeft);
        }
    }

    //moves carriage
    public IEnumerator MoveToPosition(Transform transform, Vector3 position, float timeToMove, LiftPosition finalPos)
    {
        // The start point is captured once, so the lerp runs in a straight line from where the
        // carriage was when the trip began.
        currentMovePos = transform.position;
        moveDestination = position;
        isMoving = true;
        timeLeft = 0;
        while (timeLeft < 1.0f)
        {
            // Frame time is capped at 0.25 s, so a hitch advances progress by at most
            // 0.25/timeToMove. With liftTimer at 10, a 1 s stall adds 0.025 instead of 0.1.
            float deltaTime = Mathf.Min(Time.deltaTime, 0.25f);
            // Progress freezes while a region is loading or unloading, so the carriage does not
            // move during that time.
            if (MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading()) { deltaTime = 0f; }
            timeLeft += deltaTime / timeToMove;
            yield return null;
        }
        // The final snap guarantees the exact destination even if FixedUpdate never ran with the
        // fraction at 1. isMoving is cleared afterwards so FixedUpdate stops writing the position.
        transform.position = position;
        isMoving = false;
        EndLiftMovement(finalPos);
    }

    void PositionInstant(LiftPosition finalPos)
    {
        // Cancels any running trip and its lerp, then shows the open idle pose. A finalPos that is
        // a moving state resets the animator, door clipping and kill cube but leaves the position
        // and liftPosition unchanged.
        StopAllCoroutines();
        isMoving = false;
        if (liftAnim != null)
        {
            liftAnim.SetBool("active", false);
        }
        if (liftAnim != null)
        {
            liftAnim.Play("lift_openIdle", 0);
        }
        if (finalPos == LiftPosition.Bot)
        {
            liftCarriage.transform.position = botPos.position;
            liftPosition = LiftPosition.Bot;
        }
        else if (finalPos == LiftPosition.Top)
        {
            liftCarriage.transform.position = topPos.position;
            liftPosition = LiftPosition.Top;
        }
        if (doorClipping)
        {
            doorClipping.SetActive(false);
        }
        if (killCube)
        {
            killCube.SetActive(false);
        }
    }

    //carriage has arrived
    private void EndLiftMovement(LiftPosition finalPos)
    {
        // The arrival clips are chosen from the moving state before liftPosition is overwritten
        // with finalPos further down, so these checks must stay ahead of that assignment.
        if (optionalAnim != null)
        {
            if (liftPosition == LiftPosition.MovingDown)
            {
                optionalAnim.Play("ArrivedDown");
            }
            else
            {
                optionalAnim.Play("ArrivedUp");
            }
        }
        if (liftAnim != null)
        {
            if (liftPosition == LiftPosition.MovingDown)
            {
                liftAnim.Play("botOpen", 0);
            }
            else
            {
                liftAnim.Play("topOpen", 0);
            }
        }
        if (liftAnim != null)
        {
            liftAnim.SetBool("active", false);
        }
        if (onlyTriggersAfterJourney)
        {
            TriggerFactsAndTasks();
        }

        // Setting the resting floor here lets the bounce-back check below, and any ActivateLift
        // call it makes, see a lift at rest.
        liftPosition = finalPos;

        if (liftAudio)
        {
            liftAudio.Stop();
        }
        if (doorClipping)
        {
            doorClipping.SetActive(false);
        }
        if (killCube)
        {
            killCube.SetActive(false);
        }

        if(liftAnimationComplete != null)
        {
            // Subscribers run only after the lift has settled on its floor and its props are
            // switched off.
            liftAnimationComplete.Invoke();
        }
        //if player isn't on lift, and lift arrived somewhere other than default pos- try to activate the carriage back
        if (bounceBackActive && playerIsOnBounceBackLift == false && liftPosition != startingLiftPosition)
        {
            // The return trip goes through the normal carriage toggle, so a key item or the
            // disabled flag can still stop it.
            TryActivateCarriage(true);
        }
    }

    void TriggerFactsAndTasks()
    {
        // The fact is written at most once per instance, but the quest task fires on every trip
        // that reaches this method.
        if (!factIsSet)
        {
            if (factToSetWhenUsed != "")
            {
                factIsSet = true;
                DelusionSave.Instance.Facts.SetFact(factToSetWhenUsed, true);
            }
        }
        
        if (questObjectRef != null)
        {
            questObjectRef.TriggerTask();
        }
    }

    //anim is finished opening
    public void LiftAnimOpen()
    {

    }

    object ISaveable.CaptureState()
    {
        // Returns null when saveData reports no change from its defaults; otherwise it returns the
        // saveData object itself.
        if (saveData == null)
        {
            return null;
        }
        if (saveData.CheckDefaultChanged() == false)
        {
            return null;
        }
        return saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        // A state that is not SaveData is ignored and the current saveData is kept. Only the
        // recall lock is restored here, not the lift position.
        if (state is SaveData)
        {
            saveData = (SaveData)state;
        }

        if (saveData.IsActive())
        {
            recallLocked = false;
        }
    }
}
