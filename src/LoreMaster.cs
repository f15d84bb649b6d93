using UnityEngine;

/// <summary>
/// Owns the seals of one lore challenge; completing the challenge opens all of them.
/// </summary>
public class LoreMaster : MonoBehaviour
{
    public LoreTrigger[] loreTriggers;

    public void LoreChallengeComplete()
    {
        foreach (LoreTrigger lt in loreTriggers)
        {
            if (lt.loreStats.isSealed)
            {
                lt.Activation(true);
                if (lt.doorMaster != null)
                {
                    lt.doorMaster.CheckTriggers();
                }
            }
        }
    }
}
