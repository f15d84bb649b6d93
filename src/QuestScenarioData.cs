using System;
using System.Collections.Generic;

[Serializable]
public class QuestScenarioData : QuestBaseData
{
    public List<SubQuestData> SubQuests = new List<SubQuestData>();

    public QuestScenarioData() { }

    /// <summary>
    /// Base fields are copied by the base constructor, then the subquests.
    /// </summary>
    public QuestScenarioData(QuestScenarioData copyFrom) : base(copyFrom)
    {
        for (int i = 0; i < copyFrom.SubQuests.Count; i++) {
            SubQuests.Add(new SubQuestData(copyFrom.SubQuests[i]));
        }
    }
}
