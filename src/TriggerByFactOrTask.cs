/*
 * Switches GameObjects, animator parameters and tags according to one configured condition: a
 * saved fact, a task state, the character world state or the difficulty mode. Start subscribes to
 * the change event that matches typeOfTrigger, and optionally to region changes. Every path ends
 * in CheckTrigger_Logic, which dispatches to one check method, and that method calls Activate or
 * Deactivate. With onlyCheckOnRegionSwap set, event-driven checks are dropped, and only region
 * changes and the delayed check on start or enable evaluate the condition. An optional
 * TriggerByRest can hold activation back until the player has rested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerByFactOrTask : MonoBehaviour
{
    [Tooltip("note to help you keep organized")]
    public string note;
    /// <summary>
    /// When true, CheckTrigger returns without evaluating; only the region-change path and
    /// DelayedTriggerCheck still run the condition.
    /// </summary>
    public bool onlyCheckOnRegionSwap;

    public enum FactOrTask
    {
        Fact,
        Task,
        CharWorldState,
        Difficulty
    }
    public FactOrTask typeOfTrigger;

    /// <summary>
    /// Optional gate: while set, Activate first registers that it is waiting for rest and stays
    /// inactive until TriggerByRest reports that the rest is done.
    /// </summary>
    public TriggerByRest triggerByRest;


    [Serializable]
    public class FactConditions
    {
        /// <summary>
        /// Selects which GetFact overload CheckFact uses and which of the fields below it compares
        /// against.
        /// </summary>
        public TypeOfFact factType;
        public String factToCheck;
        /// <summary>
        /// Compared for equality in CheckFact: a stored 3 activates when this is 3, and a stored 4
        /// deactivates.
        /// </summary>
        public int activeIfGreaterInt;
        public float activeIfGreaterFloat;
        /// <summary>
        /// For Bool facts, the stored value must equal this flag, so false activates the trigger
        /// when the fact is stored as false.
        /// </summary>
        public bool mustBeTrue = true;
    }

    [SerializeField]
    public FactConditions factCnd;

    [SerializeField]
    public TaskConditions taskCnd;

    /// <summary>
    /// Used only by the CharWorldState type, compared against the stats singleton's current state.
    /// </summary>
    public CharWorldState worldState;
    /// <summary>
    /// Used only by the Difficulty type; Indifferent always activates.
    /// </summary>
    public HardModeSwitch hardMode;

    private bool _isActive;
    public bool isActive
    {
        get
        {
            return _isActive;
        }        
    }

    [Header("WHEN ACTIVATED: GameObjects.")]
    public GameObject[] objectsOnWhenActive;
    public GameObject[] objectsOffWhenActive;
    /// <summary>
    /// Despite the name, these animators get a bool, an int or a trigger, according to
    /// animationVariable.
    /// </summary>
    public Animator[] animatorsToSetBool;
    public BoolOrTrigger animationVariable;
    public int animationIntValue;
    public string animBoolOrTriggerString;

    /// <summary>
    /// Applied only on Activate; Deactivate does not restore the previous tags.
    /// </summary>
    public string newTag;
    public GameObject[] objectsToChangeTags;

    /// <summary>
    /// Lets OnEnable skip the first enable, which runs before Start; Start schedules that first
    /// check itself.
    /// </summary>
    private bool hasBeenInitialized;
    private void Start()
    {
        // Only the event for the configured type is subscribed, and Difficulty has none, so a
        // difficulty trigger is evaluated only on start, enable or region change.
        if (typeOfTrigger == FactOrTask.Fact)
        {
            MonoSingleton<DelusionSave>.Instance.OnFactChange += CheckTrigger;
        }
        if (typeOfTrigger == FactOrTask.Task)
        {
            MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated += CheckTrigger;
        }
        if (typeOfTrigger == FactOrTask.CharWorldState)
        {
            // World state checks react both to the character's state changing and to the manager's
            // world state changing.
            MonoSingleton<DelusionStats>.Instance.OnCharWorldStateChanged += CheckTrigger;
            MonoSingleton<DelusionManager>.Instance.OnWorldStateChange += CheckTrigger;
        }

        if (onlyCheckOnRegionSwap)
        {
            MonoSingleton<DelusionRegions>.instance.OnAnyRegionChange += CheckTriggerRegionSwap;
        }

        StartCoroutine(DelayedTriggerCheck());
        hasBeenInitialized = true;
    }
    private void OnEnable()
    {
        if (hasBeenInitialized)
        {
            StartCoroutine(DelayedTriggerCheck());
        }        
    }
    void OnDestroy()
    {
        // Each removal mirrors the matching subscription in Start and checks that the singleton
        // still exists during teardown.
        if (MonoSingleton<DelusionSave>.Instance != null && typeOfTrigger == FactOrTask.Fact)
        {
            MonoSingleton<DelusionSave>.Instance.OnFactChange -= CheckTrigger;
        }
        if (MonoSingleton<DelusionTasks>.Instance != null && typeOfTrigger == FactOrTask.Task)
        {
            MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated -= CheckTrigger;
        }
        if (MonoSingleton<DelusionStats>.Instance != null && typeOfTrigger == FactOrTask.CharWorldState)
        {
            // Only the stats singleton is null-checked here, although the manager event is also
            // removed.
            MonoSingleton<DelusionStats>.Instance.OnCharWorldStateChanged -= CheckTrigger;
            MonoSingleton<DelusionManager>.Instance.OnWorldStateChange -= CheckTrigger;
        }

        if (MonoSingleton<DelusionRegions>.Instance != null && onlyCheckOnRegionSwap)
        {
            MonoSingleton<DelusionRegions>.instance.OnAnyRegionChange -= CheckTriggerRegionSwap;
        }
    }

    IEnumerator DelayedTriggerCheck()
    {
        yield return 0;
        // Goes through the region-swap entry point, so this check runs even when
        // onlyCheckOnRegionSwap blocks ordinary events.
        CheckTriggerRegionSwap();
    }




    public void CheckTrigger()
    {
        //If false we should skip, this functions as an override if it's been activated by a region switch.
        CheckTrigger_Logic(false);
    }

    private void CheckTriggerRegionSwap()
    {
        CheckTrigger_Logic(true);
    }

    /// <summary>
    /// isRegionSwap is true for region changes and for the delayed start or enable check, and false
    /// for event callbacks and outside callers.
    /// </summary>
    private void CheckTrigger_Logic(bool isRegionSwap)
    {
        if (!isRegionSwap && onlyCheckOnRegionSwap)
        {
            return; 
        }
        if (typeOfTrigger == FactOrTask.Fact)
        {
            CheckFact();
        }
        else if (typeOfTrigger == FactOrTask.Task)
        {
            CheckTask();
        }
        else if (typeOfTrigger == FactOrTask.CharWorldState)
        {
            CheckWorldState();
        }
        else if (typeOfTrigger == FactOrTask.Difficulty)
        {
            CheckDifficulty();
        }



    }

    private void CheckDifficulty()
    {
        switch (hardMode)
        {
            case HardModeSwitch.NormalOnly:
                if(MonoSingleton<DelusionManager>.Instance.CheckHardMode() == false)
                {
                    Activate();
                }
                else
                {
                    Deactivate();
                }
                break;
            case HardModeSwitch.HardOnly:
                if (MonoSingleton<DelusionManager>.Instance.CheckHardMode() == true)
                {
                    Activate();
                }
                else
                {
                    Deactivate();
                }
                break;
            // Indifferent and any other value always activate.
            default:
                Activate();
                break;
        }
    }

    void CheckFact()
    {
        switch (factCnd.factType)
        {
            case TypeOfFact.Bool:
                bool factBool;
                // A fact that cannot be read counts as not met and deactivates, in both branches.
                if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factCnd.factToCheck, out factBool))
                {
                    if (factBool == factCnd.mustBeTrue)
                    {
                        Activate();
                    }
                    else
                    {
                        Deactivate();
                    }
                }
                else
                {
                    Deactivate();
                }
                break;
            case TypeOfFact.Int:
                int factInt;
                if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factCnd.factToCheck, out factInt))
                {
                    if (factInt == factCnd.activeIfGreaterInt)
                    {
                        Activate();
                    }
                    else
                    {
                        Deactivate();
                    }
                }
                else
                {
                    Deactivate();
                }
                break;
        }
    }

    void CheckTask()
    {
        if (MonoSingleton<DelusionTasks>.instance.CheckTask(taskCnd))
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }


    void CheckWorldState()
    {
        // Logs the current and required state on every world-state check.
        Debug.Log("TriggerByFactOrTask is checking world state. It's: " + MonoSingleton<DelusionStats>.Instance.GetWorldState() + " and we need: " + worldState + " .... trigger GameObject name: " + gameObject.name);
        if (MonoSingleton<DelusionStats>.Instance.GetWorldState() == worldState)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    public virtual void Activate()
    {
        if (triggerByRest != null)
        {
            // Marked as waiting before the check, so TriggerByRest knows to react to the next rest
            // or master region change and re-run CheckTrigger.
            triggerByRest.SetWaitingForRest();

            // Until the rest has completed, an activation turns into a deactivation, so the
            // objects keep their inactive state.
            if (triggerByRest.CheckRested() == false)
            {
                Debug.Log("QUEST: Should be active but Waiting for rest.");
                Deactivate();
                return;
            }


        }

        if (objectsOnWhenActive != null)
        {
            foreach (GameObject usethis in objectsOnWhenActive)
            {
                if (usethis != null)
                {
                    usethis.SetActive(true);
                }
            }
        }
        if (objectsOffWhenActive != null)
        {
            foreach (GameObject usethis in objectsOffWhenActive)
            {
                if (usethis != null)
                {
                    usethis.SetActive(false);
                }
            }
        }

        if (animatorsToSetBool != null)
        {
            // Bool sets the named parameter true, Int sets it to animationIntValue, and Trigger,
            // the remaining value, fires it.
            if (animationVariable == BoolOrTrigger.Bool)
            {
                foreach (Animator usethis in animatorsToSetBool)
                {
                    if (usethis != null)
                    {
                        usethis.SetBool(animBoolOrTriggerString, true);
                    }
                    
                }
            }
            else if (animationVariable == BoolOrTrigger.Int)
            {
                foreach (Animator usethis in animatorsToSetBool)
                {
                    if (usethis != null)
                    {
                        usethis.SetInteger(animBoolOrTriggerString, animationIntValue);
                    }
                    
                }
            }
            else
            {
                foreach (Animator usethis in animatorsToSetBool)
                {
                    if (usethis != null)
                    {
                        usethis.SetTrigger(animBoolOrTriggerString);
                    }
                    
                }
            }
        }

        if (!String.IsNullOrEmpty(newTag) && objectsToChangeTags != null)
        {
            foreach (GameObject gm in objectsToChangeTags)
            {
                if (gm != null)
                {
                    gm.tag = newTag;
                }                
            }
        }




        _isActive = true;
    }

    public virtual void Deactivate()
    {
        if (objectsOnWhenActive != null && objectsOnWhenActive.Length > 0)
        {
            foreach (GameObject usethis in objectsOnWhenActive)
            {
                if (usethis != null)
                {
                    usethis.SetActive(false);
                }
            }
        }
        if (objectsOffWhenActive != null && objectsOffWhenActive.Length > 0)
        {
            foreach (GameObject usethis in objectsOffWhenActive)
            {
                if (usethis != null)
                {
                    usethis.SetActive(true);
                }
            }
        }

        // Only bool parameters are reset on deactivation; int values and fired triggers are left
        // as they are.
        if (animatorsToSetBool != null && animatorsToSetBool.Length > 0 && animationVariable == BoolOrTrigger.Bool)
        {
            foreach (Animator usethis in animatorsToSetBool)
            {
                if (usethis != null)
                {
                    usethis.SetBool(animBoolOrTriggerString, false);
                }
            }
        }
        _isActive = false;        
    }

    

    /// <summary>
    /// Int is listed last, so its stored value differs from its position in the Activate branches.
    /// </summary>
    public enum BoolOrTrigger
    {
        Bool,
        Trigger,
        Int
    }

    public enum HardModeSwitch
    {
        Indifferent,
        NormalOnly,
        HardOnly
    }

    public enum TypeOfFact
    {
        Bool,
        Int
    }
}
