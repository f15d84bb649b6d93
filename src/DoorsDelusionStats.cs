/*
 * Holds a door's lock state and the requirements for unlocking it. It mirrors that state onto a
 * child OffMeshLink, so enemies can path through only when enemyCanOpen allows it. ToggleLock is
 * the tracked way to change the state, and it marks the door as changed from its default.
 */
using UnityEngine;
using UnityEngine.AI;

[System.Serializable]
public class DoorsDelusionStats : MonoBehaviour
{
    bool isChangedFromDefault;

    public enum EnemyCanOpen
    {
        Auto, //when Unlocked, true- when locked, false
        Always,
        Never,

    }
    public EnemyCanOpen enemyCanOpen;


    public enum IsLocked
    {
        Unlocked,
        Locked,
        Barred,
        Unbarred,

        needItem, //requires a key
        bridgeUp //used with bridges
    }


    public IsLocked isLocked;
    public SkillDifficulty skillDifficulty;
    public string itemNeededID;
    public ItemRarity itemNeededRarity;
    public bool usesRarity;

    public bool destroyItemOnUse;


    OffMeshLink link;

    private void Awake()
    {
        link = GetComponentInChildren<OffMeshLink>();
        RefreshNavLink();
    }

    public void ToggleLock(IsLocked newLock) //used to make bridge fall.
    {
        isLocked = newLock;
        // Once this flag is set, it is never cleared anywhere in this class.
        isChangedFromDefault = true;
        RefreshNavLink();
    }


    public bool CheckDefaultChanged()
    {
        if (isChangedFromDefault)
        {
            return true;
        }

        return false;
    }



    void RefreshNavLink()
    {
        if (link == null) return;

        // For example, Auto with Locked turns the link off, Auto with Unlocked turns it on, Always
        // is always on and Never is always off.
        if (enemyCanOpen == EnemyCanOpen.Always || (enemyCanOpen == EnemyCanOpen.Auto && isLocked == IsLocked.Unlocked))
        {
            link.activated = true;
        }
        else
        {
            link.activated = false;
        }
    }

}
