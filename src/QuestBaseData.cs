/*
 * Holds the fields shared by quest, scenario and subquest definitions. The copy constructor fills
 * a new list but reuses the same QuestObjectState entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuestBaseData
{
    [ReadOnlySO]
    public string ID;
    public string Description;
    
    /// <summary>
    /// Scene objects switched on or off when this part completes.
    /// </summary>
    public List<QuestObjectState> ObjectsChangedOnCompleted = new List<QuestObjectState>();

    public QuestBaseData() { }
    public QuestBaseData(QuestBaseData copyFrom) {
        ID = copyFrom.ID;
        Description = copyFrom.Description;

        for (int i = 0; i < copyFrom.ObjectsChangedOnCompleted.Count; i++) {
            ObjectsChangedOnCompleted.Add(copyFrom.ObjectsChangedOnCompleted[i]);
        }
    }
}
