/*
 * Handles the player's look-based interaction. Each frame, Update resets the icon mode and casts a
 * long ray for teleport crystals. If that finds none, a short ray classifies the hit collider's
 * tag into an icon mode pushed to UseIconDisplay. The Interact input event runs ShootRaycast one
 * frame later, which sends PlayerUse to the object in view. Event subscriptions are made in Start,
 * made again in OnEnable only after Start has run, and removed in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerRaycast : MonoBehaviour
{
    private bool use; //values changed through unity button component

    /// <summary>
    /// Range of both the usable-object ray and the interact ray in ShootRaycast.
    /// </summary>
    public float distanceToSee;

    /// <summary>
    /// Minimum teleport range. ShootTeleportRaycast raises finalDistanceToTeleport to this whenever
    /// it is lower.
    /// </summary>
    public float baseDistanceToTeleport = 100f;
    public float additionalDistanceToTeleport = 100f;

    /// <summary>
    /// Written by CalculateTeleportDistance. Until that first runs it is 0, so the base distance
    /// applies.
    /// </summary>
    private float finalDistanceToTeleport;
    /// <summary>
    /// Full cone in degrees. EnemyInView compares against half of it, 45 degrees with this value.
    /// </summary>
    private float fieldOfViewAngle = 90f;
    private GameObject useIconScriptParent;
    private UseIconDisplay useIconScript;
    /// <summary>
    /// Reset to None each Update and read by ShootRaycast. When a teleport target is found it stays
    /// None, because only the display is set, so interacting then sends nothing.
    /// </summary>
    UseIconDisplayMode useIconMode;
    /// <summary>
    /// Not reset per frame. It keeps the last lock or lore difficulty until another one replaces
    /// it, and is pushed to the display each time.
    /// </summary>
    private SkillDifficulty skillDifficulty;
    /// <summary>
    /// Shared by both per-frame rays. ShootRaycast uses newRaycastHit instead.
    /// </summary>
    RaycastHit whatIHit;
    private RaycastHit newRaycastHit;
    private LayerMask mask;
    private DelusionInputAsset controls;
    /// <summary>
    /// Cached teleport target, cleared whenever the teleport ray fails.
    /// </summary>
    private TransitCrystalPoint transitCrystal;
    /// <summary>
    /// On the first enable, OnEnable runs before Start. This flag keeps OnEnable from subscribing
    /// too, so the handlers are not added twice.
    /// </summary>
    bool hasBeenInitialized;

    private void OnEnable()
    {
        // Null on the first OnEnable, since Start creates the input asset.
        if (controls != null)
        {
            controls.Enable();
        }

        if (hasBeenInitialized)
        {
            RefreshPlayerData();
            MonoSingleton<DelusionStats>.Instance.OnStatsRefreshed += CalculateTeleportDistance;
            MonoSingleton<DelusionInput>.Instance.Interact += ShootRaycastDelayed;
        }

    }

    void RefreshPlayerData()
    {
        if (MonoSingleton<DelusionManager>.Instance != null)
            MonoSingleton<DelusionManager>.Instance.RefreshPlayer();
    }

    private void OnDisable()
    {
        if (controls != null)
        {
            controls.Disable();
        }

        // Unsubscribing is skipped if a singleton instance is already null.
        if (MonoSingleton<DelusionStats>.Instance != null)
            MonoSingleton<DelusionStats>.Instance.OnStatsRefreshed -= CalculateTeleportDistance;

        if (MonoSingleton<DelusionInput>.Instance != null)
            MonoSingleton<DelusionInput>.Instance.Interact -= ShootRaycastDelayed;

    }

    void CalculateTeleportDistance()
    {
        // The base distance is passed truncated to int and the additional distance divided by 75.
        // With the defaults the call is (100, 1.3333, false, false).
        this.finalDistanceToTeleport = MonoSingleton<DelusionPlayerSpell>.Instance.CalculateSpellValue((int)baseDistanceToTeleport, additionalDistanceToTeleport/75, false, false);
    }


    void Start()
    {
        // May be null. The push at the end of ShootUsableRaycast checks for that.
        useIconScript = FindObjectOfType<UseIconDisplay>();
        mask = LayerMask.GetMask("RaycastLayer", "Default", "Terrain");
        controls = new DelusionInputAsset();
        controls.Enable();
        RefreshPlayerData();

        MonoSingleton<DelusionStats>.Instance.OnStatsRefreshed += CalculateTeleportDistance;
        MonoSingleton<DelusionInput>.Instance.Interact += ShootRaycastDelayed;

        hasBeenInitialized = true;
    }

    void ShootRaycastDelayed()
    {
        // The raycast runs a frame later rather than inside the input callback.
        StartCoroutine(DelayedRaycast());
    }

    IEnumerator DelayedRaycast()
    {
        // Yielding 0 waits one frame. Coroutines resume after Update, so ShootRaycast sees this
        // frame's useIconMode.
        yield return 0;
        ShootRaycast();
    }

    void ShootRaycast() //Press 'F', then perform this raycast, then check a state
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING)
            return;

        if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfUsingEquipmentOrItem(false))
            return; //If they are using an item, we don't want to check for other interactions

        // Interaction needs Update to have found a usable target this frame (useIconMode not
        // None), besides a hit within distanceToSee.
        if (Physics.Raycast(this.transform.position, this.transform.forward, out newRaycastHit, distanceToSee, mask) 
                            && MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.RUNNING
                            && useIconMode != UseIconDisplayMode.None) //is this necessary? player shouldn't be able to interact without bringing up ui switches and raycast can't move
        {
            // SendMessageUpwards already reaches the collider's own object and every parent, so
            // returning avoids sending PlayerUse twice.
            if (newRaycastHit.collider.CompareTag("RayTrigParent")) //used to help with large ui panels
            {
                newRaycastHit.collider.transform.transform.SendMessageUpwards("PlayerUse");
                return;
            }

            Debug.Log("[Player Use:] "+newRaycastHit.transform.gameObject.name);
            // SendMessage's default options log an error if no component on the object has a
            // PlayerUse method.
            newRaycastHit.collider.transform.transform.SendMessage("PlayerUse");
        }
    }

    void Update() //default to no icon mode, then check on update and send info to the ui scriptable object
    {
        useIconMode = UseIconDisplayMode.None;

        // Teleport targets take precedence. The usable ray is cast only when no teleport target is
        // found.
        if (!ShootTeleportRaycast()) 
            ShootUsableRaycast();
    }

    bool ShootTeleportRaycast() //shoot out a longer raycast to calculate if shooting at a teleport, if so assign this to player spell teleport data
    {
        if (this.finalDistanceToTeleport < this.baseDistanceToTeleport)
            this.finalDistanceToTeleport = this.baseDistanceToTeleport;

        Debug.DrawRay(transform.position, transform.forward * finalDistanceToTeleport, Color.magenta);

        if (Physics.Raycast(this.transform.position, this.transform.forward, out whatIHit, finalDistanceToTeleport, mask))
        {
            if (whatIHit.collider.CompareTag("RayTrigTeleport"))
            {
                // Looked up only when nothing is cached. The cache is cleared below whenever the
                // ray stops giving a teleport result.
                if (transitCrystal == null)
                {
                    transitCrystal = whatIHit.collider.gameObject.GetComponent<TransitCrystalPoint>();
                }

                // With no TransitCrystalPoint, or teleport not equipped, control falls through to
                // the reset and the method returns false.
                if(transitCrystal != null)

                    if (MonoSingleton<DelusionPlayerSpell>.Instance.teleportEquipped)
                    {
                        MonoSingleton<DelusionPlayerSpell>.Instance.teleportTransform = transitCrystal.ReturnSpawnPoint();
                        useIconScript.useIconMode = UseIconDisplayMode.Teleport;
                        MonoSingleton<DelusionPlayerSpell>.Instance.canTeleport = true;
                        return true;
                    }
            }
        }

        transitCrystal = null;
        MonoSingleton<DelusionPlayerSpell>.Instance.canTeleport = false;
        return false;
    }

    void ShootUsableRaycast() //shoot a short raycast, then set a state based on an ui icon: for doors/locks/lore/grab/talk
    {
        Debug.DrawRay(transform.position, transform.forward * distanceToSee, Color.magenta);

        if (Physics.Raycast(this.transform.position, this.transform.forward, out whatIHit, distanceToSee, mask))
        {
            // While the player uses equipment or an item, no icon is shown.
            if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfUsingEquipmentOrItem(false))
            {
                useIconMode = UseIconDisplayMode.None;
                return;
            }


            // Both tags show the same icon. ShootRaycast later tells them apart when sending
            // PlayerUse.
            if (whatIHit.collider.CompareTag("RayTrig") || whatIHit.collider.CompareTag("RayTrigParent"))
            {
                useIconMode = UseIconDisplayMode.Use;

            }
            else if (whatIHit.collider.CompareTag("RayTrigBed")) //bed
            {
                useIconMode = UseIconDisplayMode.Bed;

            }
            else if (whatIHit.collider.CompareTag("RayTrigTalk"))
            {
                useIconMode = UseIconDisplayMode.Talk;

            }
            else if (whatIHit.collider.CompareTag("RayTrigDoor"))
            {
                useIconMode = UseIconDisplayMode.Door;

            }
            else if (whatIHit.collider.CompareTag("RayTrigPick"))
            {
                // The door component types are checked in this order, and the first one present
                // decides the icon.
                if (whatIHit.collider.GetComponent<DoorsDelusion>() != null)
                {
                    DoorsDelusion doorScript = whatIHit.collider.GetComponent<DoorsDelusion>();
                    DoorsDelusionCalc(doorScript);
                }
                else if (whatIHit.collider.GetComponent<DoorsUltimate_InteractTrigger>() != null)
                {
                    DoorsUltimate doorScript = whatIHit.collider.GetComponent<DoorsUltimate_InteractTrigger>().door;
                    DoorsUltimateCalc(doorScript);
                }
                else if (whatIHit.collider.GetComponent<DoorsDelusionBridge>() != null)
                {
                    DoorsDelusionBridge doorScript = whatIHit.collider.GetComponent<DoorsDelusionBridge>();
                    DoorsDelusionBridgeCalc(doorScript);
                }
                else if(whatIHit.collider.GetComponent<LockStats>() != null) //all others can use this component system
                {
                    LockStats stats = whatIHit.collider.GetComponent<LockStats>();

                    // Locked objects show the lock icon with their difficulty and reveal the pick
                    // counter; unlocked ones show plain use.
                    if (stats.isLocked)
                    {
                        this.skillDifficulty = stats.skillDifficulty;
                        useIconMode = UseIconDisplayMode.Lock;
                        ShowPick();
                    }
                    else
                    {
                        useIconMode = UseIconDisplayMode.Use;
                    }
                }
            }
            else if (whatIHit.collider.CompareTag("RayTrigLore") && whatIHit.collider.GetComponent<LoreStats>() != null)
            {
                LoreStats stats = whatIHit.collider.GetComponent<LoreStats>();

                // Lore objects show the lore icon only while sealed. An unsealed lore object, or a
                // RayTrigLore collider without LoreStats, shows nothing.
                if (stats.isSealed)
                {
                    this.skillDifficulty = stats.skillDifficulty;
                    useIconMode = UseIconDisplayMode.Lore;
                }
                else
                {
                    useIconMode = UseIconDisplayMode.None;
                }
            }
        }

        if (useIconScript != null)
        {
            useIconScript.useIconMode = useIconMode;
            useIconScript.skillDifficulty = skillDifficulty;
        }
    }




    /// <summary>
    /// Compares the angle between this object's forward and the target direction with half of
    /// fieldOfViewAngle; distance is ignored. With the default 90, a target 30 degrees off returns
    /// true and one 50 degrees off returns false.
    /// </summary>
    public bool EnemyInView(GameObject other) //used in 'Walky' AI
    {
        Vector3 direction = other.transform.position - this.transform.position;
        float angle = Vector3.Angle(direction, this.transform.forward);
        Debug.DrawRay(this.gameObject.transform.position, other.transform.position);

        if (angle < fieldOfViewAngle * 0.5f)
        {
            return true;
        }

        return false;
    }


    private void DoorsDelusionCalc(DoorsDelusion doorScript) //check if player holds the lockpick and if the door can be unlocked. Display proper message.
    {
        if (doorScript.doorStats.isLocked == DoorsDelusionStats.IsLocked.Locked)
        {
            skillDifficulty = doorScript.doorStats.skillDifficulty;
            useIconMode = UseIconDisplayMode.Lock;
            ShowPick();
        }
        else
        {
            useIconMode = UseIconDisplayMode.Use;
        }
    }

    private void DoorsUltimateCalc(DoorsUltimate doorScript) //check if player holds the lockpick and if the door can be unlocked. Display proper message.
    {
        // Needs both conditions. A locked door that is not unlockable by pick shows the use icon.
        if (doorScript.unlockableByPick && doorScript.GetSt8() == DoorState.locked)
        {
            skillDifficulty =doorScript.lockDifficulty;
            useIconMode = UseIconDisplayMode.Lock;
            ShowPick();
        }
        else
        {
            useIconMode = UseIconDisplayMode.Use;
        }
    }

    private void DoorsDelusionBridgeCalc(DoorsDelusionBridge doorScript) //used for bridge door segments
    {
        if (doorScript.doorStats.isLocked == DoorsDelusionStats.IsLocked.Locked)
        {
            skillDifficulty = doorScript.doorStats.skillDifficulty;
            useIconMode = UseIconDisplayMode.Lock;
            ShowPick();
        }
        else
        {
            useIconMode = UseIconDisplayMode.Use;
        }
    }

    /// <summary>
    /// Called on every frame the player looks at a locked target, each time with 1f.
    /// </summary>
    void ShowPick()
    {
        LockpickCounterDisplay.instance.RevealPickDisplay(1f);
    }

}
