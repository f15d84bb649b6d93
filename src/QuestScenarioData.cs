using System;
using System.Collections.Generic;

[Serializable]
public class QuestScenarioData : QuestBaseData
{
    public List<SubQuestData> SubQuests = new List<SubQuestData>();

    public QuestScenarioData() { }

    /// <summary>
    /// Only subquests are copied; base fields stay at their defaults.
    /// </summary>
    public QuestScenarioData(QuestScenarioData copyFrom) 
    {
        for (int i = 0; i < copyFrom.SubQuests.Count; i++) {
            SubQuests.Add(new SubQuestData(copyFrom.SubQuests[i]));
        }
    }
}
