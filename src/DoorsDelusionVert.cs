/*
 * Runs a door that opens and closes either when the player uses it or when a named save fact
 * changes. On start it sets the interaction tag, opens instantly if the fact is already true, and
 * subscribes to fact changes while the door can still move. SetDoor is the single path that drives
 * the animator, the audio, isOpen and saveData. Requests made while the animator is between its
 * "open" and "closed" states are dropped. Saving stores saveData only once it differs from its
 * default.
 */
using UnityEngine;

public class DoorsDelusionVert : UsableBase, ISaveable
{

    [HideInInspector] public SaveData saveData = new SaveData();
    public AudioSource doorAudio;
    public Animator doorAnim;
    public bool playerCanOpen;
    bool isAnimating;

    public string openOnFactTrue;
    public bool closeOnFactFalse;

    bool isOpen;

    /// <summary>
    /// -1 marks "not yet computed", so the layer lookup runs once and is shared by all instances.
    /// </summary>
    static int playerMask = -1;

    public override void OnStart()
    {
        base.OnStart();

        if (playerMask == -1)
        {
            playerMask = LayerMask.GetMask("Player");
        }

        //set tags if player can use
        if (playerCanOpen)
        {
            gameObject.tag = "RayTrig";
        }
        else
        {
            gameObject.tag = "Untagged";
        }


        //keyed door
        //check for fact. OPEN (without animation), or close
        if (!string.IsNullOrEmpty(openOnFactTrue))
        {
            bool doorOpen = false;
            MonoSingleton<DelusionSave>.Instance.Facts.GetFact(openOnFactTrue, out doorOpen);

            if (doorOpen)
            {
                SetDoor(true, true);
            }

            // An already-open door subscribes only if it must also close when the fact turns
            // false.
            if (!doorOpen || closeOnFactFalse)
            {
                MonoSingleton<DelusionSave>.Instance.OnFactChange += TriggerOnFact;
            }
        }


    }

    public void OnDestroy()
    {
        // The condition matches OnStart's, and removing a handler that was never added is harmless
        // for C# events.
        if (MonoSingleton<DelusionSave>.Instance != null && !string.IsNullOrEmpty(openOnFactTrue))
        {
            MonoSingleton<DelusionSave>.Instance.OnFactChange -= TriggerOnFact;
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        if (playerCanOpen && DoorIsClear())
        {
            ActivateObject();
        }
    }
    bool DoorIsClear()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return true;

        // The box is mapped to world space. For example, a size of (2,3,0.2) at unit scale gives
        // half extents of (1,1.5,0.1). Any non-trigger player collider inside the box blocks the
        // toggle.
        Vector3 center = transform.TransformPoint(box.center);
        Vector3 halfExtents = Vector3.Scale(transform.lossyScale, box.size) * 0.5f;

        return !Physics.CheckBox(
            center,
            halfExtents,
            transform.rotation,
            playerMask,
            QueryTriggerInteraction.Ignore
        );
    }

    public override void ActivateObject()
    {
        base.ActivateObject();

        //toggle door open/close
        ToggleDoor();
    }


    //keyed door only
    public void TriggerOnFact()
    {
        // Once the save data shows the door open, fact changes stop moving it unless closeOnFactFalse is set.
        if (saveData.IsActive() && !closeOnFactFalse) return; //keyed door has been opened before
        if (string.IsNullOrEmpty(openOnFactTrue)) return; //keyed door is undefined

        bool doorOpen = false;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(openOnFactTrue, out doorOpen);

        // The extra SetBool still runs even if SetDoor returned early mid-animation, so the
        // animator is still sent toward open.
        if (doorOpen == true)
        {
            SetDoor(true, false);
            doorAnim.SetBool("open", true); //animated
        }
        else
        {

            SetDoor(false, false); //close door
        }

    }

    private bool CheckIfOpen()
    {
        return saveData.IsActive();
    }
    public void ToggleDoor()
    {
        // The open or closed decision comes from saveData, not isOpen, so a restored save decides
        // what the next toggle does.
        if (saveData.IsActive())
        {
            SetDoor(false, false); //close
        }
        else
        {
            SetDoor(true, false); //open animated
        }
    }

    public void SetDoor(bool open, bool isInstant)
    {
        // Requests are dropped, not queued, while the door is moving.
        if (IsAnimating()) return;
        //OPEN DOOR
        if (open && isInstant)
        {
            // The instant path plays no audio, and the trigger lets the animator skip the opening
            // motion.
            doorAnim.SetTrigger("instant");
            doorAnim.SetBool("open", true);
        }
        else if (open)
        {
            doorAnim.SetBool("open", true);

            // Audio plays only on a real state change, so opening an open door is silent.
            if (!isOpen)
            {
                doorAudio.Play();
            }
        }
        else if (!open)
        {
            doorAnim.SetBool("open", false);

            if (isOpen)
            {
                doorAudio.Play();
            }
        }

        isOpen = open;

        saveData.ToggleActivate(open);
    }

    public bool IsAnimating()
    {
        // Any state other than "closed" or "open" counts as moving.
        if (doorAnim.GetCurrentAnimatorStateInfo(0).IsName("closed") || doorAnim.GetCurrentAnimatorStateInfo(0).IsName("open"))
        {
            return false;
        }
        return true;
    }


    object ISaveable.CaptureState()
    {
        if (saveData == null) return null;

        if (!saveData.CheckDefaultChanged()) //this is the default, its a waste to save it
        {
            if (MonoSingleton<DelusionManager>.Instance.debugMode) Debug.Log($"[Saving] {gameObject.name} has not had default data changed, so is not saving.");
            // Returning null here means an unchanged door writes nothing to the save.
            return null;
        }

        return saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        // A state that is not SaveData leaves the current saveData in place.
        if (state is SaveData data)
        {
            saveData = data;
        }

        if (saveData.CheckDefaultChanged())  //if not, saveData is not loaded from save- nowt to load.
        {
            // Restored doors snap instantly to their saved position with no sound.
            SetDoor(saveData.IsActive(), true);
        }

    }
}
