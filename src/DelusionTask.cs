/*
 * Serializable task data. A Task owns an ordered list of TaskStage rows, and both classes offer
 * clone methods, so callers can take copies instead of editing the shared entries cached by
 * DelusionTextFiles. TaskConditions is a plain settings record describing when something is active
 * based on a task's progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Task
{
    public string taskID;
    public string taskTitle;

    public List<TaskStage> stages;

    public string taskSpriteID;
    public bool isComplete;

    public TaskStage activeStage;

    public int sortNum;

    /// <summary>
    /// Shallow clone: the stages list is new, but it holds the same TaskStage objects, and
    /// activeStage points at the same instance as the source. Use CloneTaskStages or
    /// CloneActiveStage when the stage objects themselves must not be shared.
    /// </summary>
    public Task CloneTask()
    {
        Task cloneT = new Task()
        {
            taskID = taskID,
            taskTitle = taskTitle,
            stages = this.stages == null ? null : new List<TaskStage>(this.stages),
            taskSpriteID = taskSpriteID,
            isComplete = isComplete,
            activeStage = activeStage,
            sortNum = sortNum

        };

        return cloneT;
    }

    /// <summary>
    /// Deep copy of every stage in list order, each made by CloneTaskStage. Expects stages to be
    /// non-null, since the loop enumerates it directly.
    /// </summary>
    public List<TaskStage> CloneTaskStages()
    {
        List<TaskStage> stageList = new List<TaskStage>();
        foreach (TaskStage stage in this.stages)
        {
            stageList.Add(stage.CloneTaskStage());
        }
        return stageList;
    }

    /// <summary>
    /// Linear search returning a copy of the first stage whose stageID matches. If no stage
    /// matches, it logs an error naming the task title and ID and returns null, so callers must
    /// handle null.
    /// </summary>
    public TaskStage CloneActiveStage(int stageID)
    {
        foreach (TaskStage stage in stages)
        {
            if (stage.stageID == stageID)
            {
                return stage.CloneTaskStage();
            }
        }
        Debug.LogError("[TASK]: [" + taskTitle + " - " + stageID + "] Could not find active stage! Has task data been changed since save?");

        return null;
    }
}


[Serializable]
public class TaskStage
{
    public int stageID;
    public string stageDescription;
    public bool canStartTask;
    public bool ignoresStageHeirarchy;
    public List<int> requiresActiveStage;
    public bool completesQuest;
    public List<string> factsToSetTrue;
    public List<string> factsToSetFalse;
    public int glimmersGiven;
    public List<string> keyItemsNeeded;
    public List<string> itemsGiven;
    public ItemRarity itemRarity;
    public int coinGiven;
    public bool needsItem;
    public string itemRemoved;
    public List<string> itemsToRemove;
    public bool removeItemHasRarity;
    public ItemRarity removedRarity;
    public Dictionary<string, int> factionsToChange;


    /// <summary>
    /// Copies every field. Each list and the factionsToChange dictionary is rebuilt as a new
    /// collection, and a null collection stays null, so editing the copy's collections leaves the
    /// source untouched.
    /// </summary>
    public TaskStage CloneTaskStage()
    {
        TaskStage currentStage = new TaskStage()
        {
            stageID = this.stageID,
            stageDescription = this.stageDescription,
            canStartTask = this.canStartTask,
            ignoresStageHeirarchy = this.ignoresStageHeirarchy,
            requiresActiveStage = this.requiresActiveStage == null ? null : new List<int>(this.requiresActiveStage),
            completesQuest = this.completesQuest,
            factsToSetTrue = this.factsToSetTrue == null ? null : new List<string>(this.factsToSetTrue),
            factsToSetFalse = this.factsToSetFalse == null ? null : new List<string>(this.factsToSetFalse),
            glimmersGiven = this.glimmersGiven,
            keyItemsNeeded = this.keyItemsNeeded == null ? null : new List<string>(this.keyItemsNeeded),
            itemsGiven = this.itemsGiven == null ? null : new List<string>(this.itemsGiven),
            itemRarity = this.itemRarity,
            coinGiven = this.coinGiven,
            needsItem = this.needsItem,
            itemRemoved = this.itemRemoved,
            itemsToRemove = this.itemsToRemove == null ? null : new List<string>(this.itemsToRemove),
            removeItemHasRarity = this.removeItemHasRarity,
            removedRarity = this.removedRarity,
            factionsToChange = this.factionsToChange == null ? null : new Dictionary<string, int>(this.factionsToChange)
        };

        return currentStage;
    }
}

[Serializable]
public class TaskConditions
{
    public string taskToCheck;

    public bool activeIfTaskNotStarted;

    public bool alwaysOnIfActive;

    public bool alwaysOffIfCompleted;

    public int[] stagesWhenActive;

    public int[] stagesWhenInactive;

    public int activeBeforeStage;

    public int activeOnAndAfterStage;

    [Tooltip("if none of the above trigger, we use this.")]
    public bool activeByDefault;
}
