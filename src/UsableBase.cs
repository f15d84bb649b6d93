/*
 * Serves as the base for usable objects. Start finds or adds a QuestObject, then calls OnStart,
 * which subclasses override in place of Start. ActivateObject reports the use and triggers the
 * task on that quest object.
 */
using UnityEngine;

[RequireComponent(typeof(QuestObject))]
public class UsableBase : MonoBehaviour
{
    protected QuestObject QuestObjectRef;


    public void Start()
    {
        if (QuestObjectRef == null)
        {
            QuestObjectRef = GetComponent<QuestObject>();
            if (QuestObjectRef == null)
            {
                QuestObjectRef = gameObject.AddComponent<QuestObject>();
            }
        }
        // OnStart runs only after QuestObjectRef is set, so overrides can rely on it.
        OnStart();
    }

    public virtual void OnStart()
    {

    }
    public virtual void PlayerUse()
    {

    }

    public virtual void ActivateObject()
    {
        if (QuestObjectRef)
        {
            QuestObjectRef.CallUsed();
        }
        if (QuestObjectRef)
        {
            QuestObjectRef.TriggerTask();
        }
    }
}
