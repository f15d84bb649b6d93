/*
 * Stores all quest definitions in an editable ScriptableObject asset. Both lookups scan linearly,
 * return the first match when IDs or titles repeat, and return null when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "QuestDatabase", menuName = "ScriptableObjects/QuestDatabase", order = 1)]
[System.Serializable]
public class QuestSystemDB : ScriptableObject {
    public List<QuestData> Quests = new List<QuestData>();

    public QuestData GetQuestData(string ID)
    {
        for (int i = 0; i < Quests.Count; i++) {
            if (Quests[i].ID == ID) {
                return Quests[i];
            }
        }
        return null;
    }
    
    public QuestData GetQuestDataByTitle(string Title)
    {
        for (int i = 0; i < Quests.Count; i++) {
            if (Quests[i].Title == Title) {
                return Quests[i];
            }
        }
        return null;
    }
}
