/*
 * Groups subquests into one quest path. Each subquest's completion reruns CheckCompletion here,
 * which marks the scenario complete once every mandatory subquest is done and then notifies the
 * owning Quest through QuestBase.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestScenario : QuestBase
{
    public List<SubQuest> SubQuests = new List<SubQuest>();
    
    public QuestScenario(QuestScenarioData i_data) : base(i_data)
    {
        for (int i = 0; i < i_data.SubQuests.Count; i++) {
            SubQuest sub = new SubQuest(i_data.SubQuests[i]);
            sub.NotifyCompleted += this.CheckCompletion;
            sub.SetQuestID(this.QuestID);
            SubQuests.Add(sub);
        }
    }

    /// <summary>
    /// Optional subquests are ignored: with subquests [mandatory done, optional open] the scenario
    /// completes, and with no mandatory subquests any check completes it.
    /// </summary>
    public override void CheckCompletion()
    {
        bool _check = true;

        for (int i = 0; i < SubQuests.Count; i++) {
            if (SubQuests[i].GetData().Mandatory && SubQuests[i].Completed == false) {
                _check = false;
                break;
            }
        }

        if (_check) {
            // Like Quest, this only sets the flag and never clears it.
            m_completed = true;
        }

        base.CheckCompletion();
    }

    public QuestScenarioData GetData()
    {
        return m_data as QuestScenarioData;
    }

    public QuestScenarioInfo GetCurrentInfo()
    {
        QuestScenarioInfo info = new QuestScenarioInfo();
        info.Completed = Completed;
        info.Description = MonoSingleton<DelusionTextFiles>.Instance.GetTextByTags(GetData().Description);
        info.subQuests = new List<SubQuestInfo>();
        for (int j = 0; j < SubQuests.Count; j++) {
            info.subQuests.Add(SubQuests[j].GetCurrentInfo());
        }
        return info;
    }
}
