/*
 * Sits on a world object that quest steps listen to. Each Call method raises its matching event
 * for subscribed SubQuests, and TriggerTask forwards the configured task and stage to
 * DelusionTasks.
 */
using UnityEngine;

public class QuestObject : MonoBehaviour
{
    public string taskString;
    public int taskStage;
    public bool hasTaskPopup;
    public event QuestAction OnKilled;
    public event QuestAction OnApproached;
    public event QuestAction OnUsed;
    public event QuestAction OnTalked;

    public void TriggerTask() {
        // A stage of 0 or an empty task string means this object advances no task.
        if (taskStage == 0)
            return;
        if (string.IsNullOrEmpty(taskString))
            return;

        MonoSingleton<DelusionTasks>.Instance.TaskStageTrigger(taskString, taskStage, hasTaskPopup);
    }

    public void CallKilled() {
        if (OnKilled != null)
            OnKilled();
    }

    public void CallApproached() {
        if (OnApproached != null)
            OnApproached();
    }

    public void CallUsed() {
        if (OnUsed != null)
            OnUsed();
    }

    public void CallTalked() {
        if (OnTalked != null)
            OnTalked();
    }
}
