using UnityEngine;

/// <summary>
/// A pooled arrow or bullet: loosed from its pool with a speed set by the weapon's rarity, it
/// flies under gravity and sticks where its ArrowCollider hits.
/// </summary>
public class Arrow : MonoBehaviour
{
    public ArrowCollider arrowCollider;
    public float thrust = 30f;
    public float thrustPerRarity = 5f;

    private Rigidbody thisRigidBody;

    private void Awake()
    {
        thisRigidBody = GetComponent<Rigidbody>();
    }

    public float GetThrust(ItemRarity rarity)
    {
        return thrust + (int)rarity * thrustPerRarity;
    }

    public void EnablePhysics(bool isEnabled)
    {
        if (!isEnabled)
        {
            thisRigidBody.velocity = Vector3.zero;
            thisRigidBody.angularVelocity = Vector3.zero;
        }
        thisRigidBody.isKinematic = !isEnabled;
    }

    /// <summary>
    /// Fires the arrow along its forward axis from where the pool placed it.
    /// </summary>
    public void LooseArrow(ItemRarity rarity, int damage, WeaponColliderBase.WeaponOwner owner)
    {
        // Detached so the arrow no longer follows the shooter in flight.
        transform.parent = null;
        arrowCollider.damage = damage;
        arrowCollider.weaponOwner = owner;
        arrowCollider.ClearHitList();
        arrowCollider.enabled = true;
        EnablePhysics(true);
        thisRigidBody.velocity = transform.forward * GetThrust(rarity);
    }

    public void ArrowHit(GameObject objectHit)
    {
        Debug.Log("ArrowHit: " + objectHit.name);
        EnablePhysics(false);
    }
}
