/*
 * Defines the smallest quest step, completed either by an event on a referenced QuestObject or by
 * a fact condition. The constructor hooks Complete to the event matching QuestType and adds four
 * listeners to DelusionQuest's fact events. Each listener ignores keys other than
 * QuestObjectiveByFact, then checks its condition. Complete sets the flag and, through
 * CheckCompletion, reruns the owning scenario's check.
 */
using UnityEngine;
using UnityEngine.Events;

public class SubQuest : QuestBase
{
    public SubQuest(SubQuestData i_data) : base(i_data)
    {
        QuestObject qo = i_data.QuestObjectiveByRef;
        EQuestType qt = i_data.QuestType;
        // Unity's object check: with no object assigned, only fact events can complete this step.
        if(qo)
        {
            switch(qt) {
                case EQuestType.Approach: qo.OnApproached += this.Complete;break;
                case EQuestType.Kill: qo.OnKilled += this.Complete; break;
                case EQuestType.Talk: qo.OnTalked += this.Complete; break;
                case EQuestType.Use: qo.OnUsed += this.Complete; break;
            }
        }
        //subscribe to fact updates to be able to complete by fact conditions.
        MonoSingleton<DelusionQuest>.Instance.FactBoolState.AddListener(new UnityAction<string, bool>(CheckBoolStatus));
        MonoSingleton<DelusionQuest>.Instance.FactIntState.AddListener(new UnityAction<string, int>(CheckIntStatus));
        MonoSingleton<DelusionQuest>.Instance.FactItemAdded.AddListener(new UnityAction<string>(CheckAddedStatus));
        MonoSingleton<DelusionQuest>.Instance.FactItemRemoved.AddListener(new UnityAction<string>(CheckRemovedStatus));
    }

    public SubQuestData GetData() {
        return m_data as SubQuestData; 
    }

    private void CheckBoolStatus(string factKey, bool value)
    {
        if (factKey != GetData().QuestObjectiveByFact) {
            return;
        }

        string _key = GetData().QuestObjectiveByFact;
        string _value = GetData().QuestConditionValue;
        EQuestObjectiveCondition _condition = GetData().QuestCondition;

        bool _check;
        bool _primValue;

        // The fact is read again from DelusionSave instead of using the event's value. Equal
        // completes on a match and any other condition on a mismatch, e.g. value "true", Equal,
        // fact true completes.
        if (bool.TryParse(_value, out _check)) {
            if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(_key, out _primValue)) {
                if (_condition == EQuestObjectiveCondition.Equal && _primValue == _check)
                    Complete();
                else if (_condition != EQuestObjectiveCondition.Equal && _primValue != _check)
                    Complete();
            }
        }
    }

    private void CheckIntStatus(string factKey, int value)
    {
        if (factKey != GetData().QuestObjectiveByFact) {
            return;
        }

        string _key = GetData().QuestObjectiveByFact;
        string _check = GetData().QuestConditionValue;
        EQuestObjectiveCondition _condition = GetData().QuestCondition;

        int _value;
        int _check2;

        // The configured number is on the left, e.g. value "5": Less completes when the fact is 7
        // (5 < 7) and More when it is 3 (5 > 3). The event's value is not used.
        if (!string.IsNullOrEmpty(_key) && int.TryParse(_check, out _value)) {
            if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact(_key, out _check2)) {
                if (_condition == EQuestObjectiveCondition.Equal && _value == _check2)
                    Complete();
                else if (_condition == EQuestObjectiveCondition.Less && _value < _check2)
                    Complete();
                else if (_condition == EQuestObjectiveCondition.More && _value > _check2)
                    Complete();
            }
        }
    }

    private void CheckAddedStatus(string factKey)
    {
        if (factKey != GetData().QuestObjectiveByFact) {
            return;
        }

        EQuestObjectiveCondition _condition = GetData().QuestCondition;

        // Add and Remove conditions need only the matching key, with no value check.
        if (_condition == EQuestObjectiveCondition.Add)
            Complete();
    }

    private void CheckRemovedStatus(string factKey)
    {
        if (factKey != GetData().QuestObjectiveByFact) {
            return;
        }

        EQuestObjectiveCondition _condition = GetData().QuestCondition;

        if (_condition == EQuestObjectiveCondition.Remove)
            Complete();
    }

    public SubQuestInfo GetCurrentInfo()
    {
        // Snapshot for display; the description is resolved through DelusionTextFiles on each
        // call.
        SubQuestInfo info = new SubQuestInfo();
        info.Completed = Completed;
        info.Description =  MonoSingleton<DelusionTextFiles>.Instance.GetTextByTags(GetData().Description);
        info.Mandatory = GetData().Mandatory;
        return info;
    }
}
