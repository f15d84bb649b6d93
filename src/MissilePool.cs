/*
 * Fires MagicMissiles from a fixed array in round-robin order, all from one launch transform. Each
 * shot reactivates the next missile, freezes it and places it at defaultPosition, then launches it
 * with no homing target.
 */
using UnityEngine;

public class MissilePool : MonoBehaviour {
    
    public MagicMissile[] missilePool;
    public Transform defaultPosition;
    /// <summary>
    /// Index of the next missile to fire. It wraps to 0 after the last one, so three missiles fire
    /// 0, 1, 2, 0, and a missile still in flight is taken again once the cycle comes round.
    /// </summary>
    private int currentMissile;

    void Start() {
        // Pooled missiles stay hidden until they are fired.
        SetAllMissilesActive(false);
    }

    public void SetAllMissilesActive(bool isActive) {
        foreach (MagicMissile thisMissile in missilePool) {
            thisMissile.gameObject.SetActive(isActive);
        }
    }

    public void SelectNextMissile(
        int missileDamage,
        int explosionDamage,
        int m_burnTimer,
        int m_poisonTimer,
        int charmPower
    ) {
        Debug.Log("Missile pool length: " + missilePool.Length + " currentMissile: " + currentMissile);
        ShootMissile(missilePool[currentMissile],
            missileDamage,
            explosionDamage,
            m_burnTimer,
            m_poisonTimer,
            charmPower
        );
        currentMissile += 1;
        // Wraps the index back to 0 after the last missile. An empty array makes the indexing
        // above throw before this line runs.
        if (currentMissile > missilePool.Length - 1) currentMissile = 0;
    }

    void ShootMissile(
        MagicMissile missile,
        int missileDamage,
        int explosionDamage,
        int m_burnTimer,
        int m_poisonTimer,
        int charmPower
    ) {
        missile.gameObject.SetActive(true);
        // Activation comes first so StartRespawn and ShootMissile run on an active object.
        // Freezing before placing keeps physics from moving the missile while it is repositioned.
        missile.StartRespawn();
        missile.gameObject.transform.position = defaultPosition.position;
        missile.gameObject.transform.rotation = defaultPosition.rotation;
        missile.ShootMissile(
            missileDamage,
            explosionDamage,
            m_burnTimer,
            m_poisonTimer,
            charmPower,
            null
        );
    }

}
