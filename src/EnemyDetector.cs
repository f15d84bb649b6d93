/*
 * Sorts combatants inside a trigger sphere into three lists: enemyCombatants (hostile but unseen),
 * enemyCombatantsDetected (hostile and seen) and friendlyCombatants. Trigger enter and exit
 * events, plus a sweep every 4 seconds, classify objects through CheckCombatant or CheckPlayer,
 * which decide hostility from faction, charm and player-hostility settings. Every 0.2 seconds
 * CheckLOS moves hostile entries between the unseen and seen lists, using a view cone, a hearing
 * range, raycasts and the player's stealth buffs. Additions, exits and sight moves call
 * RecalculateTarget, which reclassifies the player and stores the nearest seen enemy, the nearest
 * friend and the weakest friend.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class EnemyDetector : MonoBehaviour
{
    //All Targets Lists
    [Header("Hostility Lists")]
    public List<GameObject> enemyCombatants = new List<GameObject>();
    /// <summary>
    /// Hostiles that passed a sight check or were forced hostile; currentEnemyTarget is picked only
    /// from this list.
    /// </summary>
    public List<GameObject> enemyCombatantsDetected = new List<GameObject>();
    public List<GameObject> friendlyCombatants = new List<GameObject>();
    public GameObject playerObj;
    public EnemyController myController;
    public CombatantTrigger combatantTrigger;
    public GameObject currentEnemyTarget;
    public GameObject currentFriendlyTarget;
    public GameObject currentLowHealthFriend;

    /// <summary>
    /// Fraction of the sphere radius inside which a combatant outside the view cone can still be
    /// noticed; with a radius of 10 that is 6 units.
    /// </summary>
    public float percentageHearingRange = 0.6f;
    /// <summary>
    /// Full width of the cone, split evenly around transform.forward, so 110 allows 55 degrees to
    /// either side.
    /// </summary>
    public float fieldOfViewAngle = 110f;
    public float alertRadius = 15f;
    /// <summary>
    /// Upward offset of the ray origin used by LineOfSightCheck.
    /// </summary>
    public float visionHeight = 2;

    [HideInInspector]
    public SphereCollider sphereCollider;
    /// <summary>
    /// Radius captured once in Start; UpdateSphereRadius always scales from this value, so repeated
    /// combat sweeps keep setting 12 rather than compounding to 14.4.
    /// </summary>
    private float sphereDefaultRadius;
    /// <summary>
    /// Distance below which FixedUpdate reports that the player has entered melee range.
    /// </summary>
    private float meleeReactionRange = 2.0f;
    /// <summary>
    /// Starts at infinity so that a player first measured already inside melee range still triggers
    /// the report once.
    /// </summary>
    private float lastDistanceToPlayer = Mathf.Infinity;
    public bool debugMode = false;

    /// <summary>
    /// Static masks shared by every detector; -1 marks them as not yet built, and the first Start
    /// to run fills all three.
    /// </summary>
    static int lineOfSightCheckAll = -1;
    static int lineOfSightCheckLayers = -1;
    static int lineOfSightCheckPlayerLayers = -1;

    // Start is called before the first frame update
    void Start()
    {
        sphereCollider = GetComponent<SphereCollider>();
        sphereDefaultRadius = sphereCollider.radius;

        if(lineOfSightCheckLayers == -1)
        {
            lineOfSightCheckLayers = LayerMask.GetMask(new string[] { "Default", "DamageDetection", "RaycastLayer", "Terrain" });
            lineOfSightCheckPlayerLayers = LayerMask.GetMask(new string[] { "Default", "PlayerVisibility", "RaycastLayer", "Terrain" });
            lineOfSightCheckAll = lineOfSightCheckLayers | lineOfSightCheckPlayerLayers;  // bitwise OR
        }
    }

    void OnEnable()
    {
        // Sight moves run five times a second, while the sweep, retargeting and radius update run
        // every 4 seconds.
        InvokeRepeating("SlowUpdate", 0.2f, 0.2f);
        InvokeRepeating("VerySlowUpdate", 4f, 4f);
    }

    void OnDisable()
    {
        // Cancels both repeating calls; OnEnable restarts them, so a re-enabled detector waits 0.2
        // and 4 seconds before each first run.
        CancelInvoke();
    }

    private void SlowUpdate()
    {        
        TryToSeeAllEnemies();
    }

    private void VerySlowUpdate()
    {
        // The sweep runs before retargeting so that newly found objects are considered, and the
        // radius changes last, which affects the next sweep and the range tests in between.
        GetItemsInsideCollider();
        RecalculateTarget();
        UpdateSphereRadius();
    }

    /// <summary>
    /// Clears only the classification; currentEnemyTarget and the other current targets keep their
    /// values until RecalculateTarget runs again.
    /// </summary>
    public void ResetDetectionLists()
    {
        enemyCombatants.Clear();
        enemyCombatantsDetected.Clear();
        friendlyCombatants.Clear();
        playerObj = null;
    }

    void DebugLogNote(string note) {
        // Logs only when the detector has a grandparent, and prefixes the note with that object's
        // name.
        if (gameObject.transform.parent.transform.parent != null)
        {
            Debug.Log(gameObject.transform.parent.transform.parent.name + note);
        }
    }

    private void FixedUpdate()
    {
        if (playerObj != null)
        {
            float distance = myController.CalculateDistance(playerObj);
            // Fires only on the crossing: distances of 2.5 then 1.8 report once, while 1.8 then
            // 1.5 report nothing.
            if (lastDistanceToPlayer > meleeReactionRange && distance < meleeReactionRange)
            {
                myController.PlayerEnteredMeleeRange();
            }

            lastDistanceToPlayer = distance;
        }
    }

    private void UpdateSphereRadius()
    {
        // While combatMode is InCombat the sphere is 20% larger: a default radius of 10 becomes 12.
        // Every other mode uses the default radius.
        if(myController.combatMode == EnemyController.CombatModes.InCombat)
        {
            sphereCollider.radius = sphereDefaultRadius * 1.2f;
        }
        else
        {
            sphereCollider.radius = sphereDefaultRadius;
        }        
    }

    void OnTriggerEnter(Collider other)
    {
        ProcessCollider(other);
    }

    /// <summary>
    /// Only the player path reports whether the lists changed; a Combatant-tagged collider yields
    /// false whatever CheckCombatant did.
    /// </summary>
    bool ProcessCollider(Collider other)
    {
        if (other.CompareTag("Combatant"))
        {
            CheckCombatant(other.gameObject);
        }
        else if (other.CompareTag("Player"))
        {
            return CheckPlayer(other.gameObject);
        }

        return false;
    }

    void OnTriggerExit(Collider other)
    {
        // A leaving object is removed from all three lists however it was classified, and targets
        // are recomputed so that a departed target is replaced at once.
        if (other.CompareTag("Combatant") || other.CompareTag("Player"))
        {
            RemoveCombatantFromList(other.gameObject, enemyCombatants);
            RemoveCombatantFromList(other.gameObject, enemyCombatantsDetected);
            RemoveCombatantFromList(other.gameObject, friendlyCombatants);
            RecalculateTarget();
        }
    }

    public void GetItemsInsideCollider()
    {
        if(sphereCollider == null)
        {
            sphereCollider = GetComponent<SphereCollider>();
        }

        // The mask is the union of both line-of-sight masks, so objects inside the current radius
        // that are missing from every list still get classified.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, sphereCollider.radius, lineOfSightCheckAll);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if(CheckCollidersTags(hitColliders[i]))
            {
                // Tracked objects are skipped so they are not reclassified; the check itself also
                // cleans out duplicates and inactive entries.
                if (!CheckColliderInLists(hitColliders[i].gameObject))
                {
                    ProcessCollider(hitColliders[i]);
                }
            }
        }
    }

    bool CheckCollidersTags(Collider other)
    {
        if (other.CompareTag("Combatant") || other.CompareTag("Player"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Precedence runs detected, then enemyCombatants, then friendlyCombatants: an object found in
    /// a higher list is removed from the lower ones. Returns true if any active entry was found.
    /// </summary>
    bool CheckColliderInLists(GameObject combatant)
    {
        bool seenCombatant = false;
        //Check if we have seen anything
        if(CheckCombatantIsInList(combatant, enemyCombatantsDetected))
        {
            seenCombatant = true;
        }
        if(CheckCombatantIsInList(combatant, enemyCombatants))
        {
            if (seenCombatant)
            {
                RemoveCombatantFromList(combatant, enemyCombatants);
            }
            seenCombatant = true;
        }
        if (CheckCombatantIsInList(combatant, friendlyCombatants))
        {
            if (seenCombatant)
            {
                RemoveCombatantFromList(combatant, friendlyCombatants);
            }
            seenCombatant = true;
        }
        return seenCombatant;
    }

    bool CheckCombatantIsAlive(GameObject combatant)
    {
        // Inactive objects count as dead, and objects with a CombatantTrigger also count as dead
        // once their stats report dying.
        if(!combatant.activeInHierarchy)
        {
            return false;
        }
        if(combatant.GetComponent<CombatantTrigger>() == null)
        {
            return true; // is player or misc item
        }
        if(combatant.GetComponent<CombatantTrigger>().enemycontroller.myStats.enemyIsDying)
        {
            return false;
        }
        return true;
    }

    bool AddCombatantToList(GameObject combatant, List<GameObject> combatants, bool triggerUpdate)
    {
        // An active duplicate is rejected, while an inactive one was just purged by the check and
        // gets added back. A successful add retargets at once, which re-enters CheckPlayer through
        // RecalculatePlayer.
        if (CheckCombatantIsInList(combatant, combatants))
        {
            
            return false;
        }
        else
        {
            combatants.Add(combatant);
            RecalculateTarget();
            return true;
        }
    }

    bool CheckCombatantIsInList(GameObject combatant, List<GameObject> combatants)
    {
        // Besides testing membership, this purges an entry whose object is inactive and reports it
        // as absent, so every caller also prunes.
        if (combatants.Contains(combatant))
        {
            if (combatant.activeInHierarchy)
            {
                return true;
            }
            else
            {
                RemoveCombatantFromList(combatant, combatants);
            }
        }
        return false;
    }

    public void RemoveCombatantFromDetectedEnemies(GameObject combatant)
    {
        // Only inactive objects are removed; an active one stays in the detected list.
        if(!combatant.activeInHierarchy)
        {
            RemoveCombatantFromList(combatant, enemyCombatantsDetected);
        }
    }

    bool RemoveCombatantFromList(GameObject combatant, List<GameObject> combatants)
    {
        if (combatants.Contains(combatant))
        {
            // List.Remove drops only the first match, so a duplicated entry would survive one
            // call.
            combatants.Remove(combatant);
            combatants.TrimExcess();
            return true;
        }
        else
        {
            return false;
        }
    }

    bool CheckIfPlayerIsInLists()
    {
        bool seenPlayer = false;
        // All three checks run even after a hit, so an inactive player is purged from every list.
        if (playerObj == null)
        {
            return false;
        }
        if (CheckCombatantIsInList(playerObj, enemyCombatants))
        {
            seenPlayer = true;
        }
        if (CheckCombatantIsInList(playerObj, enemyCombatantsDetected))
        {
            seenPlayer = true;
        }
        if (CheckCombatantIsInList(playerObj, friendlyCombatants))
        {
            seenPlayer = true;
        }
        // Reports an alert whenever this enemy is in combat, whether or not the player was found
        // in a list.
        if(myController.combatMode == EnemyController.CombatModes.InCombat)
        {
            if(DelusionPlayerActions.Instance != null)
            {
                DelusionPlayerActions.Instance.EnemyAlerted();
            }
        }
        return seenPlayer;
    }

    public bool CombatantIsPlayer(GameObject combatant)
    {
        // Both the Player and the PlayerDamage tags count as the player, which selects the
        // player-specific sight rules and layer mask.
        if (combatant.CompareTag("Player"))
        {
            return true;
        }
        if(combatant.CompareTag("PlayerDamage"))
        {
            return true;
        }
        return false;
    }

    bool CheckCombatant(GameObject combatant)
    {
        EnemyController otherController = TryGetControllerObject(combatant);
        // Ignores this enemy's own colliders and objects without a CombatantTrigger controller, so
        // only other enemies are sorted here.
        if(otherController == myController || otherController == null)
        {
            return false;
        }
                
        if(CheckControllerIsEnemy(otherController))
        {
            return AddCombatantToList(combatant, enemyCombatants, true);
        }
        else
        {
            return AddCombatantToList(combatant, friendlyCombatants, true);
        }
    }

    public bool CheckControllerIsEnemy(EnemyController otherController)
    {
        if (otherController == this) { return false; }

        // Starts hostile, and each later rule can only clear the flag, so once any rule finds a
        // friend the result stays friendly.
        bool isEnemy = true;

        //if other is a friend to all mark them as a friend
        if (otherController.hostileType == EnemyController.HostileType.CannotFight)
        {
            isEnemy = false;
        }

        //Super Generic Combat
        if (myController.myFaction == Factions.Denizen && !myController.IsCharmed())
        {
            // An uncharmed Denizen befriends only uncharmed Denizens of the same combatant type. A
            // Denizen of another type skips the same-faction rule below and stays hostile unless
            // Denizen is listed in friendlyFactions.
            if(otherController.myFaction == Factions.Denizen && otherController.myCombatantType == myController.myCombatantType && !otherController.IsCharmed())
            {
                isEnemy = false;
            }
        }        
        //Player factions are friendly to eachother
        else if(myController.myFaction == Factions.Player)
        {
            // Player-faction units treat each other as friends, and treat any other unit as a
            // friend unless it is Aggressive toward the player.
            if(otherController.myFaction == Factions.Player)
            {
                isEnemy = false;
            } 
            else
            {
                //If Player friend, friend!
                if(otherController.IsHostileToPlayer() != EnemyController.HostileType.Aggressive)
                {
                    isEnemy = false;
                }
            }
        }        
        //Same factions are friendly, unless they are charmed
        else if (otherController.myFaction == myController.myFaction && !myController.IsCharmed() && !otherController.IsCharmed())
        {
            isEnemy = false;
        }
        //Else they are not the same faction, but they are friendly to the player
        else if(otherController.myFaction == Factions.Player && myController.alwaysFriendlyToPlayer)
        {
            // Reached only when no earlier branch matched, for example a charmed enemy facing a
            // Player-faction unit.
            isEnemy = false;
        }

        //Friendly Factions Check
        for (int i = 0; i < myController.friendlyFactions.Length; i++)
        {
            // The first matching friendly faction decides: the result is friendly unless either
            // side is charmed, and the loop stops there either way.
            if(myController.friendlyFactions[i] == otherController.myFaction)
            {
                if (myController.IsCharmed() || otherController.IsCharmed())
                {
                    break;
                }
                isEnemy = false;
                break;
            }
        }

        return isEnemy;
    }

    EnemyController TryGetControllerObject(GameObject other)
    {
        if(other.GetComponent<CombatantTrigger>() != null)
        {
            if(other.GetComponent<CombatantTrigger>().enemycontroller != null)
            {
                return other.GetComponent<CombatantTrigger>().enemycontroller;
            }
        }
        return null;
    }

    GameObject TryGetPlayer(GameObject other)
    {
        if (other.GetComponent<CombatantTrigger>() != null)
        {
            if(other.GetComponent<CombatantTrigger>().isPlayer)
            {
                // Returns the manager's player object rather than the collider's own object.
                return DelusionManager.Instance.GetPlayer(false);
            }
        }
        return null;
    }

    bool RecalculatePlayer()
    {
        // Reevaluates the player only while it is still active in one of the lists; a player in no
        // list is not re-added here.
        if (CheckIfPlayerIsInLists())
        {
            return CheckPlayer(playerObj);
        }
        else
        {
            return false;
        }
    }

    bool CheckPlayer(GameObject player)
    {
        // Stored before any test, so FixedUpdate tracks melee distance to the player whichever
        // list it ends up in.
        playerObj = player;
        bool movedLists = false;
        // In the hostile case the player moves from the friends to the unseen-enemy list, and
        // CheckLOS later decides when it becomes detected. The nested add re-enters this method
        // through RecalculateTarget, and that second pass stops because the add finds the player
        // already listed.
        if (myController.IsHostileToPlayer() == EnemyController.HostileType.Aggressive || myController.hasBeenProvoked)
        {
            if (RemoveCombatantFromList(player, friendlyCombatants))
            {
                movedLists = true;
            }
            if (AddCombatantToList(player, enemyCombatants, true))
            {
                movedLists = true;
            }
        }
        else
        {
            // A player already in the detected list stays hostile, so forced or seen hostility
            // survives later non-aggressive checks.
            if (!CheckCombatantIsInList(player, enemyCombatantsDetected))
            {
                if (RemoveCombatantFromList(player, enemyCombatants))
                {
                    movedLists = true;
                }
                if (AddCombatantToList(player, friendlyCombatants, true))
                {
                    movedLists = true;
                }
            }
        }

        return movedLists;
    }

    public void ForceHostileToPlayer()
    {
        Debug.Log("(1) Trying to make player hostile...");
        if (playerObj != null)
        {
            Debug.Log("(2) found player obj...");
            // Only this add triggers a retarget; the two removals after it do not, so targets
            // reflect them only at the next recalculation.
            AddCombatantToList(playerObj, enemyCombatantsDetected, true);
            RemoveCombatantFromList(playerObj, friendlyCombatants);
            RemoveCombatantFromList(playerObj, enemyCombatants);
        }
        else
        {
            Debug.Log("(2) but could not find playerObj...");
        }
    }

    public void ForceHostileToAggressor(EnemyController enemyControl)
    {
        if (enemyControl != null)
        {
            // The aggressor's entry is the object holding its detector's CombatantTrigger; the
            // removals affect the lists only if that is the object stored for it.
            CombatantTrigger aggressorTrigger = enemyControl.myDetector.combatantTrigger;
            if(aggressorTrigger == null)
            {
                Debug.Log(enemyControl.gameObject.name + "is missing the combatantTrigger assignment.");
                return;
            }
            GameObject aggressor = aggressorTrigger.gameObject;
            AddCombatantToList(aggressor, enemyCombatantsDetected, true);
            RemoveCombatantFromList(aggressor, friendlyCombatants);
            RemoveCombatantFromList(aggressor, enemyCombatants);
        }
    }

    bool ItemBuffCheck(string itemToCheck)
    {
        // Returns the inverse of CheckItemBuffs, which is true when the item buff is absent.
        if (DelusionBuffs.Instance.CheckItemBuffs(itemToCheck))
        {
            return false;
        }
        return true;
    }

    void TryToSeeAllEnemies()
    {
        // Promotes seen hostiles first, then demotes unseen ones; an entry promoted by the first
        // call is tested again by the second in the same tick.
        CheckLOS(enemyCombatants, enemyCombatantsDetected, true);
        CheckLOS(enemyCombatantsDetected, enemyCombatants, false);
    }

    void CheckLOS(List<GameObject> listToCheck, List<GameObject> listToMoveTo, bool addingToSeenList)
    {
        //Stop it if the list is null.
        if (listToCheck == null)
        {
            return;
        }

        //Never move to change lists, unless we found a player or combatants.
        bool listChanged = false;
        // Indices are collected during the backward loop, so they are in descending order and
        // RemoveAt never shifts an index still waiting to be removed: for indices 3 and 1,
        // removing 3 first leaves 1 valid.
        List<int> listToRemove = new List<int>();

        for (int i = listToCheck.Count - 1; i >= 0; i--)
        {
            bool moveSuccessful = false;
            bool seen = false;

            if (listToCheck[i] == null)
            {
                // Destroyed entries are removed without setting listChanged, so on their own they
                // do not trigger a retarget.
                listToRemove.Add(i);
                continue;
            }

            //If we are checking the player, provide extra conditions
            if (CombatantIsPlayer(listToCheck[i]))
            {
                if (PlayerSneakyTricksCheck(listToCheck[i]))
                {
                    seen = true;
                }
                else
                {
                    seen = false;
                }
            }
            //Else if we are checking any other combatant, then check if they are alive.
            //Attempting to see dead enemies means we are to move the combatant to the
            //correct list. 
            else if (!CheckCombatantIsAlive(listToCheck[i]))
            {
                seen = false;
            }
            //Else we are checking against a normal combatant
            else
            {
                // Other combatants use the view cone, with the stealth flag taken from this
                // detector's own controller.
                if (FieldOfVisionCheck(listToCheck[i], myController.enemyIsStealthy))
                {
                    seen = true;
                }
                else
                {
                    seen = false;
                }
            }

            // The adding pass moves what is seen and the removing pass moves what is not; a dead
            // combatant counts as unseen, so it stays in enemyCombatants or is sent back there.
            if (addingToSeenList && seen || !addingToSeenList && !seen)
            {
                moveSuccessful = true;
            }

            if (moveSuccessful)
            {
                if (!listToMoveTo.Contains(listToCheck[i])) //Make sure we aren't overwriting this object
                {
                    listToMoveTo.Add(listToCheck[i]);
                }

                listToRemove.Add(i);
                listChanged = true;
            }
        } //End of for loop

        //Remove from the original list
        for (int i = 0; i < listToRemove.Count; i++)
        {
            listToCheck.RemoveAt(listToRemove[i]);
        }

        //Only Calculate Targets if we changed lists
        if (listChanged)
        {
            listToCheck.TrimExcess();
            RecalculateTarget();
        }
    }

    bool PlayerSneakyTricksCheck(GameObject other)
    {
        // With the stealthCloak item the player is noticed only within 60% of the radius: at a
        // radius of 12, anything beyond 7.2 units is unseen.
        if (DelusionBuffs.Instance.CheckItemBuffs("stealthCloak"))
        {
            float distance = (other.transform.position - transform.position).magnitude;
            if (distance > sphereCollider.radius * 0.6f)
            {
                return false;
            }
        }

        //If god mode is on, or player has fade spell, they are
        //never visible
        if (DelusionManager.Instance.godMode || DelusionBuffs.Instance.CheckIfBuffPresent("Fade Spell"))
        {
            return false;
        }

        // Crouching counts as stealthed, which removes the close-range check outside the view
        // cone.
        if (DelusionPlayerActions.Instance.isCrouched)
        {
            return FieldOfVisionCheck(other, true);
        }
        else
        {
            return FieldOfVisionCheck(other, false);
        }
    }

    bool FieldOfVisionCheck(GameObject other, bool isStealthed)
    {
        // hyp is the sphere radius and adjacent is the straight-line distance to the target.
        float angle = Vector3.Angle(other.transform.position - transform.position, transform.forward);
        float hyp = sphereCollider.radius;
        float adjacent = Vector3.Distance(other.transform.position, transform.position);
        float closeRange = hyp * percentageHearingRange;

        // Inside the cone any distance goes on to the raycast. With a 110-degree cone, a target 50
        // degrees off forward is tested, while one at 60 degrees must be within closeRange (6 at a
        // radius of 10) and not stealthed.
        if (angle < fieldOfViewAngle * 0.5f)
        {
            return LineOfSightCheck(other.gameObject);
        }
        else
        {
            if (adjacent < closeRange && !isStealthed)
            {
                return LineOfSightCheck(other.gameObject);
            }
            else
            {
                return false;
            }
        }
    }

    public bool LineOfSightCheck(GameObject other)
    {
        bool canSee = false;
        
        RaycastHit hit;
        // The ray starts visionHeight above the detector and aims at the target's pivot.
        Vector3 modifiedPos = transform.position + visionHeight * Vector3.up;

        // Player targets use the PlayerVisibility layer and other targets use DamageDetection;
        // both masks include Default, RaycastLayer and Terrain.
        int raycastMask = CombatantIsPlayer(other) ? lineOfSightCheckPlayerLayers : lineOfSightCheckLayers;

        Debug.DrawRay(modifiedPos, other.transform.position - modifiedPos, Color.yellow, 0.1f);
        // Trigger colliders on the masked layers are included, so they can also block sight.
        if (Physics.Raycast(modifiedPos, other.transform.position - modifiedPos, out hit, 1000, raycastMask, QueryTriggerInteraction.Collide))
        {
            // The target counts as visible only if the first hit is the target itself or one of
            // its children; anything nearer on the masked layers blocks sight.
            if(hit.collider.gameObject == other || hit.collider.transform.IsChildOf(other.transform))
            {
                canSee = true;
            }
        }

        return canSee;
    }

    public void AlertOtherEnemies()
    {
        foreach(GameObject friend in friendlyCombatants)
        {
            CombatantTrigger trigger = friend.GetComponent<CombatantTrigger>();
            if(trigger != null)
            {
                // Friends without a CombatantTrigger are skipped, and the rest are switched to
                // Aggressive.
                trigger.enemycontroller.ChangeHostileType(EnemyController.HostileType.Aggressive);
            }
        }
    }

    void RecalculateTarget()
    {
        bool changedOutput = false;
        // The player is reclassified first, so the searches below see its current list.
        RecalculatePlayer();

        //Sort by distance
        GameObject newCurrentEnemy = CalculateNearestTarget(enemyCombatantsDetected);
        GameObject newCurrentFriend = CalculateNearestTarget(friendlyCombatants);
        GameObject newCurrentLowHealthFriend = CalculateLowestHealth(friendlyCombatants);

        //Change in Enemy Targets
        if (newCurrentEnemy != currentEnemyTarget)
        {
            currentEnemyTarget = newCurrentEnemy;
            changedOutput = true;
        }
        if (newCurrentFriend != currentFriendlyTarget)
        {
            currentFriendlyTarget = newCurrentFriend;
            changedOutput = true;
        }
        if (newCurrentLowHealthFriend != currentLowHealthFriend)
        {
            currentLowHealthFriend = newCurrentLowHealthFriend;
            changedOutput = true;
        }
    }

    GameObject CalculateLowestHealth(List<GameObject> combatants)
    {
        if (combatants == null)
        {
            return null;
        }

        if (combatants.Count < 1)
        {
            return null;
        }

        combatants.TrimExcess();

        // Starting at 1 and requiring a ratio below 0.8 means only friends under 80% qualify:
        // ratios of 0.5 and 0.3 select the 0.3 friend, while a lone 0.9 gives null.
        float lowestHealth = 1f;
        GameObject output = null;
        for (int i = 0; i < combatants.Count; i++)
        {
            // Health is read from an EnemyController on the listed object itself, and objects
            // without one are skipped.
            if (combatants[i].GetComponent<EnemyController>() != null)
            {
                EnemyStats stats = combatants[i].GetComponent<EnemyController>().myStats;
                float healthAmt = stats.currentHealth / stats.maxHealth;
                if(healthAmt < 0.8 && healthAmt < lowestHealth)
                {
                    output = combatants[i];
                    lowestHealth = healthAmt;
                }
            }
        }
        return output;
    }

    GameObject CalculateNearestTarget(List<GameObject> combatants)
    {
        if(combatants == null)
        {
            return null;
        }

        if(combatants.Count < 1)
        {
            return null;
        }

        combatants.TrimExcess();

        // Targets 9999 or more units away are never chosen.
        float closestDistance = 9999f;
        GameObject output = null;
        for (int i = combatants.Count - 1; i >= 0; i--)
        {
            // Walks backward so that removing a null or dead entry does not skip the next one;
            // this prunes the caller's list as a side effect.
            if(combatants[i] == null || !CheckCombatantIsAlive(combatants[i]))
            {
                combatants.Remove(combatants[i]);
                continue;
            }

            float distance = Vector3.Distance(combatants[i].transform.position, transform.position);
            if (distance < closestDistance)
            {
                output = combatants[i];
                closestDistance = distance;
            }
        }
        return output;
    }

    public GameObject ReturnNearestEnemy()
    {
        // Prunes dead entries from enemyCombatantsDetected while searching, and the result can
        // differ from currentEnemyTarget until the next retarget.
        return CalculateNearestTarget(enemyCombatantsDetected);
    }

    public GameObject ReturnNearestFriend()
    {
        return CalculateNearestTarget(friendlyCombatants);
    }

    public List<GameObject> ReturnAllEnemies()
    {
        // Returns the live list of hostile but unseen combatants rather than a copy, so changes
        // made by callers alter the detector's state.
        return enemyCombatants;
    }

    public List<GameObject> ReturnAllFriends()
    {
        return friendlyCombatants;
    }
}
