/*
 * Holds one shared, default-constructed, empty instance of each dialogue data type as static
 * fields, reachable without any asset instance.
 */
using UnityEngine;

using static DialogueBranching;
using static HideChoiceCondition;

public class DialogueSystemDB : ScriptableObject
{
    public static DialogueNodeTextData EmptyDialogueNodeTextData = new DialogueNodeTextData();
    public static DialogueNodeActionData EmptyDialogueNodeActionData = new DialogueNodeActionData();
    public static DialogueBranching EmptyDialogueBranching = new DialogueBranching();
    public static HideChoiceCondition EmptyHideChoiceCondition = new HideChoiceCondition();
}
