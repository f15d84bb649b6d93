/*
 * Shows or hides two lists of GameObjects depending on whether the task system says the
 * TaskConditions are met. It listens to task updates from Start until destruction, so it keeps
 * reacting while disabled. Each enable also schedules one check a frame later. Activate and
 * Deactivate are mirror images: one list is switched on and the other off, or the reverse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToggleObjectByTask : MonoBehaviour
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
    [SerializeField]
    public TaskConditions taskCnd;

    [Header("WHEN ACTIVATED: GameObjects.")]
    public GameObject[] objectsOnWhenActive;
    public GameObject[] objectsOffWhenActive;

    
    /// <summary>
    /// Subscribed once and removed only in OnDestroy, so updates still reach this component while
    /// its GameObject is inactive.
    /// </summary>
    private void Start()
    {
        MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated += CheckTask;
    }

    private void OnEnable()
    {
        // Runs on every enable, including the first, which comes before Start, so the initial
        // state is set without waiting for a task update.
        StartCoroutine(DelayedTriggerCheck());
    }

    void OnDestroy()
    {
        // The singleton may already be gone when the scene tears down, so the event is only
        // detached if it still exists.
        if (MonoSingleton<DelusionTasks>.Instance != null)
        {
            MonoSingleton<DelusionTasks>.Instance.OnTaskUpdated -= CheckTask;
        }
    }

    IEnumerator DelayedTriggerCheck()
    {
        // Waits one frame before evaluating.
        yield return 0;
        CheckTask();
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

    public void Activate()
    {               
        if (objectsOnWhenActive != null)
        {
            // Null entries in either list are skipped, so empty slots in the inspector do no harm.
            foreach(GameObject usethis in objectsOnWhenActive)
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
        _isActive = true;
    }
    public void Deactivate()
    {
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
        _isActive = false;
    }
}
