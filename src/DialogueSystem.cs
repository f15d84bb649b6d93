/*
 * Serializable data for dialogue graph nodes. DialogueNodeTextData holds the text tag, extra
 * pages, fact-based alternative texts, a hide condition and audio of a node or choice, and
 * DialogueNodeActionData names an action with its parameters. Both compare by content, which lets
 * text data act as HashSet keys in the dialogue controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class DialogueNodeTextData : IEquatable<DialogueNodeTextData>
{
    public string Default = "";
    public List<string> ExtendedDefault = new List<string>();
    public List<FactBasedConditionText> FactBasedConditions = new List<FactBasedConditionText>();
    public HideChoiceCondition HideCondition = new HideChoiceCondition();
    public AudioClip[] audioClips;
    public bool skipAfterAudio;

    public DialogueNodeTextData() { }

    /// <summary>
    /// Builds new lists and new condition objects, and copies the hide condition field by field
    /// into this instance's own object. Later edits to the copy's lists or hide condition therefore
    /// leave the source unchanged.
    /// </summary>
    public DialogueNodeTextData(DialogueNodeTextData copyFrom)
    {
        Default = copyFrom.Default;
        
        ExtendedDefault.Clear();
        for (var i = 0; i < copyFrom.ExtendedDefault.Count; i++)
        {
            ExtendedDefault.Add(copyFrom.ExtendedDefault[i]);
        }
        
        FactBasedConditions.Clear();
        for (int i = 0; i < copyFrom.FactBasedConditions.Count; ++i)
        {
            FactBasedConditions.Add(new FactBasedConditionText(copyFrom.FactBasedConditions[i]));
        }

        HideCondition.FactKey = copyFrom.HideCondition.FactKey;
        HideCondition.FactValue = copyFrom.HideCondition.FactValue;
        HideCondition.Condition = copyFrom.HideCondition.Condition;
        HideCondition.IfFactIsNull = copyFrom.HideCondition.IfFactIsNull;
    }

    /// <summary>
    /// Visible when there is no hide condition or no fact key. Otherwise the choice is hidden when
    /// the fact condition holds, with the last argument true only when IfFactIsNull is Hides. The
    /// result follows live facts and can change between reads.
    /// </summary>
    public bool IsHidden
    {
        get 
        {
            if (HideCondition == null)
                return false;

            if (string.IsNullOrEmpty(HideCondition.FactKey))
                return false;

            return FactDB.ValidateFactCondition(HideCondition.FactKey,
               HideCondition.FactValue,
               HideCondition.Condition, HideCondition.IfFactIsNull == EIfFactIsNull.Hides);
        
        }
    }

    /// <summary>
    /// Equal when Default, each extra page in order, each condition in order, the hide condition
    /// and the current IsHidden result all match; lists of different lengths are never equal.
    /// </summary>
    public bool Equals(DialogueNodeTextData other)
    {
        if (other == null)
        {
            return false;
        }

        bool extendedEquality = ExtendedDefault.Count == other.ExtendedDefault.Count;
        if (extendedEquality)
        {
            for (var i = 0; i < ExtendedDefault.Count; i++)
            {
                if (!ExtendedDefault[i].Equals(other.ExtendedDefault[i]))
                {
                    extendedEquality = false;
                    break;
                }
            }
        }

        bool factEquality = FactBasedConditions.Count == other.FactBasedConditions.Count;
        if (factEquality)
        {
            for (int i = 0; i < FactBasedConditions.Count; ++i)
            {
                if (!FactBasedConditions[i].Equals(other.FactBasedConditions[i]))
                {
                    factEquality = false;
                    break;
                }
            }
        }

        return other != null &&
               Default == other.Default &&
               extendedEquality &&
               factEquality &&
               HideCondition.Equals(other.HideCondition) &&
               IsHidden == other.IsHidden;
    }

    /// <summary>
    /// The list fields are hashed by content, so equal instances give equal hashes; IsHidden is
    /// left out because it follows live facts and would change the hash while stored in a HashSet.
    /// </summary>
    public override int GetHashCode()
    {
        // Folds in each field in order, so list order affects the hash just as it affects
        // equality; overflow wraps in unchecked arithmetic.
        int hashCode = 1035057838;
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Default);
        for (var i = 0; i < ExtendedDefault.Count; i++)
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ExtendedDefault[i]);
        for (int i = 0; i < FactBasedConditions.Count; ++i)
            hashCode = hashCode * -1521134295 + EqualityComparer<FactBasedConditionText>.Default.GetHashCode(FactBasedConditions[i]);
        hashCode = hashCode * -1521134295 + EqualityComparer<HideChoiceCondition>.Default.GetHashCode(HideCondition);
        return hashCode;
    }
}



/// <summary>
/// Name and Param are read according to Type. For SetFact the controller uses Name as the fact key
/// and Param as the value text; for the call types Name is the message and Param its argument.
/// </summary>
[Serializable]
public class DialogueNodeActionData : IEquatable<DialogueNodeActionData>
{
    [NodeEnumAttribute]
    public EDialogueActionType Type;
    public string Name = "";
    public string Param = "";

    public DialogueNodeActionData() { }

    public DialogueNodeActionData(DialogueNodeActionData copyFrom)
    {
        this.Type = copyFrom.Type;
        this.Name = copyFrom.Name;
        this.Param = copyFrom.Param;
    }

    public bool Equals(DialogueNodeActionData other)
    {
        return other != null &&
               Type == other.Type &&
               Name == other.Name &&
               Param == other.Param;
    }

    /// <summary>
    /// Combines type, name and param with the same multiply-and-add scheme as the text data, so
    /// equal actions hash equally.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = -1412376187;
        hashCode = hashCode * -1521134295 + Type.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Param);
        return hashCode;
    }
}
