/*
 * Usable trigger that moves a quest task to a configured stage when the player uses it, or, with
 * triggersTaskUpdate set, asks the task system to re-evaluate tasks. ActivateTask picks the path.
 * With hasTransition, the work waits until the player actions singleton reports that its quest
 * transition has finished, and isWaitingForTransition links that start to the TransitionComplete
 * callback. Without a transition, the change happens at once. After a task update, the object can
 * switch itself off.
 */
using UnityEngine;

public class SimpleTaskTrigger : UsableBase
{
    public string taskID;
    public int taskStage;
    public bool hasPopup;
    public bool hasTransition;
    /// <summary>
    /// Set just before this object starts a quest transition, so TransitionComplete acts only on
    /// transitions it asked for, although every subscribed trigger receives the same event.
    /// </summary>
    private bool isWaitingForTransition;
    
    [Header("Will update all tasks (for Only Check on Region Swap)")]
    public bool triggersTaskUpdate;
    public bool requiresStage;
    public bool requiresExactStage;
    public bool willDisableSelf;
    
    public override void OnStart()
    {
        base.OnStart();
    }
    private void OnEnable()
    {
        // Subscribed on each enable, so a disabled trigger ignores transitions; paired with the
        // removal in OnDisable.
        MonoSingleton<DelusionPlayerActions>.Instance.OnQuestTransition += TransitionComplete;
    }
    private void OnDisable()
    {
        // Unity can call OnDisable outside play mode; the guard keeps the singleton from being
        // reached then.
        if (Application.isPlaying)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.OnQuestTransition -= TransitionComplete;
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();

        ActivateTask();
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
    }


    private void CheckTaskUpdate()
    {
        // An exact-stage requirement takes precedence over requiresStage; with taskStage 3, an
        // active stage of 4 passes only the >= check.
        if (requiresExactStage)
        {
            Task playerTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask(taskID);

            if (playerTask.activeStage.stageID == taskStage)
            {
                CheckTransitionForUpdate();
            }
        }
        else if (requiresStage)
        {
            Task playerTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask(taskID);

            if (playerTask.activeStage.stageID >= taskStage)
            {
                CheckTransitionForUpdate();
            }
        }
        else
        {
            CheckTransitionForUpdate();
        }
    }

    private void CheckTransitionForUpdate()
    {
        if (hasTransition)
        {
            ActivateTransitionUpdate();
        }
        else
        {
            MonoSingleton<DelusionTasks>.Instance.TriggerTaskUpdate_NoQuest();
            DisableSelf();
        }
    }


    public void ActivateTask()
    {
        if (triggersTaskUpdate)
        {
            CheckTaskUpdate();
            return;
        }

        // A blank task ID or a stage of 0 means there is nothing to trigger, so the use is
        // ignored.
        if (string.IsNullOrWhiteSpace(taskID) || taskStage == 0)
        {
            return;
        }

        if (hasTransition)
        {
            ActivateTransition();
        }
        else if (MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger(taskID, taskStage, hasPopup))
        {
            ActivateObject();
        }        
    }

    private void ActivateTransition()
    {
        Task playerTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask(taskID);

        // Only a stage behind the target starts a transition: with target 3, an active stage of 2
        // waits for the transition, while 3 or later does nothing.
        if (playerTask.activeStage.stageID < taskStage)
        {
            isWaitingForTransition = true;
            MonoSingleton<DelusionPlayerActions>.Instance.StartQuestTransition();
        }        
    }

    private void ActivateTransitionUpdate()
    {
        isWaitingForTransition = true;
        MonoSingleton<DelusionPlayerActions>.Instance.StartQuestTransition();
    }

    private void TransitionComplete()
    {
        if (isWaitingForTransition && triggersTaskUpdate)
        {
            MonoSingleton<DelusionTasks>.Instance.TriggerTaskUpdate_NoQuest();
            DisableSelf();
        }
        else if (isWaitingForTransition)
        {
            isWaitingForTransition = false;

            if (MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger(taskID, taskStage, hasPopup))
            {
                ActivateObject();
            }
        }             
    }

    private void DisableSelf()
    {
        if (willDisableSelf)
        {
            gameObject.SetActive(false);
        }
    }
}
