/*
 * Restores lockpicks when an object tagged Player enters its trigger; Unity sends OnTriggerEnter
 * only if the collider is a trigger and one of the two has a Rigidbody. With maxOutPicks set, it
 * fills picks to maxPicks and then calls ChangePicks(1). Otherwise it grants one pick and plays
 * itemPickupSound, but only when the player holds none. The object stays in place, so it can fire
 * on every entry.
 */
using UnityEngine;

public class InfiniteLockpickPickup : MonoBehaviour
{
    [Header("Variables")]
    public AudioClip itemPickupSound;
    public BoxCollider boxCollider;

    public bool maxOutPicks = false;

    #region unity funcs

    private void Start()
    {
        if (gameObject.GetComponent<BoxCollider>() != null)
        {
            this.boxCollider = gameObject.GetComponent<BoxCollider>();
        }
    }

    public void InstantUse()
    {
        if (maxOutPicks)
        {
            MonoSingleton<DelusionStats>.Instance.characterStats.picks = MonoSingleton<DelusionStats>.Instance.characterStats.maxPicks;
            MonoSingleton<DelusionStats>.instance.ChangePicks(1);
        }
        else
        {
            if (MonoSingleton<DelusionStats>.Instance.characterStats.picks < 1)
            {
                MonoSingleton<DelusionStats>.Instance.IncreaseLockpics(1, true);
                MonoSingleton<DelusionAudio>.Instance.PlayAudio(itemPickupSound);    
            }           
        }        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            InstantUse();
        }
    }

    #endregion
}
