/*
 * A door that moves through the states in st8 (locked, midPick, unlocked, midOpen, open, midClose,
 * smashed) and can be unlocked in several ways: a lockpick dice roll, a key item from the
 * inventory, a might check when struck, a save fact turning true, or all its lore triggers being
 * unsealed. Initialize must run before use, from Awake or RestoreState, whichever comes first. It
 * caches the animator, SFX pool and off-mesh link, decides the starting lock state and picks which
 * model set is shown. Player use enters through UseDoor, strikes through TrySmash, and remote
 * unlocks through Callback_FactIsTrue and CheckTriggers. All of these end in UnlockDoor,
 * SmashDoor, OpenDoor or CloseDoor, which update the lock models, the nav link, saveData and the
 * one-time factToSet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// GetComponentInChildren in Initialize also searches this object, so the required SFXPool here is
/// found there.
/// </summary>
[RequireComponent(typeof(SFXPool))]
[RequireComponent(typeof(SaveableObject))]
public class DoorsUltimate : MonoBehaviour, ISaveable
{
    [Header("♥ LOCKPICK ♥")]
    public bool unlockableByPick;
    /// <summary>
    /// Hard and brutal show the gold lock model and every other difficulty shows silver; the value
    /// is also handed to the lockpick dice roll.
    /// </summary>
    public SkillDifficulty lockDifficulty;

    [Header("♥ KEY ITEM ♥")]
    public bool unlockableByItem;
    public string itemNeededID;
    public bool destroyItemOnUse;

    [Tooltip("if set to true, the item must ALSO match the needed rarity.")]
    public bool requireRarity;
    [Tooltip("if requireRarity is true, the item must be this rare")]
    public ItemRarity itemNeededRarity;

    [Header("♥ BREAKABLE ♥")]
    public bool unlockableBySmash;
    /// <summary>
    /// Compared with &gt;= against the striker's might, so with 20 a might of 20 breaks the door
    /// and 19 shows the failure note.
    /// </summary>
    public int mightRequired = 20;

    [Header("♥ BY FACT ♥")]
    public bool unlockableByFact;
    [Tooltip("door unlocks when this fact = true")]
    public string factID;
    [Tooltip("if true, the door swings open when the fact becomes true. If false, it unlocks, but still must be opened by the player. ")]
    public bool factOpensItself = true;

    [Header("♥ LORE TRIGGERs ♥")]
    public bool unlockableByLore;
    /// <summary>
    /// Each trigger is linked back to this door in Initialize; the door unlocks only once none of
    /// them is sealed.
    /// </summary>
    public LoreTrigger[] loreTriggers;
    [Tooltip("if true, the door swings open when the lore switches are all on. If false, it unlocks, but still must be opened by the player. ")]
    public bool loreOpensItself = true;

    [Header("♥ ENEMIES ♥")]
    public DoorsDelusionStats.EnemyCanOpen enemyCanOpen;

    [Header("♥ etc ♥")]
    [Tooltip("unlocking or opening the door will set this fact to true")]
    public string factToSet;
    [Tooltip("volume of sfx")] public float sfxVol = 1.0f;

    [Header("~~~BACK~END~~~")]
    public GameObject[] doorBasic;
    public GameObject[] doorSmashable;
    public GameObject doorSmashableRubble;
    public GameObject silverLocks;
    public GameObject goldLocks;
    public GameObject itemLock;
    public GameObject specialLock;
    /// <summary>
    /// Seconds the rubble stays visible before MakeRubble destroys it.
    /// </summary>
    const float rubbleClearTime = 2.5f;

    /// <summary>
    /// Its active flag records an unlock and its bool value records a smash; this class only ever
    /// sets them to true, and this object is what gets saved.
    /// </summary>
    [HideInInspector] public SaveData saveData = new();
    public GameObject[] disableOnSmash;
    public GameObject[] enableOnSmash;

    [Tooltip("When picking the lock, this is where the camera temporarily force-looks")]
    public Transform lookTarget;

    [Tooltip("this clip plays when you open the door")]
    public AudioClip sfxOpen;
    [Tooltip("this clip plays when you break a door by attacking")]
    public AudioClip sfxSmash;
    [Tooltip("this clip plays when you unlock a door remotely but it isn't set to open itself")]
    public AudioClip sfxUnlock;

    private Animator doorAnim;
    private AudioSource doorAudio;

    /// <summary>
    /// Starts unlocked; Initialize moves it to locked or unlocked, so only a door that is later
    /// shut after opening returns to the unlocked state through AnimDone.
    /// </summary>
    DoorState st8 = DoorState.unlocked;
    /// <summary>
    /// True when smashing is the only unlock route; TryUseDoor then refuses every use, so the door
    /// can only be broken.
    /// </summary>
    private bool smashOnly;
    private bool loreComplete;
    /// <summary>
    /// Cached copy of whether factToSet is already true, read in Start, so the fact is written at
    /// most once.
    /// </summary>
    private bool factIsSet;
    private SFXPool sfxPool;
    /// <summary>
    /// Off-mesh link whose activation RefreshNavLink ties to enemyCanOpen and the door state.
    /// </summary>
    private OffMeshLink link;

    public bool doorDebugging;

    private bool hasBeenInitialized;

    public DoorState GetSt8() => st8;

    // - AFTER MANAGERS -

    public void OnEnable()
    {
        // if the door is open, run the code (assumes open)
        if (st8 == DoorState.open || st8 == DoorState.midOpen)
            OpenDoor(null, false);
    }

    public void Initialize()
    {
        // Set before anything else so that whichever of Awake and RestoreState runs first
        // initializes, and the other skips it.
        hasBeenInitialized = true;

        doorAnim = GetComponentInChildren<Animator>();
        sfxPool = GetComponentInChildren<SFXPool>();
        link = GetComponentInChildren<OffMeshLink>();

        // set the Lore Trigger refs
        foreach (LoreTrigger lt in loreTriggers)
            lt.doorMaster = this;

        // Objects revealed by smashing start hidden; SmashDoor turns them on.
        foreach (GameObject go in enableOnSmash)
            go.SetActive(false);

        // A door already smashed keeps the state, locks and models SmashDoor gave it instead of
        // being locked again.
        if (st8 == DoorState.smashed)
            return;

        // new stuff for locking again
        if (unlockableByPick || unlockableByItem || unlockableBySmash || unlockableByFact || unlockableByLore)
        {
            // Any unlock route makes the door start locked and with none it starts unlocked, e.g.
            // a door with only unlockableByFact begins locked until the fact is true.
            st8 = DoorState.locked;
            UpdateLockObject();
        }
        else
        {
            st8 = DoorState.unlocked;
            UpdateLockObject();
        }

        // Smashable doors show the smashable model set in place of the basic one.
        if (unlockableBySmash)
        {
            foreach (GameObject go in doorSmashable)
                go.SetActive(true);
            foreach (GameObject go in doorBasic)
                go.SetActive(false);

            // A door breakable but also openable another way still accepts use; only the pure
            // smash door is blocked.
            if (!unlockableByPick && !unlockableByItem && !unlockableByFact && !unlockableByLore)
                smashOnly = true;
            else
                smashOnly = false;
        }
        else
        {
            foreach (GameObject go in doorSmashable)
                go.SetActive(false);
            foreach (GameObject go in doorBasic)
                go.SetActive(true);
            smashOnly = false;
        }
        // Must follow the state decision, because Auto only enables the link on an unlocked door.
        RefreshNavLink();
    }

    public void Awake()
    {
        if (!hasBeenInitialized)
        {
            Initialize();
        }
    }

    public void Start()
    {
        if (unlockableByFact)
        {
            // Only fact doors listen for fact changes; OnDestroy removes the same subscription
            // under the same condition.
            DelusionSave.Instance.OnFactChange += Callback_FactIsTrue;
        }

        // Reads the current value of factToSet so a fact set in an earlier session is not written
        // again.
        DelusionSave.Instance.Facts.GetFact(factToSet, out factIsSet);
    }


    public void OnDestroy()
    {
        // The instance check covers DelusionSave being absent when this door is destroyed.
        if (DelusionSave.instance != null && unlockableByFact)
        {
            DelusionSave.Instance.OnFactChange -= Callback_FactIsTrue;
        }
    }

    public void Callback_FactIsTrue() // triggered by Facts only
    {
        // Runs on any fact change, so factID is reread each time; only a door still locked or
        // being picked reacts, and factOpensItself decides whether it also swings open.
        if (unlockableByFact && factID != "")
        {
            if (st8 == DoorState.locked || st8 == DoorState.midPick)
            {
                // get the value we DId update
                bool more = false;
                DelusionSave.Instance.Facts.GetFact(factID, out more);

                // do we have a new fact to read?
                if (more == true)
                    UnlockDoor(factOpensItself, false);
            }
        }
    }

    /// <summary>
    /// Auto lets enemies through only an unlocked door; Always also allows a locked one, but
    /// never an open, moving or smashed one.
    /// </summary>
    public bool CanBeOpenedByEnemy()
    {
        switch (enemyCanOpen)
        {
            case DoorsDelusionStats.EnemyCanOpen.Never:
                return false;
            case DoorsDelusionStats.EnemyCanOpen.Auto:
                return st8 == DoorState.unlocked;
            case DoorsDelusionStats.EnemyCanOpen.Always:
                return st8 == DoorState.unlocked || st8 == DoorState.locked;
        }
        // Any value outside the three cases refuses enemies.
        return false;
    }

    // called somewhere else when the lore updates.
    public void CheckTriggers()
    {
        // Counts unsealed triggers; with an empty array the count 0 meets the length 0, so the
        // door unlocks on the first call.
        if (unlockableByLore)
        {
            // how many triggers do we have UNSEALED?
            int length = loreTriggers.Length;
            int finishNum = 0;
            foreach (var lt in loreTriggers)
            {
                if (!lt.loreStats.isSealed)
                    finishNum++;
            }

            // if we've unlocked all our seals...
            if (finishNum >= length)
            {
                // unlock the doors!
                if (st8 == DoorState.locked)
                    DelusionNote.Instance.StartSimpleNote("IconLore", "NOTE_LORE_COMPLETE", true);
                // Called even when the door is no longer locked; UnlockDoor then only re-saves the
                // unlock, sets the fact and plays the unlock clip, while the note above shows just
                // for a locked door.
                UnlockDoor(loreOpensItself, false);
            }
        }
    }

    /// <summary>
    /// Moves the door out of a moving state: midClose becomes unlocked and midOpen becomes open,
    /// while a smashed door is left alone.
    /// </summary>
    public void AnimDone()
    {
        if (st8 == DoorState.smashed)
            return;
        if (st8 == DoorState.midClose)
            st8 = DoorState.unlocked;
        if (st8 == DoorState.midOpen)
            st8 = DoorState.open;
    }

    // ----

    public bool TryUseDoor() => !smashOnly && st8 != DoorState.smashed && st8 != DoorState.midClose && st8 != DoorState.midOpen;
    
    /// <summary>
    /// These are separate ifs, not else-if, so order matters: an unlocked door becomes midOpen and
    /// a closed-from-open door becomes midClose, neither of which a later check matches, and the
    /// locked check comes last so unlocking there cannot trigger a second toggle.
    /// </summary>
    public void UseDoor()
    {
        if (st8 == DoorState.unlocked)
            OpenDoor();
        if (st8 == DoorState.open)
            CloseDoor();
        if (st8 == DoorState.locked)
            TryUnlockByUse();
    }

    /// <summary>
    /// The key item is tried first. If it is missing and a lockpick is allowed, control falls
    /// through to lockpicking. With no pick, the note names the remaining routes, e.g. key plus
    /// fact plus smash shows DOOR_NEED_KEY_REMOTE_SMASH. A door whose only route is smashing gets
    /// no note here.
    /// </summary>
    private void TryUnlockByUse()
    {
        if (unlockableByItem) // should take priority over lockpick, also if we're trying to UNLOCK it we shouldn't be smashable
        {
            if (TryUseItem()) // if we have it, the door opens
            {
                UnlockDoor(true, false);
                return;
            }
            else
            {
                // msg that we need the item for it here
                if (!unlockableByPick)
                {
                    if (unlockableByLore || unlockableByFact)
                    {
                        if (unlockableBySmash)
                        {
                            DelusionNote.Instance.StartSimpleNote("EmblemLock", "DOOR_NEED_KEY_REMOTE_SMASH");
                        }
                        else
                        {
                            DelusionNote.Instance.StartSimpleNote("EmblemLock", "DOOR_NEED_KEY_REMOTE");
                        }
                    }
                    else if (unlockableBySmash)
                    {
                        DelusionNote.Instance.StartSimpleNote("EmblemLock", "DOOR_NEED_KEY_SMASH");
                    }
                    else
                    {
                        DelusionNote.Instance.StartSimpleNote("EmblemLock", "DOOR_NEED_KEY");
                    }

                    DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.locked);
                    return;
                }
            }
        }
        if (unlockableByPick) // here, lockpicking overrides impossible fact or lore doors...
        {
            StartLockpick();
            return;
        }
        if (unlockableByFact)
        {
            DelusionNote.Instance.StartSimpleNote("EmblemLock", "DOOR_NEED_FACT");
            DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.locked);
            return;
        }
        if (unlockableByLore)
        {
            if (unlockableBySmash)
            {
                DelusionNote.Instance.StartSimpleNote("EmblemLock", "DOOR_NEED_REMOTE_SMASH");
            }
            else
            {
                DelusionNote.Instance.StartSimpleNote("EmblemLock", "DOOR_NEED_REMOTE");
            }
            DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.locked);
        }
    }
    

    /// <summary>
    /// These guards stop a non-breakable or already smashed door from being broken again.
    /// </summary>
    public void TrySmash(int str)
    {
        if (!unlockableBySmash)
            return;

        if (st8 == DoorState.smashed)
            return;

        // The smash is written to saveData before SmashDoor changes the scene.
        if (str >= mightRequired)
        {
            // save that we've destroyed
            SetDoorUSaveData(false, true);

            // destroy!
            SmashDoor(true); // crash sfx + make rubble at location

        }
        else
        {
            MightCheckFailedNote();
        }
    }

    /// <summary>
    /// Shared by a live smash and a load; makeRubble false skips the sound and rubble so a restored
    /// door simply appears broken.
    /// </summary>
    private void SmashDoor(bool makeRubble)
    {
        SetFactIfNotAlreadySet();

        // Set before UpdateLockObject so every lock model is hidden, since smashed is neither
        // locked nor midPick.
        st8 = DoorState.smashed;

        UpdateLockObject();

        // now toggle the door
        MonoSingleton<DelusionManager>.instance.ToggleObjectArray(doorSmashable, false);
        MonoSingleton<DelusionManager>.instance.ToggleObjectArray(doorBasic, false);
        foreach (GameObject go in disableOnSmash)
            go.SetActive(false);
        foreach (GameObject go in enableOnSmash)
            go.SetActive(true);

        if (makeRubble)
        {
            sfxPool.Play(sfxSmash, sfxVol);
            if (doorSmashableRubble != null)
                StartCoroutine(MakeRubble());
        }
    }

    /// <summary>
    /// Places the rubble on the first smashable piece when one exists, otherwise where it already
    /// sits, shows it, then destroys it after rubbleClearTime.
    /// </summary>
    private IEnumerator MakeRubble()
    {
        // place at door spot (if it's there to put it at)
        if (doorSmashable.Length >= 1)
        {
            doorSmashableRubble.transform.position = doorSmashable[0].transform.position;
            doorSmashableRubble.transform.rotation = doorSmashable[0].transform.rotation;
        }

        doorSmashableRubble.SetActive(true);
        yield return new WaitForSeconds(rubbleClearTime);
        Destroy(doorSmashableRubble);
    }

    /// <summary>
    /// The swing follows the side the user stands on, or the player's side when user is null. Front
    /// sets open to 1 and plays openingFront, back sets -1 and plays openingBack. The state stays
    /// midOpen until AnimDone.
    /// </summary>
    public void OpenDoor(Transform user = null, bool playSound = false)
    {
        if (!playSound)
            sfxPool.Play(sfxOpen, sfxVol);

        st8 = DoorState.midOpen;

        // make door open in the right direction based on user's position
        if (user == null ? IsPlayerInFront() : IsInFront(user))
        {
            doorAnim.SetInteger("open", 1);
            doorAnim.Play("openingFront");
        }
        else
        {
            doorAnim.SetInteger("open", -1);
            doorAnim.Play("openingBack");
        }

        SetFactIfNotAlreadySet();
    }

    /// <summary>
    /// Only sets the open parameter to 0 and plays no state directly; the door stays midClose until
    /// AnimDone.
    /// </summary>
    private void CloseDoor()
    {
        sfxPool.Play(sfxOpen, sfxVol);

        st8 = DoorState.midClose;
        doorAnim.SetInteger("open", 0);

        SetFactIfNotAlreadySet();
    }


    /// <summary>
    /// Lock models show only while locked or being picked. A lockpick route outranks a key, so a
    /// door with both shows silver or gold locks and no item lock. The special lock marks lore or
    /// fact doors alongside either.
    /// </summary>
    private void UpdateLockObject()
    {
        if (st8 == DoorState.locked || st8 == DoorState.midPick)
        {
            if (unlockableByPick)
            {
                SetLockObject(itemLock, false);
                if (lockDifficulty == SkillDifficulty.hard || lockDifficulty == SkillDifficulty.brutal)
                {
                    SetLockObject(silverLocks, false);
                    SetLockObject(goldLocks, true);
                }
                else
                {
                    SetLockObject(silverLocks, true);
                    SetLockObject(goldLocks, false);
                }
            }
            else if (unlockableByItem)
            {
                SetLockObject(itemLock, true);
                SetLockObject(silverLocks, false);
                SetLockObject(goldLocks, false);
            }
            else
            {
                SetLockObject(itemLock, false);
                SetLockObject(silverLocks, false);
                SetLockObject(goldLocks, false);
            }
            SetLockObject(specialLock, unlockableByLore || unlockableByFact);
        }
        else
        {
            SetLockObject(itemLock, false);
            SetLockObject(silverLocks, false);
            SetLockObject(goldLocks, false);
            SetLockObject(specialLock, false);
        }
    }

    private void SetLockObject(GameObject lockObj, bool isActive)
    {
        if (lockObj != null)
            lockObj.SetActive(isActive);
    }

    // ---------

    private void StartLockpick()
    {
        if (st8 == DoorState.smashed)
            return;

        // State and forced look change only if the roll actually starts; the result arrives later
        // through OnRollComplete.
        if (DelusionDiceRoll.Instance.StartLockpickRoll(lockDifficulty))
        {
            st8 = DoorState.midPick;
            DelusionManager.Instance.PlayerForcedLook(lookTarget);

            DelusionDiceRoll.Instance.OnDiceRollComplete.AddListener(OnRollComplete);
        }
    }

    /// <summary>
    /// Clears every listener on the completion event, not only this one, so the handler runs once
    /// per roll. A failed roll puts the door back to locked so it can be tried again.
    /// </summary>
    private void OnRollComplete(bool isSuccess)
    {
        // make sure to NEVER invoke this again
        DelusionDiceRoll.Instance.OnDiceRollComplete.RemoveAllListeners();

        // player can look
        DelusionManager.Instance.CancelPlayerForcedLook();


        // if we got i
        if (isSuccess)
        {
            UnlockDoor(true, false);
        }
        else
        {
            st8 = DoorState.locked;
        }
    }

    /// <summary>
    /// Records the unlock in saveData first. Only a locked or picking door changes state, refreshes
    /// locks and nav link and optionally opens; in any other state the call just saves, sets the
    /// fact and plays the unlock clip. A load passes fromSave true, which silences the sounds and
    /// switches the lore triggers on.
    /// </summary>
    public void UnlockDoor(bool alsoOpen, bool fromSave)
    {
        SetDoorUSaveData(true, false);

        // set the fact before we ever perform the opening anim, to make sure we don't call it again
        // (and don't infinite loop from doors opening other doors of teh same name...)
        SetFactIfNotAlreadySet();

        if (!fromSave)
            sfxPool.Play(sfxUnlock, sfxVol);

        if (st8 == DoorState.locked || st8 == DoorState.midPick)
        {
            st8 = DoorState.unlocked;
            UpdateLockObject();
            RefreshNavLink();

            if (alsoOpen)
                OpenDoor(null, !fromSave);

            // unlocked sfx?
            if (!fromSave)
                DelusionAudio.Instance.PlayAudio(DelusionAudio.Instance.unlock);
        }

        // if we're loading from a save, turn the lore triggers on -
        // this lets the trigger buttons look right
        if ((loreTriggers != null) && fromSave)
        {
            if (loreTriggers.Length > 0)
                foreach (LoreTrigger lt in loreTriggers)
                {
                    lt.Activation(true);
                }
        }
    }

    // ---------

    private bool TryUseItem()
    {
        // check player's inventory for the item, if it's there, take the item AND (optional) update lock status
        DelusionInventory inv = DelusionInventory.instance;

        // check If we're orphaned
        if (string.IsNullOrEmpty(itemNeededID))
        {
            Debug.LogError("This door has UnlockableByItem set to true, but the item field has been left blank");
            return false;
        }

        // get ID
        ItemInstance reqItem;
        // With requireRarity the item must match itemNeededRarity; otherwise any rarity of
        // itemNeededID counts.
        if (requireRarity)
            reqItem = inv.GetItemFromInventory(itemNeededID, itemNeededRarity);
        else
            reqItem = inv.GetItemFromInvAnyRarity(itemNeededID);

        if (reqItem == null)
            return false;

        // One unit is removed, and only after the item was found.
        if (destroyItemOnUse)
            inv.RemoveItem(reqItem, 1);

        return true;
    }

    private void PlaySFX(AudioClip clip)
    {
        sfxPool.Play(clip, sfxVol);
    }

    private bool IsPlayerInFront()
    {
        // gets the player, then returns position relative to the door
        Transform playerTrans = DelusionManager.Instance.GetPlayer(false).transform;
        return IsInFront(playerTrans);
    }

    /// <summary>
    /// Front means the angle between the vector from lookTarget to t and lookTarget's forward is
    /// under 90 degrees. Straight ahead gives 0 and is front, straight behind gives 180 and is
    /// back, and exactly 90 counts as back. A missing lookTarget or t counts as front.
    /// </summary>
    private bool IsInFront(Transform t)
    {
        if (lookTarget == null)
            return true;
        if (t == null)
            return true;
        if (Vector3.Angle(t.position - lookTarget.transform.position, lookTarget.transform.forward) < 90f)
            return true;
        return false;
    }

    /// <summary>
    /// Always keeps the link on in every state, while Auto turns it on only for an unlocked door;
    /// it is refreshed after Initialize and after each unlock.
    /// </summary>
    private void RefreshNavLink()
    {
        if (link == null)
            return;
        if (enemyCanOpen == DoorsDelusionStats.EnemyCanOpen.Always || (enemyCanOpen == DoorsDelusionStats.EnemyCanOpen.Auto && st8 == DoorState.unlocked))
            link.activated = true;
        else
            link.activated = false;
    }

    private void MightCheckFailedNote()
    {
        string failString = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_MIGHT_FAIL");
        string neededString = MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_NEEDED");
        // Joins the two texts and mightRequired with spaces and a closing period, so with 20 the
        // note ends in " 20.".
        string textString = failString + " " + neededString + " " + mightRequired.ToString() + ".";

        Sprite mightSprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("EmblemMight");

        DelusionNote.Instance.StartNewNote(mightSprite, textString);
    }

    /// <summary>
    /// Unlock sets the active flag and smash sets the bool; a false argument changes nothing.
    /// </summary>
    private void SetDoorUSaveData(bool isUnlocked, bool isSmashed)
    {
        if (isUnlocked)
            saveData.ToggleActivate(true);
        if (isSmashed)
            saveData.ChangeValue(isSmashed);
    }

    /// <summary>
    /// Returns null for a door whose data still matches the default, so untouched doors store
    /// nothing.
    /// </summary>
    object ISaveable.CaptureState()
    {
        if (saveData == null)
            return null;

        if (doorDebugging)
            DelusionNote.Instance.DebugAndConsole("Saving Door: changed=" + saveData.CheckDefaultChanged() + ", unlocked=" + saveData.IsActive() + ", smashed=" + saveData.ReturnBool());

        if (!saveData.CheckDefaultChanged())
            return null;

        return saveData;
    }

    /// <summary>
    /// Loading can come before Awake, so Initialize is forced here. A smash wins over an unlock,
    /// and an unlocked door is restored unopened and silent. A state that is not SaveData leaves
    /// the current saveData in use.
    /// </summary>
    void ISaveable.RestoreState(object state)
    {
        if (!hasBeenInitialized)
        {
            Initialize();
        }

        if (state is SaveData)
            saveData = (SaveData)state;

        if (doorDebugging)
            DelusionNote.Instance.DebugAndConsole("Loading Door: changed=" + saveData.CheckDefaultChanged() + ", unlocked=" + saveData.IsActive() + ", smashed=" + saveData.ReturnBool());

        if (saveData.ReturnBool())
        {
            SmashDoor(false);
        }
        else
        {
            if (saveData.IsActive())
            {
                UnlockDoor(false, true);
            }
        }
    }

    /// <summary>
    /// Called on open, close, unlock and smash; the cached flag lets only the first of these write
    /// factToSet, and an empty factToSet writes nothing.
    /// </summary>
    private void SetFactIfNotAlreadySet()
    {
        if (factIsSet || factToSet == "")
            return;

        factIsSet = true;
        DelusionSave.Instance.Facts.SetFact(factToSet, true);
    }
}
