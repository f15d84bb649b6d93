/*
 * Holds live quest state built from QuestData. A Quest owns one main scenario and any branching
 * scenarios, each hooked so that its completion reruns Quest.CheckCompletion. QuestBase keeps the
 * completed flag, applies ObjectsChangedOnCompleted and raises NotifyCompleted and OnQuestUpdated.
 * Completion climbs upward: SubQuest.Complete, then QuestScenario.CheckCompletion, then
 * Quest.CheckCompletion, then DelusionQuest.OnQuestCompleted.
 */
using UnityEngine;
using System.Collections.Generic;

public class Quest : QuestBase
{
    public bool Active;

    public QuestScenario MainScenario;
    public List<QuestScenario> BranchingScenarios = new List<QuestScenario>();
    
    public Quest(QuestData i_data) : base(i_data) 
    {
        SetQuestID(i_data.ID);

        // Scenarios are built straight from the data's scenario objects, and each carries the
        // quest's ID for its update events.
        MainScenario = new QuestScenario(i_data.MainScenario);
        MainScenario.NotifyCompleted += this.CheckCompletion;
        MainScenario.SetQuestID(i_data.ID);

        for (int i = 0; i < i_data.BranchingScenarios.Count; i++) {
            QuestScenario newScenario = new QuestScenario(i_data.BranchingScenarios[i]);
            newScenario.NotifyCompleted += this.CheckCompletion;
            newScenario.SetQuestID(i_data.ID);
            BranchingScenarios.Add(newScenario);
        }
    }

    /// <summary>
    /// Complete when the main scenario is done and, if branches exist, at least one branch is done.
    /// E.g. main done with branches [false, true] completes, main done with no branches completes,
    /// and main not done never does.
    /// </summary>
    public override void CheckCompletion()
    {
        bool _check = true;

        if (MainScenario == null || MainScenario.Completed == false) {
            _check = false;
        }

        if (_check && BranchingScenarios.Count > 0) {
            _check = false;
            for (int i = 0; i < BranchingScenarios.Count; i++) {
                if (BranchingScenarios[i].Completed) {
                    _check = true;
                    break;
                }
            }
        }

        if (_check) {
            // The flag is only ever set here, never cleared. base.CheckCompletion still raises
            // OnQuestUpdated when the quest is incomplete.
            m_completed = true;
        }

        base.CheckCompletion();
    }

    public QuestData GetData() 
    {
       // The constructor always stores a QuestData, so this cast does not yield null here.
       return m_data as QuestData; 
    }
    
    public QuestInfo GetCurrentInfo()
    {
        QuestInfo info = new QuestInfo();
        info.Title = GetData().Title;
        info.SpriteRefStr = GetData().SpriteRefStr;
        info.Completed = Completed;
        // Descriptions are resolved through DelusionTextFiles at read time, so each call gives a
        // fresh snapshot.
        info.Description = MonoSingleton<DelusionTextFiles>.Instance.GetTextByTags(GetData().Description);
        info.MainScenario = MainScenario.GetCurrentInfo();
        info.BranchingScenarios = new List<QuestScenarioInfo>();
        for (int j = 0; j < BranchingScenarios.Count; j++) {
            info.BranchingScenarios.Add(BranchingScenarios[j].GetCurrentInfo());
        }
        return info;
    }
}
//---------------------------------------------------------------------------------------------//
public class QuestBase
{
    [SerializeField] protected bool m_completed;

    /// <summary>
    /// Definition data the live object was built from; subclasses cast it back with their own
    /// GetData.
    /// </summary>
    protected QuestBaseData m_data;
    private string m_questID;
    public bool Completed { get { return m_completed; } }

    public event QuestAction NotifyCompleted;
    public event QuestEvent OnQuestUpdated;

    public string QuestID { get { return m_questID; } }

    public QuestBase(QuestBaseData i_data) { m_data = i_data; }

    public virtual QuestBaseData GetData() { return m_data; }

    public void SetQuestID(string ID){m_questID = ID;}
    
    /// <summary>
    /// While Completed is true, every call reapplies the object changes and raises NotifyCompleted
    /// again. OnQuestUpdated is raised on every call, complete or not.
    /// </summary>
    public virtual void CheckCompletion()
    {
        if (Completed) {
            for(int i = 0; i < m_data.ObjectsChangedOnCompleted.Count; i++) 
            {
                var _myChange = m_data.ObjectsChangedOnCompleted[i];
                switch (_myChange.GObjectStateChange) {
                    case EQuestObjectState.Activate:
                        _myChange.GObject.SetActive(true);
                        break;
                    case EQuestObjectState.Deactivate:
                        _myChange.GObject.SetActive(false);
                        break;
                }
            }
            if (NotifyCompleted != null)
            NotifyCompleted();
        }

        if (OnQuestUpdated != null)
        OnQuestUpdated(m_questID);
    }
    
    /// <summary>
    /// Passing false clears the flag, but an override of CheckCompletion can set it again if its
    /// own rule still holds.
    /// </summary>
    public void SetCompleted(bool isCompleted)
    {
        m_completed = isCompleted;
        CheckCompletion();
    }

    /// <summary>
    /// Parameterless so it can be hooked directly to QuestObject events and to child
    /// NotifyCompleted events.
    /// </summary>
    public void Complete()
    {
        SetCompleted(true);
    }
}
