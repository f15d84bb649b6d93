/*
 * Pairs a scene GameObject with an activate or deactivate change; copying shares the GameObject
 * reference.
 */
using UnityEngine;

[System.Serializable]
public class QuestObjectState 
{
    public GameObject GObject;
    public EQuestObjectState GObjectStateChange;

    public QuestObjectState() { }
    public QuestObjectState(QuestObjectState copyFrom) 
    {
        GObject = copyFrom.GObject;
        GObjectStateChange = copyFrom.GObjectStateChange;
    }
}
