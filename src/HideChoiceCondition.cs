/*
 * Holds five settings that decide when a choice is hidden. Equals compares all five fields and
 * GetHashCode mixes the same five, so two instances with equal settings act as one key in a
 * HashSet or Dictionary that uses the default comparer.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// When a choice is hidden: a fact condition (IfFactIsNull decides for a missing fact), or once it
/// has been selected.
/// </summary>
[Serializable]
public class HideChoiceCondition : IEquatable<HideChoiceCondition>
{
    public string FactKey = "";
    public string FactValue = "";
    public EFactValueCondition Condition;
    public EIfFactIsNull IfFactIsNull;
    public bool hideIfSelectedOnce;

    public HideChoiceCondition() { }

    /// <summary>
    /// A null other gives false, and the strings compare by content with ordinal rules.
    /// </summary>
    public bool Equals(HideChoiceCondition other)
    {
        return other != null &&
               FactKey == other.FactKey &&
               FactValue == other.FactValue &&
               Condition == other.Condition &&
               IfFactIsNull == other.IfFactIsNull &&
               hideIfSelectedOnce == other.hideIfSelectedOnce;
    }

    public override int GetHashCode()
    {
        // Starts from a fixed seed, then for each field, in the same order as Equals, multiplies
        // by a fixed factor and adds that field's hash. Overflow wraps under C#'s default
        // unchecked arithmetic, and a null string field hashes as 0 through EqualityComparer.
        int hashCode = 1385411627;
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FactKey);
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FactValue);
        hashCode = hashCode * -1521134295 + Condition.GetHashCode();
        hashCode = hashCode * -1521134295 + IfFactIsNull.GetHashCode();
        hashCode = hashCode * -1521134295 + hideIfSelectedOnce.GetHashCode();
        return hashCode;
    }
}
