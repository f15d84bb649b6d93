/*
 * Defines one quest step: whether it is mandatory (true by default) and either a QuestType with a
 * QuestObject reference or a fact key with a condition and a value.
 */
using System;
using UnityEngine;

[Serializable]
public class SubQuestData : QuestBaseData
{
    public bool Mandatory = true;

    public EQuestType QuestType;
    public QuestObject QuestObjectiveByRef;
    public EQuestObjectiveCondition QuestCondition;

    public string QuestObjectiveByFact = "";
    /// <summary>
    /// Kept as text; SubQuest parses it as bool or int depending on which fact event fires, and a
    /// failed parse never completes.
    /// </summary>
    public string QuestConditionValue = "";

    public SubQuestData() { }

    /// <summary>
    /// Base fields such as ID, Description and ObjectsChangedOnCompleted are copied by the base
    /// constructor.
    /// </summary>
    public SubQuestData(SubQuestData copyFrom) : base(copyFrom)
    {
        Mandatory = copyFrom.Mandatory;
        QuestType = copyFrom.QuestType;
        QuestObjectiveByRef = copyFrom.QuestObjectiveByRef;
        QuestObjectiveByFact = copyFrom.QuestObjectiveByFact;
        QuestCondition = copyFrom.QuestCondition;
        QuestConditionValue = copyFrom.QuestConditionValue;
    }
}
