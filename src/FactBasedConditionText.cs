/*
 * Holds one fact condition with its text tag, plus a copy constructor and value equality. Two
 * instances are equal when all four fields match, and GetHashCode mixes the same four fields so
 * that equal instances hash alike.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A text tag shown instead of the default text while its fact condition holds.
/// </summary>
[Serializable]
public class FactBasedConditionText : IEquatable<FactBasedConditionText>
{
    public string FactKey = "";
    public string FactValue = "";
    public EFactValueCondition Condition;
    public string Text = "";

    public FactBasedConditionText() { }

    /// <summary>
    /// Copies field by field; strings are immutable, so the copy shares no mutable state with the
    /// source.
    /// </summary>
    public FactBasedConditionText(FactBasedConditionText copyFrom)
    {
        FactKey = copyFrom.FactKey;
        FactValue = copyFrom.FactValue;
        Condition = copyFrom.Condition;
        Text = copyFrom.Text;
    }

    public bool Equals(FactBasedConditionText other)
    {
        // Strings are compared by ordinal value; a null other gives false, and a null field equals
        // only another null field.
        return other != null &&
               FactKey == other.FactKey &&
               FactValue == other.FactValue &&
               Condition == other.Condition &&
               Text == other.Text;
    }

    public override int GetHashCode()
    {
        int hashCode = -1063928143;
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FactKey);
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FactValue);
        hashCode = hashCode * -1521134295 + Condition.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Text);
        return hashCode;
    }
}
