/*
 * Switches GameObjects and animator parameters according to the state of one named player task.
 * Start subscribes to task updates and checks at once; later enables check again, and destruction
 * removes the subscription. CheckTask resolves in a fixed order: task not started, then completed,
 * then the always-on flag, then whether the active stage is in stagesWhenActive. Activate and
 * Deactivate flip the two object lists in opposite directions and set or reset the animator
 * parameter.
 */
using UnityEngine;

public class TriggerByTask : MonoBehaviour
{
    private bool _isActive;
    public bool isActive
    {
        get
        {
            return _isActive;
        }
    }

    [Header("Task Conditions")]
    public string taskToCheck;
    /// <summary>
    /// Decides the result while GetPlayerTask returns null, which this code treats as the task not
    /// being started.
    /// </summary>
    public bool activeIfTaskNotStarted;
    /// <summary>
    /// Turns the trigger on for any stage of a started task, unless alwaysOffIfCompleted has
    /// already caught a completed one.
    /// </summary>
    public bool alwaysOnIfActive;
    /// <summary>
    /// Checked before alwaysOnIfActive, so a completed task stays off even when both flags are set.
    /// </summary>
    public bool alwaysOffIfCompleted;
    /// <summary>
    /// List of stage IDs that count as active when neither flag above decides the result.
    /// </summary>
    public int[] stagesWhenActive;

    [Header("WHEN ACTIVATED: GameObjects.")]
    public GameObject[] objectsOnWhenActive;
    public GameObject[] objectsOffWhenActive;
    public Animator[] animatorsToSetBool;
    public enum BoolOrTrigger { Bool, Trigger }
    public BoolOrTrigger boolOrTrigger;
    public string animBoolOrTriggerString;

    /// <summary>
    /// Stops OnEnable from checking on the first enable, which comes before Start; Start does that
    /// check itself.
    /// </summary>
    private bool hasBeenInitialized;

    private void Start()
    {
        MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated += CheckTask;

        // Checked immediately, without the one-frame delay the fact-or-task trigger uses.
        CheckTask();
        hasBeenInitialized = true;
    }
    private void OnEnable()
    {
        if (hasBeenInitialized)
        {
            CheckTask();
        }
    }
    void OnDestroy()
    {
        if (MonoSingleton<DelusionTasks>.Instance != null)
        {
            MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated -= CheckTask;
        }
    }

    void CheckTask()
    {
        Task taskObject = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask(taskToCheck);

        if (taskObject == null)
        {
            if (activeIfTaskNotStarted)
            {
               
                Activate();
            }
            else
            {
                Deactivate();
            }
        }
        else if (alwaysOffIfCompleted && taskObject.isComplete)
        {
            Deactivate();
        }
        else if (alwaysOnIfActive)
        {
            Activate();
        }
        else
        {
            // Example: with stagesWhenActive {2, 4}, an active stage of 4 activates and 3
            // deactivates; a null activeStage always deactivates.
            bool isValidStage = false;

            if (taskObject.activeStage != null)
            {
                foreach (int allowedStage in stagesWhenActive)
                {
                    if (allowedStage == taskObject.activeStage.stageID)
                    {
                        isValidStage = true;
                    }
                }
            }

            if (isValidStage)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }
    }

    public void Activate()
    {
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
            if (boolOrTrigger == BoolOrTrigger.Bool)
            {
                foreach (Animator usethis in animatorsToSetBool)
                {
                    usethis.SetBool(animBoolOrTriggerString, true);
                }
            }
            else
            {
                foreach (Animator usethis in animatorsToSetBool)
                {
                    usethis.SetTrigger(animBoolOrTriggerString);
                }
            }
        }







        _isActive = true;
    }
    public void Deactivate()
    {
        Debug.Log("DEACTIVATING Fact/ Task Trig.");
        if (objectsOnWhenActive != null)
        {
            foreach (GameObject usethis in objectsOnWhenActive)
            {
                if (usethis != null)
                {
                    usethis.SetActive(false);
                }
            }
        }
        if (objectsOffWhenActive != null)
        {
            foreach (GameObject usethis in objectsOffWhenActive)
            {
                if (usethis != null)
                {
                    usethis.SetActive(true);
                }
            }
        }

        // Only the bool variant is reset on deactivation; a fired trigger is left alone.
        if (animatorsToSetBool != null && boolOrTrigger == BoolOrTrigger.Bool)
        {
            foreach (Animator usethis in animatorsToSetBool)
            {
                usethis.SetBool(animBoolOrTriggerString, false);
            }
        }

        _isActive = false;        
    }
}
