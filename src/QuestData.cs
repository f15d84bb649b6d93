/*
 * Defines a quest as stored in the database: title, sprite key, triggers, one main scenario and
 * branching scenarios. The copy constructor makes new QuestTrigger and QuestScenarioData
 * instances, so the copy's lists and scenarios are separate objects from the source's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuestData : QuestBaseData
{
    public QuestScenarioData MainScenario;

    public string Title = "";

    public string SpriteRefStr = "";
    public List<QuestTrigger> QuestTriggers = new List<QuestTrigger>();
    public List<QuestScenarioData> BranchingScenarios = new List<QuestScenarioData>();

    public QuestData() { }

    /// <summary>
    /// Base fields, including ID, are copied by the base constructor.
    /// </summary>
    public QuestData(QuestData copyFrom) : base(copyFrom)
    {
        Title = copyFrom.Title;
        SpriteRefStr = copyFrom.SpriteRefStr;

        for (int i = 0; i < copyFrom.QuestTriggers.Count; i++) {
            QuestTriggers.Add(new QuestTrigger(copyFrom.QuestTriggers[i]));
        }

        // The source's MainScenario must be non-null, since its copy constructor reads its fields.
        MainScenario = new QuestScenarioData(copyFrom.MainScenario);

        for (int i = 0; i < copyFrom.BranchingScenarios.Count; i++) {
            BranchingScenarios.Add(new QuestScenarioData(copyFrom.BranchingScenarios[i]));
        }
    }

}
