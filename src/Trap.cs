/*
 * Models a lockable trap that the player can either disarm with a lockpick dice roll or set off by
 * walking into it. Using the trap while it is locked starts a roll. A successful roll clears the
 * lock and the tag. A failed roll only releases the forced camera look. Triggering only fires
 * while the trap is both ready and locked: it plays the animation, then after a delay arms the
 * weapon collider with this trap's damage. The player-death event makes the trap ready again.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(LockStats))]
public class Trap : UsableBase
{
    [Header("Trap Stats")]
    public float damageDelayTime = 1f;
    public int trapDamage = 10;

    [Header("Trap Variables")]
    public bool isReady = true;

    public LockStats lockStats;
    public Animator trapAnim;
    public GameObject weaponCollider;
    private EnemyWpnCollider wpnColliderScript;
    public Transform lookTarget;

    public override void OnStart()
    {
        base.OnStart();
        lockStats = GetComponent<LockStats>();
        wpnColliderScript = weaponCollider.GetComponent<EnemyWpnCollider>();
        isReady = true;
        lockStats.isLocked = true;
        // This is unsubscribed in OnDisable. The player-death event is the only shown path that
        // sets isReady back to true after the trap fires.
        MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath += TrapRetracted;
    }
    void OnDisable()
    {
        if (Application.isPlaying && MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath -= TrapRetracted;
        }
    }
    public override void PlayerUse()
    {
        base.PlayerUse();
        if (lockStats.isLocked)
        {
            StartUnlock();
        }
    }
    private void StartUnlock()
    {
        // The look and the listener are set up only when StartLockpickRoll returns true. Otherwise
        // using the trap has no effect.
        if (MonoSingleton<DelusionDiceRoll>.Instance.StartLockpickRoll(lockStats.skillDifficulty))
        {
            MonoSingleton<DelusionManager>.Instance.PlayerForcedLook(lookTarget);
            MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.AddListener(OnRollComplete);
        }
    }
    private void OnRollComplete(bool isSuccess)
    {
        // This clears every listener on the shared event, not only this one, so each roll reports
        // to this trap once.
        MonoSingleton<DelusionDiceRoll>.Instance.OnDiceRollComplete.RemoveAllListeners();
        if (isSuccess)
        {
            ActivateObject();
        }
        else
        {
            MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        }
    }
    public override void ActivateObject()
    {
        base.ActivateObject();
        DisableTrap();
    }
    private void DisableTrap()
    {
        MonoSingleton<DelusionManager>.Instance.CancelPlayerForcedLook();
        // TriggerTrap requires isLocked, so clearing it here disarms the trap for good. No shown
        // code locks it again.
        lockStats.isLocked = false;
        tag = "Untagged";
    }
    internal void TriggerTrap()
    {
        // Both flags must hold. A disarmed trap never fires, and a trap that has fired waits for
        // TrapRetracted.
        if (isReady && lockStats.isLocked)
        {
            StopAllCoroutines();
            isReady = false;
            trapAnim.SetTrigger("activate");
            StartCoroutine(DelayedDamage());
        }
    }
    IEnumerator DelayedDamage()
    {
        // With the default of 1 second, the collider turns on one second after the animation
        // trigger. Clearing the hit list lets earlier targets be damaged again.
        yield return new WaitForSeconds(damageDelayTime);
        weaponCollider.SetActive(true);
        wpnColliderScript.damage = trapDamage;
        wpnColliderScript.ClearHitList();
    }
    public void TrapRetracted()
    {
        isReady = true;
    }


}
