using UnityEngine;

/// <summary>
/// Lock state and difficulty of a lockable object (chest, trap) that has no door script.
/// </summary>
public class LockStats : MonoBehaviour
{
    public bool isLocked;
    public SkillDifficulty skillDifficulty;
}
