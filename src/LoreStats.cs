using UnityEngine;

/// <summary>
/// Seal state and difficulty of a lore trigger.
/// </summary>
public class LoreStats : MonoBehaviour
{
    public bool isSealed = true;
    public SkillDifficulty skillDifficulty;
}
