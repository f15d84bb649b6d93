/*
 * Fires an enemy's pooled arrow or magic missile from a fixed spawn point. Start hides both
 * projectiles and tags their colliders as enemy weapons belonging to the EnemyController.
 * ShootArrow places the arrow at the spawn point. Beyond closeRange it solves a ballistic
 * elevation with ParabolicTangent, using the arrow's thrust as launch speed. It then limits how
 * far the shot may turn from the enemy's facing, looses the arrow and traces the expected path
 * with DrawShot.
 */
using UnityEngine;

public class CombatantRangedPool : MonoBehaviour
{
    [Header("Aim adjustment")]
    public float closeRange = 8.0f;
    public float aimUpMultiplier = 1.5f;
    public float maximumAngle = 3f;
    public float maximumAngleHorizontal = 10f;

    /// <summary>
    /// Filled from the parent hierarchy in Start when left unassigned; its rotation also anchors
    /// arrow aiming.
    /// </summary>
    public EnemyController myController;
    public Arrow arrow;
    public MagicMissile missile;
    public Transform defaultPosition;
    public GameObject target;

    void Start()
    {
        this.SetAllArrowsActive(false);
        if (myController == null)
        {
            myController = GetComponentInParent<EnemyController>();
        }
        if (arrow != null)
        {
            arrow.arrowCollider.myController = myController;
            arrow.arrowCollider.weaponOwner = WeaponColliderBase.WeaponOwner.Enemy;
        }
        if (missile != null)
        {
            missile.missileCollider.myController = myController;
            missile.missileCollider.weaponOwner = WeaponColliderBase.WeaponOwner.Enemy;
        }
    }

    public void SetAllArrowsActive(bool isActive)
    {
        if (missile != null)
        {
            missile.gameObject.SetActive(isActive);
        }
        if (arrow != null)
        {
            arrow.gameObject.SetActive(isActive);
        }
    }
    /// <summary>
    /// Solves tan θ = (v0² ± √(v0⁴ − g(g·d² + 2·h·v0²))) / (g·d) and returns the flatter angle's
    /// tangent, the one with the larger cosine. Example with v0 20, g 9.81, d 30, h 0: the root is
    /// about 270.9, giving 0.44 (about 24°) and 2.28 (about 66°), so 0.44 is returned.
    /// </summary>
    public float ParabolicTangent(float v0, float distance, float heightDelta, out bool hit)
    {
        float g = Mathf.Abs(Physics.gravity.y);
        float sq = Mathf.Pow(v0, 4) - g * (g * distance * distance + 2f * heightDelta * v0 * v0);
        // When the speed cannot reach the point, and also when the discriminant is exactly zero,
        // the method reports hit false and returns 1, a 45° elevation.
        sq = Mathf.Max(sq, 0);
        if (sq > 0)
        {
            float tanA = (v0 * v0 - Mathf.Sqrt(sq)) / (g * distance);
            float tanB = (v0 * v0 + Mathf.Sqrt(sq)) / (g * distance);
            float cosA = Mathf.Cos(Mathf.Atan(tanA));
            float cosB = Mathf.Cos(Mathf.Atan(tanB));
            hit = true;
            if (cosA > cosB)
            {
                return tanA;
            }
            else
            {
                return tanB;
            }
        }
        hit = false;
        return 1.0f;
    }

    public void ShootArrow(GameObject newTarget, ItemRarity rarity, int damage)
    {
        this.target = newTarget;

        if (target == null)
        {
            return;
        }

        if (!target.activeInHierarchy)
        {
            return;
        }

        arrow.gameObject.SetActive(true);

        //fire arrow
        arrow.EnablePhysics(false);
        arrow.gameObject.transform.position = this.defaultPosition.position;
        float zAngle = 0.0f;
        // Range is checked from this object, while the ballistic solve uses the horizontal
        // distance and height difference from the arrow's spawn point.
        float targetDistance = Vector3.Distance(transform.position, target.transform.position);
        float hitDistance = Vector3.ProjectOnPlane(target.transform.position - arrow.transform.position, Vector3.up).magnitude;
        float heightDelta = target.transform.position.y - arrow.transform.position.y;

        bool hit = false;
        if (targetDistance > this.closeRange)
        {
            // The added 1.25 raises the aim point above the target's origin.
            zAngle = ParabolicTangent(arrow.GetThrust(rarity), hitDistance, heightDelta + 1.25f, out hit);
            //sloppy manual height adjustment
        }
        if (target != null)
        {
            // Atan2(tan*d, d) turns the tangent back into an elevation angle, which is then
            // applied as pitch about the right axis of the flat heading toward the
            // target.
            Quaternion aimToward = Quaternion.LookRotation(new Vector3(target.transform.position.x - arrow.transform.position.x, 0, target.transform.position.z - arrow.transform.position.z), Vector3.up)
                * Quaternion.AngleAxis(-Mathf.Atan2((zAngle * hitDistance), hitDistance) * Mathf.Rad2Deg, Vector3.right);


            // Keeps the enemy's yaw and roll with the solved pitch, then turns toward the true aim
            // by at most maximumAngleHorizontal degrees, so a target well off to the side is not
            // fully tracked.
            Quaternion clamped = myController.transform.rotation;
            clamped = Quaternion.Euler(aimToward.eulerAngles.x, clamped.eulerAngles.y, clamped.eulerAngles.z);
            clamped = Quaternion.RotateTowards(clamped, aimToward, this.maximumAngleHorizontal);

            arrow.transform.rotation = clamped;

            DrawShot(rarity, hit);
        }
        arrow.LooseArrow(rarity, damage, WeaponColliderBase.WeaponOwner.Enemy);

    }

    public void ShootMissile(GameObject newTarget, int missileDamage, int explosionDamage, int m_burnTimer, int m_poisonTimer)
    {
        this.target = newTarget;
        missile.gameObject.SetActive(true);
        this.missile.StartRespawn();
        missile.gameObject.transform.position = this.defaultPosition.position;
        missile.gameObject.transform.rotation = this.defaultPosition.rotation;
        missile.ShootMissile(missileDamage, explosionDamage, m_burnTimer, m_poisonTimer, 0, target);


    }

    /// <summary>
    /// Draws 20 segments sampled every 0.1 s up to 1.9 s from p = p0 + v·t + ½g·t², with thrust as
    /// speed along the arrow's forward. Lines shade from blue toward green when a solution was
    /// found and are red otherwise, and each lasts 0.5 s.
    /// </summary>
    private void DrawShot(ItemRarity rarity, bool hit)
    {
        float facingDistance = this.arrow.GetThrust(rarity);
        Vector3 fromPosition = arrow.transform.position;
        for (int t = 0; t < 20; t++)
        {
            float sampleTime = t * 0.1f;

            Vector3 toPosition =
                (Physics.gravity * 0.5f * (sampleTime * sampleTime)) +
                (facingDistance * this.arrow.transform.forward * sampleTime) +
                this.arrow.transform.position;

            Color lineColor = hit ? new Color(0.0f, 0.5f * sampleTime, 1.0f - 0.5f * sampleTime) : Color.red;

            Debug.DrawLine(fromPosition, toPosition, lineColor, 0.5f);

            fromPosition = toPosition;
        }
    }
}
