/*
 * Holds the hit settings for a weapon hitbox and, unless neverDisables is set, deactivates its
 * GameObject disableTimer seconds after each enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class WeaponColliderBase : MonoBehaviour
{

    public int damage = 1;
    public float disableTimer = 0.8f;
    public List<GameObject> objectsHit = new List<GameObject>();
    BoxCollider col;

    public int staggerLevel = 0;
    public bool neverDisables = false;

    public int poisonTimer = 0;
    public int burnTimer = 0;
    public int charmPower = 0; 
    public bool canSlow = false;
    [HideInInspector]
    public float slowMultiplier = 0.75f;
    public bool friendlyFire = false;
    public WeaponOwner weaponOwner;

    public enum WeaponOwner
    {
        Player,
        Ally,
        Enemy,
        Explosion
    }

    void Start()
    {
        col = GetComponent<BoxCollider>();
    }

    private void OnEnable()
    {
        // Stopping first means that re-enabling restarts the countdown instead of leaving an
        // earlier timer running.
        StopAllCoroutines();

        if (!neverDisables)
        {
            StopAllCoroutines();
            StartCoroutine(DisableAfterTime());
        }
    }

    public void ClearHitList()
    {
        objectsHit.Clear();
    }

    IEnumerator DisableAfterTime()
    {
        yield return new WaitForSeconds(disableTimer);
        gameObject.SetActive(false);
    }

}
