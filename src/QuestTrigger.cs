/// <summary>
/// Pairs a QuestObject with a quest type; copying shares the QuestObject reference.
/// </summary>
[System.Serializable]
public class QuestTrigger 
{
    public QuestObject GQuestObject;
    public EQuestType GQuestType;

    public QuestTrigger() { }
    public QuestTrigger(QuestTrigger copyFrom) 
    {
        GQuestObject = copyFrom.GQuestObject;
        GQuestType = copyFrom.GQuestType;
    }
}
