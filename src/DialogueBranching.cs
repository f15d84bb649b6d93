using System;

/// <summary>
/// A node's branch test: a fact condition, or with CheckCharm a charm check against CharmValue.
/// "Branch If True" is taken when it holds and "Branch If False" otherwise.
/// </summary>
[Serializable]
public class DialogueBranching
{
    public string FactKey = "";
    public string FactValue = "";
    public EFactValueCondition Condition;
    public bool CheckCharm;
    public string CharmValue = "";
}
