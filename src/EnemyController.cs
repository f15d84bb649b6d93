/*
 * Runs an NPC combatant. It chooses and runs an AI node graph, moves a NavMeshAgent along paths,
 * crosses door links by hand, sets speed and facing every frame, and works out hostility toward
 * the player from charm, provocation and faction state. EnemyAssignments caches sibling
 * components, picks a graph and derives walk and run speeds; it runs from Awake or OnEnable until
 * hasBeenInitialized is set, and again on Respawn. While the component is enabled, SlowUpdate
 * re-targets the follow transform every enemyUpdateTime, and AIUpdate ticks the graph every
 * updateTime, ages remembered agents and applies computed paths. Graph nodes steer through the
 * overridden Agent methods, which mostly set fields such as followTarget, movementStopped and
 * faceTargetDirection that Update and the coroutines then act on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(EnemyStats))]
[RequireComponent(typeof(EnemyCombat))]
[RequireComponent(typeof(EnemyAnimator))]
[RequireComponent(typeof(EnemySpawner))]
public class EnemyController : Agent
{
    /// <summary>
    /// Upper limit on follow behaviour: FollowPlayerWhenIdle raises it to PlayerOnly, and
    /// StopFollowingWhenIdle restores the value captured in Awake.
    /// </summary>
    public enum FollowType
    {
        NeverFollows,
        PlayerOnly,
        FollowsFriends
    }
    /// <summary>
    /// With Aggressive, faction default hostility decides IsHostileToPlayer; with the other values,
    /// provocation decides. When CannotFight is the Awake-time value, ChangeHostileType is locked,
    /// and SetGraphAuto and SetFollowerGraphAuto load nothing.
    /// </summary>
    public enum HostileType
    {
        Aggressive,
        Passive,
        CannotFight
    }
    /// <summary>
    /// CombatMode switches between these modes and drives holstering and dialogue visibility;
    /// leaving InCombat restores the default hostility.
    /// </summary>
    public enum CombatModes
    {
        InCombat,
        FollowingFriend,
        Patrolling
    }
    public enum MeleeAttacks
    {
        Melee_Fists,
        Melee_NeedsUnholster,
        Melee_None
    }
    public enum RangedAttacks
    {
        Ranged_None,
        Ranged_Bow,
        Ranged_Spell
    }
    public enum CombatantLevel
    {
        Level_1,
        Level_2,
        Level_3
    }

    /// <summary>
    /// The graph asset that was assigned or picked; SetGraph runs a copy held in graphInstance,
    /// never the asset itself.
    /// </summary>
    [Header("AI")]
    public AINodeGraph graph;
    public AINodeGraph followerGraph;
    AINodeGraph graphInstance;
    /// <summary>
    /// Holds the graph in use before following began, so StopFollowingWhenIdle can switch back to
    /// it.
    /// </summary>
    private AINodeGraph nonFollowerGraph;

    /// <summary>
    /// Seconds between graph ticks in AIUpdate. It is also the time subtracted from each known
    /// agent per idle tick and the upper bound of the random start delay.
    /// </summary>
    public float updateTime = 0.5f;
    /// <summary>
    /// Interval of the SlowUpdate loop that re-paths toward followTarget.
    /// </summary>
    public float enemyUpdateTime = 0.2f;

    /// <summary>
    /// NotifyAgent resets an agent's remaining memory time to this value on every notification.
    /// </summary>
    public float agentForgetTime = 5f;
    public float bonusAggression;
    public bool canOpenDoors;

    /// <summary>
    /// Per known agent: the lowest indirection level heard, an accumulated aggression that decays,
    /// and the time left before the agent is forgotten. AIUpdate prunes it.
    /// </summary>
    private Dictionary<Agent, KnownAgentData> knownAgents = new Dictionary<Agent, KnownAgentData>();
    /// <summary>
    /// Reused buffers that let AIUpdate change knownAgents without modifying the dictionary while
    /// enumerating its keys.
    /// </summary>
    private readonly List<Agent> agentsToDelete = new List<Agent>();
    private readonly List<Agent> agentsToProcess = new List<Agent>();
    /// <summary>
    /// SetDestination fills this path, and needsPathAssignment marks it as waiting for
    /// HandleCalculatedPath to hand it to the agent on a later graph tick.
    /// </summary>
    private NavMeshPath currentPath;
    private bool needsPathAssignment;

    [Header("Dialogue")]
    public bool canSpeakToPlayer;
    public GameObject npcDialogueObj;

    [Header("Factions and Alliances.")]
    //character types
    public CombatantTypes myCombatantType;
    public Factions myFaction;

    //Factions
    public Factions[] friendlyFactions;
    public bool alwaysFriendlyToPlayer;
    [Header("Enemy factions get +1 rep if killed.")]
    public Factions[] enemyFactions;

    public bool deathGivesReputation;
    public FollowType followType; //following type is the max type of follower they will use.
    /// <summary>
    /// Captured in Awake so that following can be undone.
    /// </summary>
    FollowType defaultFollowType;
    public bool excludeFromHardMode;

    [Header("Aggro on sight, or when attacked?")]
    public HostileType hostileType;

    /// <summary>
    /// Awake-time hostility, restored whenever combat ends. When it is CannotFight,
    /// ChangeHostileType ignores every change.
    /// </summary>
    HostileType defaultHostileType;
    /// <summary>
    /// Set by Provoke and cleared on each initialization. It hides dialogue and, for non-Aggressive
    /// types, makes a faction-neutral player an enemy.
    /// </summary>
    public bool hasBeenProvoked;

    public System.Action onKill;
    public System.Action<EnemyController, bool> onDeath;

    //weapons
    public MeleeAttacks meleeAttacks;
    public RangedAttacks rangedAttacks;
    public CombatTypes combatTypes;

    [Header("Combat Variables")]
    //Combat variables
    public CombatModes combatMode;

    [HideInInspector] public bool isSpeakingToPlayer = false;
    public bool enemyIsStealthy;
    public bool isRunning = false;

    [Header("Patrol")]
    public Transform[] patrolPoints;

    int destPoint = 0;
    public PatrolData patrolData;
    [Header("Attack Data")]
    [HideInInspector] public GameObject player;

    /// <summary>
    /// Set by attacks, by blocking and by Follow with setAsEnemy. FaceTargetLogic re-aims at it
    /// while blocking, aiming or not running.
    /// </summary>
    public GameObject targetEnemyObj;
    public GameObject targetFriendObj;

    /// <summary>
    /// Recorded only on the first initialization, so Respawn always returns to the original spawn
    /// point.
    /// </summary>
    Vector3 enemyStartPos;

    [Header("Assignments")]
    NavMeshAgent agent;

    [HideInInspector]
    public EnemyCombat combat;
    [HideInInspector]
    public EnemyStats myStats;
    [HideInInspector]
    public EnemyAnimator myAnim;

    public EnemyDetector myDetector;
    public EnemyAudio myAudio;
    public EnemySpawner mySpawner;

    public CapsuleCollider myCollider;

    //face target
    public float blockTurningSpeed = 3;
    public float rangedAttackTurningSpeed = 2.5f;

    //Build Variables
    private float enemyWalkSpeed;

    /// <summary>
    /// Both are derived from baseSpeed in EnemyAssignments; enemyWalkSpeed is the base divided by
    /// patrolData.walkMultiplier.
    /// </summary>
    private float enemyRunSpeed;
    private float enemyRunSpeedDefault;
    private bool movementSlowed = false;
    /// <summary>
    /// Update copies this into agent.isStopped every frame while on the NavMesh, so stop and resume
    /// by setting this field rather than the agent directly.
    /// </summary>
    private bool movementStopped = false;

    private bool walking = false;

    /// <summary>
    /// Set by NotifyAgent when a PlayerAgent reports positive aggression. Unless the enemy is
    /// charmed, it makes IsHostileToPlayer return Aggressive, and it is cleared on each
    /// initialization.
    /// </summary>
    bool attackedByPlayer = false;

    float notMovingTimer = 0;
    /// <summary>
    /// The transform chased by TrackFollowTarget; null means nothing is being chased.
    /// </summary>
    Transform followTarget;

    /// <summary>
    /// Nullable so NavMeshAgent.speed is read only on the first initialization. Later
    /// initializations reuse it, because EnemySpeedCalculation overwrites agent.speed every frame.
    /// </summary>
    float? baseSpeed;

    bool hasBeenInitialized;

    /// <summary>
    /// Captures the follow and hostility defaults before anything can change them, then initializes
    /// if that hasn't happened yet.
    /// </summary>
    public void Awake()
    {
        //Set default values
        defaultFollowType = followType;
        defaultHostileType = hostileType;

        if (!hasBeenInitialized) {
            EnemyAssignments();
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Initialization may already have run from Awake, so this resets combat and animation state
    /// and restarts only the loops whose handles are null. That avoids a second AIUpdate when
    /// EnemyAssignments has already started one.
    /// </summary>
    private void OnEnable()
    {
        if (!hasBeenInitialized) {
            EnemyAssignments();
        }

        combat.ResetCombat();
        myAnim.ResetAnimations();
        if (ongoingSlowUpdate == null) {
            ongoingSlowUpdate = StartCoroutine(SlowUpdate());
        }
        if (ongoingAIUpdate == null) {
            ongoingAIUpdate = StartCoroutine(AIUpdate());
        }
    }

    /// <summary>
    /// StopAllCoroutines ends both loops and any TraverseDoor in progress. The handles are nulled
    /// so that OnEnable starts fresh loops.
    /// </summary>
    private void OnDisable()
    {
        wasPerformingAction = false;
        CancelInvoke();
        StopAllCoroutines();
        ongoingSlowUpdate = null;
        ongoingAIUpdate = null;
        // A door crossing stopped above hands the transform back to the agent.
        traversingDoor = false;
        agent.updatePosition = true;
    }

    /// <summary>
    /// Loads a default graph from Resources based on hostility, ranged attacks and patrol points.
    /// For example, an Aggressive enemy with Ranged_Bow and three patrol points gets
    /// default_ranged_patrol. CannotFight loads nothing, leaving graphInstance null so that
    /// AIUpdate exits at once.
    /// </summary>
    void SetGraphAuto()
    {
        if (hostileType != HostileType.CannotFight)
        {
            if(hostileType == HostileType.Passive)
            {
                SetGraph(Resources.Load<AINodeGraph>("Delusion_AI/default_passive"));
            }else if (rangedAttacks != RangedAttacks.Ranged_None)
            {
                if (patrolPoints != null && patrolPoints.Length > 0)
                {
                    SetGraph(Resources.Load<AINodeGraph>("Delusion_AI/default_ranged_patrol"));
                }
                else if (true)
                {
                    SetGraph(Resources.Load<AINodeGraph>("Delusion_AI/default_ranged"));
                }
            }
            else
            {
                if (patrolPoints != null && patrolPoints.Length > 0)
                {
                    SetGraph(Resources.Load<AINodeGraph>("Delusion_AI/default_patrol"));
                }
                else if (true)
                {
                    SetGraph(Resources.Load<AINodeGraph>("Delusion_AI/default"));
                }
            }
        }
    }
    /// <summary>
    /// Gives fighters a default follower graph; CannotFight characters keep none, so
    /// FollowPlayerWhenIdle does nothing for them.
    /// </summary>
    void SetFollowerGraphAuto()
    {
        if (hostileType == HostileType.CannotFight)
            return;
        followerGraph= Resources.Load<AINodeGraph>("Delusion_AI/default_follower_human");
    }

    /// <summary>
    /// Caches components, sets the door area mask, picks graphs, derives speeds and resets
    /// provocation. Respawn calls it again, but the start position and base speed are kept from the
    /// first run.
    /// </summary>
    void EnemyAssignments()
    {
        if (DelusionManager.Instance != null)
        {
            player = DelusionManager.Instance.GetPlayer(); 
        }

        //data
        if (!hasBeenInitialized) enemyStartPos = this.transform.position;
        // With no spawner assigned, the object must have a parent that carries the EnemySpawner.
        if (mySpawner == null)
        {
            mySpawner = transform.parent.GetComponent<EnemySpawner>();
        }

        //assign the nav meshed agent
        agent = GetComponent<NavMeshAgent>();
        // Sets or clears the bit for the Door area index in the agent's mask. If that index were
        // 3, for instance, the bit value would be 8. Agents without the bit never path through
        // doors.
        if (canOpenDoors) {
            agent.areaMask |= 1 << NavMesh.GetAreaFromName("Door");
        } else {
            agent.areaMask &= ~(1 << NavMesh.GetAreaFromName("Door"));
        }

        combat = GetComponent<EnemyCombat>();

        myStats = GetComponent<EnemyStats>();
        myAnim = GetComponent<EnemyAnimator>();
        myAnim.Initialize();
        // Always replaces any inspector value with the first detector found in children.
        myDetector = GetComponentInChildren<EnemyDetector>();

        // Has no effect if the enemy is already patrolling, since CombatMode returns early for the
        // current mode.
        CombatMode(CombatModes.Patrolling);
        currentPath = new NavMeshPath();

        // An assigned graph wins; otherwise a default is chosen from the enemy's setup.
        if (graph != null)
        {
            SetGraph(graph);
        }
        else
        {
            SetGraphAuto();
        }

        if (followerGraph == null)
        {
            SetFollowerGraphAuto();
        }


        // Starts the graph loop here only if the component is already running. Otherwise OnEnable
        // starts it.
        if (isActiveAndEnabled && ongoingAIUpdate == null) {
            ongoingAIUpdate = StartCoroutine(AIUpdate());
        }

        //mesh
        if (myCollider == null)
        {
            myCollider = GetComponentInChildren<CapsuleCollider>();
        }

        //misc
        isFacingTarget = false;
        // baseSpeed is read only on the first run. After that the cached value is reused, because
        // EnemySpeedCalculation has changed agent.speed.
        if(baseSpeed == null)
            baseSpeed = agent.speed;
        enemyRunSpeed = baseSpeed.Value;
        enemyRunSpeedDefault = baseSpeed.Value;
        // For example, a base speed of 6 with a walkMultiplier of 2 gives a walk speed of 3, while
        // the run speed stays at 6.
        enemyWalkSpeed = baseSpeed.Value / patrolData.walkMultiplier;
        movementStopped = false;
        attackedByPlayer = false;

        if (mySpawner == null)
        {
            Debug.LogError(gameObject.name + "Is missing an EnemySpawner.");
        }
        if (myDetector == null)
        {
            Debug.LogError(gameObject.name + "Is missing an EnemyDetector.");
        }
        if (myAudio == null)
        {
            Debug.LogError(gameObject.name + "Is missing an EnemyAudio.");
        }
        // Overwrites whatever view mask patrolData had with the IgnoreRaycast layer on every
        // initialization.
        patrolData.viewLayerMask = LayerMask.GetMask("IgnoreRaycast");

        hasBeenProvoked = false;

        // Called after the provocation flag is reset, so dialogue visibility reflects the restored
        // state.
        SetDialogueObject();
        hasBeenInitialized = true;
    }

    /// <summary>
    /// Logs only for objects whose name contains the substring checked below, so debug output can
    /// be enabled per object by naming it.
    /// </summary>
    public void AIDebugMessage(string message)
    {
        if (gameObject.name.Contains("ebug"))
        {
            Debug.Log("[AI DEBUG]" + gameObject.name + ": " + message);
        }
    }

    /// <summary>
    /// Provocation hides the dialogue object and makes a non-Aggressive NPC hostile to a player
    /// whose faction is neutral to it.
    /// </summary>
    public void Provoke()
    {
        hasBeenProvoked = true;
        SetDialogueObject();
    }

    /// <summary>
    /// Checks run in order: always-friendly gives CannotFight; being attacked by the player gives
    /// Aggressive unless charmed; charm gives Passive. After that, the regions singleton decides if
    /// it exists, and hostileType is returned only when it doesn't.
    /// </summary>
    public HostileType IsHostileToPlayer()
    {
        if (alwaysFriendlyToPlayer)
        {
            return HostileType.CannotFight;
        }

        if (attackedByPlayer == true && !IsCharmed())
        {
            return HostileType.Aggressive;
        }

        if (IsCharmed())
        {
            return HostileType.Passive;
        }

        DelusionRegions regionsMono = MonoSingleton<DelusionRegions>.Instance;
        // Aggressive when the player isn't disguised as myFaction and either the faction is the
        // player's enemy, or it isn't a friend and the default check passes. For an Aggressive
        // type the default check is the faction's default hostility; for any other type it is
        // hasBeenProvoked. Everything else is Passive.
        if (regionsMono != null)
        {
            //is the player not disguised as this faction?
            //check if this faction is an enemy to the player
            if (!regionsMono.PlayerIsDisguisedAsFaction(myFaction) && (regionsMono.CheckPlayerIsEnemy(myFaction) || (!regionsMono.CheckPlayerIsFriend(myFaction) && (hostileType == HostileType.Aggressive ? regionsMono.isHostileToPlayerByDefault(myFaction) : hasBeenProvoked))))
            {
                return HostileType.Aggressive;
            }

            return HostileType.Passive;
        }

        return hostileType;
    }


    bool FactionAllianceCheck(string factionString, string buffString)
    {
        return false;
    }

    /// <summary>
    /// Freezes movement and halts the graph loop; FinishedTalking starts a new loop.
    /// </summary>
    internal void StartedTalking()
    {
        isSpeakingToPlayer = true;
        movementStopped = true;
        StopCoroutine(ongoingAIUpdate);
        Debug.Log(gameObject.name + " stopped AI Update");
        Debug.Log("Started Talking");
    }

    /// <summary>
    /// Re-copies the assigned graph so it starts from fresh state, then starts a new AIUpdate,
    /// which initializes that copy again.
    /// </summary>
    public override void Restart()
    {
        CombatMode(CombatModes.Patrolling);
        if (ongoingAIUpdate != null) {
            StopCoroutine(ongoingAIUpdate);
        }
        Debug.Log(gameObject.name + " stopped AI Update");
        if (graph != null) SetGraph(graph);
        ongoingAIUpdate = StartCoroutine(AIUpdate());
    }

    Coroutine ongoingAIUpdate;
    /// <summary>
    /// Starts a new AIUpdate and clears the movement freeze set by StartedTalking.
    /// </summary>
    internal void FinishedTalking()
    {
        isSpeakingToPlayer = false;
        movementStopped = false;
        ongoingAIUpdate = StartCoroutine(AIUpdate());
        Debug.Log("Stopped Talking");
    }

    /// <summary>
    /// FinishedTalking runs first to restart the AI. The switch to Aggressive is ignored for
    /// characters whose default is CannotFight.
    /// </summary>
    public void AggroFromDialogue()
    {
        FinishedTalking();

        alwaysFriendlyToPlayer = false;
        ChangeHostileType(HostileType.Aggressive);
    }

    /// <summary>
    /// Characters whose Awake-time hostility was CannotFight can never be made hostile or changed.
    /// </summary>
    public void ChangeHostileType(HostileType newHostileType)
    {
        if (defaultHostileType == HostileType.CannotFight)
            return;
        hostileType = newHostileType;
    }

    /// <summary>
    /// Setting the current mode again has no effect. Any mode other than InCombat restores the
    /// default hostility and releases facing control.
    /// </summary>
    public void CombatMode(CombatModes newMode)
    {
        if (combatMode == newMode)
            return;

        combatMode = newMode;

        CalculateHolsterByWeaponType(newMode);
        
        if(combatMode != CombatModes.InCombat)
        {
            ChangeHostileType(defaultHostileType);
            isFacingTarget = false;
        }

        SetDialogueObject();
    }

    /// <summary>
    /// Applies only to Melee_NeedsUnholster, and the holster animation works as a toggle. It draws
    /// the weapon when entering combat with no ranged attack and the weapon put away, and puts it
    /// away when leaving combat with it drawn. Ranged users keep it put away when entering combat.
    /// </summary>
    void CalculateHolsterByWeaponType(CombatModes newMode)
    {
        if (meleeAttacks != MeleeAttacks.Melee_NeedsUnholster) { return; }

        AIDebugMessage("Holstering called.");

        if (rangedAttacks == RangedAttacks.Ranged_None && !myAnim.weaponIsOut && newMode == CombatModes.InCombat)
        {
            myAnim.ActivateHolsterAnim();
        }else if (newMode != CombatModes.InCombat && myAnim.weaponIsOut == true)
        {
            myAnim.ActivateHolsterAnim();
        }
    }
        /// <summary>
        /// The dialogue object is shown only when the NPC can speak, isn't in combat and hasn't
        /// been provoked. The faction check below then sets the tag.
        /// </summary>
        void SetDialogueObject()
    {
        if (npcDialogueObj == null)
        {
            return;
        }

        if (canSpeakToPlayer)
        {
            if (combatMode == CombatModes.InCombat || hasBeenProvoked)
            {
                npcDialogueObj.SetActive(false);
            }
            else
            {
                npcDialogueObj.SetActive(true);
            }
        }
        else
        {
            npcDialogueObj.SetActive(false);
        }

        SetDialogueByFaction();
    }

    /// <summary>
    /// Only the RayTrigTalk tag marks the object as talkable, so a hostile NPC's dialogue object is
    /// untagged even while active.
    /// </summary>
    void SetDialogueByFaction()
    {
        //if faction is at war with may
        if (IsHostileToPlayer() == HostileType.Aggressive)
        {
            npcDialogueObj.tag = "Untagged";
        }
        else
        {
            npcDialogueObj.tag = "RayTrigTalk";
        }
    }

    public CombatModes ReturnInCombat()
    {
        return combatMode;
    }

    Coroutine ongoingSlowUpdate;

    bool wasPerformingAction = false;
    /// <summary>
    /// Watches for isPerformingAction turning false to raise onBecomesIdle, unless the enemy is
    /// helpless. It then applies movementStopped to the agent, handles door links, facing and
    /// speed.
    /// </summary>
    void Update()
    {
        if (combat.isPerformingAction != wasPerformingAction) {
            wasPerformingAction = combat.isPerformingAction;
            if (!wasPerformingAction && !myAnim.IsHelpless()) {
                onBecomesIdle?.Invoke();
            }
        }
        if (agent.isOnNavMesh) {
            //making the agent stop moving
            if (movementStopped == true || myStats.enemyIsDying == true) {
                agent.isStopped = true;
            }
            else {
                agent.isStopped = false;
            }

            // Auto traversal is turned off whenever the agent isn't on a link, so links are
            // crossed only by TraverseDoor; the traversingDoor flag stops a second crossing from
            // starting.
            if (agent.isOnOffMeshLink) {
                if (canOpenDoors && !traversingDoor) {
                    StartCoroutine(TraverseDoor());
                }
            } else {
                agent.autoTraverseOffMeshLink = false;
            }
        }

        //if they die, they can't do anything anymore
        if (myStats.enemyIsDying == true)
        {
            return;
        }

        //make sure the enemy always faces their target, no matter what
        if (isFacingTarget) {
            FaceTargetLogic();
        } else if (!traversingDoor) {
            agent.updateRotation = true;
        }
        EnemySpeedCalculation();
    }
    /// <summary>
    /// Both follow switches wait until the enemy is idle, so a graph swap never cuts off an attack
    /// in progress.
    /// </summary>
    public void FollowPlayer()
    {
        StartCoroutine(FollowPlayerWhenIdle());
    }

    public void FollowPlayerStop()
    {
        StartCoroutine(StopFollowingWhenIdle());
    }

    /// <summary>
    /// Only acts when a graph is set, restoring the default follow type and the graph that was in
    /// use before following.
    /// </summary>
    IEnumerator StopFollowingWhenIdle()
    {
        yield return new WaitUntil(IsIdle);
        if (graph != null)
        {
            followType = defaultFollowType;
            if (nonFollowerGraph != null)
            {
                SetGraph(nonFollowerGraph);
            }
            Restart();
        }
    }

    /// <summary>
    /// Stores the current graph so it can be restored later, then runs the follower graph from a
    /// fresh copy.
    /// </summary>
    IEnumerator FollowPlayerWhenIdle()
    {
        yield return new WaitUntil(IsIdle);

        if(followerGraph != null)
        {
            nonFollowerGraph = graph;
            followType = FollowType.PlayerOnly;
            SetGraph(followerGraph);
            Restart();
        }
    }

    /// <summary>
    /// While TraverseDoor moves the transform itself, agent.speed stands in for the actual speed;
    /// otherwise the agent's desired velocity is used.
    /// </summary>
    public float CurrentSpeed()
    {
        return traversingDoor ? agent.speed : agent.desiredVelocity.magnitude;
    }

    public override bool IsBlockedByDoor()
    {
        return agent.nextOffMeshLinkData.valid || agent.currentOffMeshLinkData.valid;
    }

    bool traversingDoor = false;
    /// <summary>
    /// Crosses a door link by moving the transform itself, with updatePosition off so the agent
    /// doesn't fight it. First it walks to the link start to within 0.1, then opens the door if it
    /// can, then walks to the end to within 0.02. Heading is fixed at the start of each phase. Link
    /// points are raised by baseOffset to match the transform height.
    /// </summary>
    IEnumerator TraverseDoor() {
        agent.updateRotation = false;
        Vector3 offMeshLinkStart = agent.currentOffMeshLinkData.startPos + Vector3.up * agent.baseOffset;
        Vector3 offMeshLinkEnd = agent.currentOffMeshLinkData.endPos + Vector3.up * agent.baseOffset;
        traversingDoor = true;
        Vector3 startPosition = agent.nextPosition;
        agent.updatePosition = false;
        while((transform.position - offMeshLinkStart).magnitude > 0.1f) {
            Vector3 heading = (offMeshLinkStart - startPosition).normalized;
            transform.position = Vector3.MoveTowards(transform.position, offMeshLinkStart, agent.speed * Time.deltaTime);
            transform.rotation = Quaternion.LookRotation(heading, Vector3.up);
            yield return null;
        }
        // A link with no OffMeshLink component has no door to open, so the link is completed from
        // the start point and control goes back to the agent.
        if (agent.currentOffMeshLinkData.offMeshLink == null) {
            traversingDoor = false;
            agent.updateRotation = true;
            agent.nextPosition = transform.position;
            agent.updatePosition = true;
            agent.CompleteOffMeshLink();
            yield break;
        }
        // Unlocks a locked DoorsUltimate and otherwise opens it. If there is none, a closed
        // DoorsDelusion under the link's parent is opened instead.
        DoorsUltimate door = agent.currentOffMeshLinkData.offMeshLink.GetComponentInParent<DoorsUltimate>();
        if (door != null && door.CanBeOpenedByEnemy()) {
            if (door.GetSt8() == DoorState.locked) {
                door.UnlockDoor(true, false);
            } else {
                door.OpenDoor(transform, false);
            }
        } else {
            DoorsDelusion doorsDelusion = agent.currentOffMeshLinkData.offMeshLink.transform.parent.GetComponentInChildren<DoorsDelusion>();
            if (doorsDelusion != null && doorsDelusion.IsClosed()) {
                doorsDelusion.OpenDoor(transform);
            }
        }

        // Reset so that the second phase's heading runs from where the first phase ended toward
        // the link end.
        startPosition = agent.nextPosition;
        while ((transform.position - offMeshLinkEnd).magnitude > 0.02f) {
            Vector3 heading = (offMeshLinkEnd - startPosition).normalized;
            transform.position = Vector3.MoveTowards(transform.position, offMeshLinkEnd, agent.speed * Time.deltaTime);
            transform.rotation = Quaternion.LookRotation(heading, Vector3.up);
            if ((transform.position - offMeshLinkEnd).magnitude < 0.02f) {
                break;
            }
            yield return null;
        }
        // Syncs the agent's simulated position to the transform before handing position and
        // rotation back; otherwise the agent would snap back to where it last was.
        traversingDoor = false;
        agent.updateRotation = true;
        agent.nextPosition = transform.position;
        agent.updatePosition = true;
        agent.CompleteOffMeshLink();
    }

    /// <summary>
    /// Runs until the component is disabled, with no work of its own beyond re-targeting the follow
    /// target.
    /// </summary>
    IEnumerator SlowUpdate() {
        while (true) {
            yield return new WaitForSeconds(enemyUpdateTime);
            DoSlowUpdate();
        }
    }

    void DoSlowUpdate()
    {
        TrackFollowTarget();
    }

    /// <summary>
    /// Snaps the target's position to the NavMesh within 5 units. If no point is found, or movement
    /// is stopped, the current path is kept.
    /// </summary>
    void TrackFollowTarget() {
        if(followTarget != null && !movementStopped) {
            if(NavMesh.SamplePosition(followTarget.position, out NavMeshHit hit, 5f, NavMesh.AllAreas)) {
                movementStopped = false;
                SetDestination(hit.position);
            }
        }
    }

    /// <summary>
    /// NavMeshAgent.CalculatePath fills currentPath right away, but the agent doesn't take the path
    /// until HandleCalculatedPath runs on a later graph tick. A new destination therefore takes
    /// effect up to updateTime later.
    /// </summary>
    void SetDestination(Vector3 pos) {
        if (!agent.isOnNavMesh) {
            return;
        }
        agent.CalculatePath(pos, currentPath);
        needsPathAssignment = true;
    }

    /// <summary>
    /// Complete and partial paths are applied and clear the pending flag. An invalid path stays
    /// pending and is re-checked each tick until another SetDestination overwrites it.
    /// </summary>
    void HandleCalculatedPath() {
        if (!agent.isOnNavMesh) {
            return;
        }
        if (!agent.pathPending && needsPathAssignment)
        {
            switch(currentPath.status)
            {
                case NavMeshPathStatus.PathComplete:
                case NavMeshPathStatus.PathPartial:
                    agent.SetPath(currentPath);
                    agent.isStopped = false;
                    needsPathAssignment = false;
                    break;
                case NavMeshPathStatus.PathInvalid:
                    break;
            }
        }
    }
    /// <summary>
    /// Passes a fixed 15 to ApplyBuff and plays the buff effect.
    /// </summary>
    public void Spell_ApplyBuff()
    {
        myStats.ApplyBuff(15);
        myAnim.ActivateSpellEffect(EnemyCombat.SpellType.Buff, myAnim.spellBuffFX);
    }

    public void Spell_ApplyHeal(int amount)
    {
        myStats.ApplyHeal(amount);
        // The heal reuses the buff effect object, shown with the Heal spell type.
        myAnim.ActivateSpellEffect(EnemyCombat.SpellType.Heal, myAnim.spellBuffFX);
    }

    /// <summary>
    /// A parry drains all stamina before the parry animation plays.
    /// </summary>
    internal void AttackParried()
    {
        myStats.currentStamina = 0f;
        myAnim.ActivateParry();
    }

    /// <summary>
    /// Near means closer than a quarter of the detector sphere radius. With a radius of 20, for
    /// example, a target at 4.9 is near and one at 5 isn't.
    /// </summary>
    public bool IsNearToTarget(GameObject targetToCheck)
    {
        float dist = CalculateDistance(targetToCheck);
        float nearDistance = CalculateNearDistance(); 

        if (dist < nearDistance)
        {
            //they are close to their target, return true
            return true;
        }

        return false; //they are not close to their target, return false
    }

    public float CalculateDistance(GameObject targetToCheck)
    {
        float dist = Vector3.Distance((targetToCheck).transform.position, transform.position);
        return dist;
    }

    public float CalculateNearDistance()
    {
        float nearDistance = myDetector.sphereCollider.radius/4;
        return nearDistance;
    }

    /// <summary>
    /// Half the detector radius, so a radius of 20 gives a far distance of 10.
    /// </summary>
    public float CalculateFarDistance()
    {
        float farDistance = myDetector.sphereCollider.radius / 2;
        return farDistance;
    }

    /// <summary>
    /// Stores a direction once and hands rotation to FaceTargetLogic. A moving transform is tracked
    /// again only through targetEnemyObj.
    /// </summary>
    private void FaceTarget(Transform targetPos)
    {
        Vector3 pos = (targetPos.position - transform.position).normalized;
        faceTargetDirection = pos;

        isFacingTarget = true;        
    }

    private void FaceTarget(Vector3 targetPos)
    {
        Vector3 pos = (targetPos - transform.position).normalized;
        faceTargetDirection = pos;

        isFacingTarget = true;
    }

    Vector3 faceTargetDirection;
    bool isFacingTarget;

    /// <summary>
    /// Update calls this only while isFacingTarget is set, so the agent keeps control of rotation
    /// only while running and not performing an action.
    /// </summary>
    void FaceTargetLogic() {
        //should only control enemy rotation if the enemy is not attacking, only if they are walking towards someone, or navigating somewhere
        if ((isFacingTarget && !isRunning) || combat.isPerformingAction) {
            agent.updateRotation = false;
        } else {
            agent.updateRotation = true;
        }

        if (isFacingTarget == true)
        {
            //sometimes the enemy forgets their targetEnemyObj
            if (combat.isBlocking || isRunning == false || combat.isAimingRanged)
            {
                
                if (targetEnemyObj)
                {
                    faceTargetDirection = (targetEnemyObj.transform.position - transform.position).normalized;
                }
            }
            
            

            //face rotation while moving
            if ((isRunning == false && combat.isPerformingAction == false) || (combat.isAimingRanged || myAnim.isHolstering))
            {
				// The Y component is dropped so only yaw changes. The turn rate is 3 when
				// blocking, 2.5 when aiming, and 8 otherwise; at 60 fps, blocking gives each
				// frame's Slerp about 0.05.
				Quaternion lookRotation = Quaternion.LookRotation(new Vector3(faceTargetDirection.x, 0, faceTargetDirection.z));
				transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * (combat.isBlocking ? blockTurningSpeed : (combat.isAimingRanged ? rangedAttackTurningSpeed : 8)));
            }
        }
    }

    /// <summary>
    /// Walking or slowing forces a walk. In combat the enemy runs unless blocking, and with a
    /// follow target it runs only until it is near. Following a friend, it runs until near.
    /// Patrolling always walks.
    /// </summary>
    public bool CombatantIsRunning()
    {
        if (movementSlowed == true || walking == true)
        {
            return false;
        }
        else if (combatMode == CombatModes.InCombat)
        {
            if (followTarget)
            {
                return !IsNearToTarget(followTarget.gameObject) && !combat.isBlocking;
            }
            else
            {
                return !combat.isBlocking;
            }
        }else if (combatMode == CombatModes.FollowingFriend && followTarget != null)
        {
            //they are following a friend
            return !IsNearToTarget(followTarget.gameObject);
        }
        else
        {
            return false;
        }
    }
    
    // The follower's matched speed before any slow, which is applied to agent.speed every frame.
    float followSpeed;

    //handle speed and related animations
    void EnemySpeedCalculation() 
    {
        isRunning = CombatantIsRunning();
        if (isRunning == true)
        {
            if (combatMode == CombatModes.FollowingFriend)
            {
                // Only the player as follow target sets a speed here. When a friend other than the
                // player is followed, agent.speed keeps the value set in an earlier frame.
                if (followTarget == DelusionManager.Instance.GetPlayer().transform)
                {
                    // Beyond 8 units from the player, speed becomes the larger of 1.25 times the
                    // player's move speed and the normal run speed, so a follower can catch up.
                    // Within range it keeps the last speed matched, never below the run speed.
                    if (agent.remainingDistance > 8)
                    {
                        //matching player speed
                        followSpeed = Mathf.Max(DelusionManager.Instance.GetPlayer().GetComponent<PlayerMove>().moveSpeed * 1.25f, enemyRunSpeed);
                    }
                    agent.speed = Mathf.Max(followSpeed, enemyRunSpeed);
                }
            }
            else
            {
                agent.speed = enemyRunSpeed;
            }

            //isRunning
            myAnim.animator.SetBool("enemyIsHostile", true);
        }
        else
        {
            agent.speed = enemyWalkSpeed;

            //isRunning
            myAnim.animator.SetBool("enemyIsHostile", false);
        }

        // Scales the speed just chosen. For example, a run speed of 6 with a speedMultiplier of
        // 0.5 gives 3.
        if (myStats.isSlowed > 0)
        {
            agent.speed = agent.speed * myStats.speedMultiplier;
        }

        //don't allow following follower to go above the normal speed
        if (combatMode == CombatModes.FollowingFriend)
        {
            if (agent.velocity.magnitude > agent.speed)
            {
                agent.velocity = Vector3.ClampMagnitude(agent.velocity, agent.speed);
            }
        }

        EnemyWalkSounds();
    }

    /// <summary>
    /// Footstep audio plays whenever the current speed is above 0.1.
    /// </summary>
    void EnemyWalkSounds()
    {
        if (CurrentSpeed() > 0.1)
        {
            myAudio.ToggleConstantAudio(true, true);
        }
        else
        {
            myAudio.ToggleConstantAudio(false, true);
        }
    }

    /// <summary>
    /// A destroyed Unity object compares equal to null, so a call on one returns here.
    /// Re-initializing keeps the first start position and base speed, then warps home and patrols.
    /// </summary>
    public void Respawn()
    {
        if(this == null)
        {
            return;
        }
        EnemyAssignments();
        agent.Warp(enemyStartPos);

        CombatMode(CombatModes.Patrolling);
    }

    /// <summary>
    /// Only reports to the spawner, passing on whether the player made the kill.
    /// </summary>
    public void OnDeath(bool killedByPlayer)
    {
        if (mySpawner != null)
        {
            mySpawner.EnemyKilled(killedByPlayer);
        }
    }

    /// <summary>
    /// Exits the old instance, then copies the asset so each enemy holds its own graph state even
    /// when several share one asset. The copy is bound to this agent before Initialize.
    /// </summary>
    public override void SetGraph(AINodeGraph graph)
    {
        if (graphInstance != null)
        {
            graphInstance.Exit();
        }
        this.graph = graph;
        graphInstance = (AINodeGraph)graph.Copy();
        graphInstance.agent = this;
        graphInstance.Initialize();
    }
    public override AINodeGraph GetGraphInstance()
    {
        return graphInstance;
    }
    /// <summary>
    /// Requires a graph instance; CannotFight characters with no graph have none.
    /// </summary>
    public override AIState GetCurrentState()
    {
        return graphInstance.currentState;
    }
    public override Transform[] GetPatrolRoute()
    {
        return patrolPoints;
    }

    
    public override Dictionary<Agent, KnownAgentData> GetKnownAgents()
    {
        return knownAgents;
    }

    public override float BonusAggression()
    {
        return bonusAggression;
    }

    /// <summary>
    /// Ignores null or inactive agents. Merging keeps the lower indirection level, adds the
    /// aggression and resets the forget timer. For example, a known entry with level 2 and
    /// aggression 1.5, notified with level 1 and aggression 0.5, becomes level 1 and aggression 2.
    /// </summary>
    public override void NotifyAgent(Agent other, int indirectionLevel = 0, float aggression = 0)
    {
        if (other != null && other.IsActive())
        {
            if(other as PlayerAgent && aggression > 0)
            {
                attackedByPlayer = true;
            }
            int currentIndirectionLevel = int.MaxValue;
            float currentAggression = 0f;
            if (knownAgents.ContainsKey(other))
            {
                currentIndirectionLevel = knownAgents[other].indirectionLevel;
                currentAggression = knownAgents[other].aggression;
            }
            var data = new KnownAgentData() { 
                indirectionLevel = Mathf.Min(indirectionLevel, currentIndirectionLevel), 
                remainingTime = agentForgetTime,
                aggression = currentAggression + aggression
            };
            knownAgents[other] = data;
        }
    }

    public override bool CheckLineOfSight(GameObject target)
    {
        return myDetector.LineOfSightCheck(target);
    }

    /// <summary>
    /// Enemy controllers of the Player faction follow this enemy's stance toward the player, and
    /// other controllers are judged by the detector. The player itself must be non-aggressive and
    /// unprovoked, and any other agent counts as unfriendly.
    /// </summary>
    public override bool IsFriendly(Agent other)
    {
        EnemyController controller = other as EnemyController;
        if(controller != null)
        {
            if(controller.myFaction == Factions.Player)
            {
                return IsHostileToPlayer() != HostileType.Aggressive;
            }
            return !myDetector.CheckControllerIsEnemy(controller);
        }
        return other as PlayerAgent != null ? IsHostileToPlayer() != HostileType.Aggressive && !hasBeenProvoked: false;
    }

    /// <summary>
    /// Fills agents with the detected hostiles first and then the friendlies, returning their
    /// total, so the array must hold both counts.
    /// </summary>
    public override int FindAgents(float radius, ref GameObject[] agents)
    {
        myDetector.enemyCombatantsDetected.CopyTo(agents, 0);
        myDetector.friendlyCombatants.CopyTo(agents, myDetector.enemyCombatantsDetected.Count);
        return myDetector.enemyCombatantsDetected.Count + myDetector.friendlyCombatants.Count;
    }

    /// <summary>
    /// Forwards the message to the running graph copy.
    /// </summary>
    public override void NotifyMessage(Message.Type type, TransitionData data)
    {
        graphInstance.ReceiveMessage(type, data);
    }

    public void PlayerEnteredMeleeRange()
    {
        Debug.Log("go");

        if (graphInstance != null) graphInstance.Resume();
    }

    /// <summary>
    /// Does nothing while helpless, or when no NavMesh point lies within 5 units. followTarget is
    /// left as it is, so an existing follow target replaces this destination at the next
    /// SlowUpdate.
    /// </summary>
    public override void Go(Vector3 point, float stoppingDistance = 0)
    {
        if (myAnim.IsHelpless())
            return;
        if (NavMesh.SamplePosition(point, out NavMeshHit hit, 5f, NavMesh.AllAreas))
        {
            
            agent.stoppingDistance = stoppingDistance;
            
            this.movementStopped = false;
            SetDestination(hit.position);
        }

    }

    /// <summary>
    /// Snaps to the NavMesh first, then re-paths to any follow target at once rather than waiting
    /// for SlowUpdate.
    /// </summary>
    public override void Warp(Vector3 point)
    {
        if (NavMesh.SamplePosition(point, out NavMeshHit hit, 5f, NavMesh.AllAreas)) {
            agent.Warp(hit.position);
            TrackFollowTarget();
        }
    }

    public void PlayerUse()
    {
        NPCBase npc = GetComponentInChildren<NPCBase>();

        if (npc != null)
        {
            npc.PlayerUse();
        }
    }

    /// <summary>
    /// Only records the target, and movement starts at the next SlowUpdate. Repeating the same
    /// target refreshes facing and movementStopped but keeps the earlier stopping distance.
    /// </summary>
    public override void Follow(Transform target, float stoppingDistance = 0, bool setAsEnemy = false)
    {
        if (myAnim.IsHelpless())
            return;
        if (setAsEnemy)
        {
            targetEnemyObj = target.gameObject;
        }

        if(combatMode == CombatModes.InCombat)
        {
            FaceTarget(target);
        }
        movementStopped = false;
        if (target == followTarget)
            return;
        agent.stoppingDistance = stoppingDistance;
        followTarget = target;

    }

    /// <summary>
    /// Clearing the target stops SlowUpdate from re-pathing, and the stop flag halts the agent in
    /// Update.
    /// </summary>
    public override void StopFollowing()
    {
        followTarget = null;
        movementStopped = true;
    }

    public override void Look(Vector3 point)
    {
        FaceTarget(point);
    }

    public override void Stop()
    {
        movementStopped = true;
    }

    /// <summary>
    /// Off the NavMesh or with the agent disabled this counts as not arrived. A stopped agent
    /// always counts as arrived, and Approximately catches a remaining distance equal to the
    /// stopping distance.
    /// </summary>
    public override bool ArrivedOrStopped()
    {
        if (!agent.isOnNavMesh || !agent.isActiveAndEnabled) {
            return false;
        }
        return agent.remainingDistance < agent.stoppingDistance || Mathf.Approximately(agent.remainingDistance, agent.stoppingDistance) || agent.isStopped;
    }

    public override void SetAnimatorTrigger(string name)
    {
        myAnim.animator.SetTrigger(name);
    }

    /// <summary>
    /// The random start delay spreads out the ticks of different enemies. Between ticks the
    /// remaining time counts down by frame time; a tick runs when it reaches zero or when the graph
    /// asks to resume.
    /// </summary>
    IEnumerator AIUpdate()
    {
        // An NPC that cannot fight may have no graph; it then stands still.
        if (graphInstance == null) yield break;
        graphInstance.Initialize();
        float remainingTime = 0;

        yield return new WaitForSeconds(Random.Range(0f, updateTime));
        while (true)
        {
            remainingTime -= Time.deltaTime;
            if (remainingTime <= 0 || graphInstance.NeedsToResume())
            {
                graphInstance.AIUpdate(updateTime);
                remainingTime = updateTime;
                // Known agents are copied to a list first, because the loop writes back or removes
                // entries.
                agentsToProcess.Clear();
                foreach (Agent agent in knownAgents.Keys)
                {
                    agentsToProcess.Add(agent);
                }
                foreach (Agent agent in agentsToProcess)
                {
                   // A destroyed Unity object compares equal to null, so its entry is simply
                   // queued for removal.
                   if(agent == null)
                    {
                        //weird. Just remove them
                        agentsToDelete.Add(agent);
                        continue;
                    }
                   var data = knownAgents[agent];
                    // Memory fades only while idle, so agents aren't forgotten in the middle of a
                    // fight.
                    if (IsIdle())
                    {
                        data.remainingTime -= updateTime;
                    }
                    if(data.aggression > 0)
                    {
                        // With updateTime at 0.5, each tick keeps three quarters of the
                        // aggression: for example, 2 becomes 1.5, then 1.125.
                        data.aggression = Mathf.Lerp(data.aggression, 0, updateTime * 0.5f);
                    }
                    if (data.remainingTime < 0 || !agent.gameObject.activeInHierarchy)
                    {
                        agentsToDelete.Add(agent);
                    }
                    else
                    {
                        knownAgents[agent] = data;
                    }
                }
                for(int i = 0; i < agentsToDelete.Count; i++)
                {
                    knownAgents.Remove(agentsToDelete[i]);
                }
                agentsToDelete.Clear();

                // Paths calculated since the last tick are applied at the end of it.
                HandleCalculatedPath();
            }
            yield return null;
        }
    }

    #region Set Objectives
    //trigging combat routines
    public override void ReadyMeleeAttack()
    {
        // Entering combat first lets CombatMode run its holster rule. The check below then draws
        // the weapon even for ranged users.
        if(combatMode != CombatModes.InCombat)
        {
            CombatMode(CombatModes.InCombat);
        }

        if (meleeAttacks == MeleeAttacks.Melee_NeedsUnholster)
        {
            if (!myAnim.weaponIsOut)
            {
                myAnim.ActivateHolsterAnim();
            }
        }
    }

    /// <summary>
    /// Switches to combat, draws the weapon if needed, faces and records the target, then starts
    /// the chosen attack; other attack types do nothing beyond that.
    /// </summary>
    public override void MeleeAttack(GameObject target, MeleeAttackType attackType)
    {
        if (combatMode != CombatModes.InCombat)
        {
            CombatMode(CombatModes.InCombat);
        }

        if(meleeAttacks == MeleeAttacks.Melee_NeedsUnholster)
        {
            if (!myAnim.weaponIsOut)
            {
                myAnim.ActivateHolsterAnim();
            }
        }
        FaceTarget(target.transform);
        targetEnemyObj = target;
        switch (attackType)
        {
            case MeleeAttackType.AttackOne:
				combat.AttackOne();
				break;
			case MeleeAttackType.AttackTwo:
				combat.AttackTwo();
				break;
            case MeleeAttackType.AttackOneTwo:
                combat.AttackOneTwo();
				break;
			case MeleeAttackType.StrongAttack:
				combat.AttackStrong();
				break;
			case MeleeAttackType.Taunt:
				combat.Taunt();
				break;
           default:
               break;
        }
    }

    /// <summary>
    /// Puts away a drawn melee weapon before the ranged attack and doesn't change combat mode.
    /// </summary>
    public override void RangedAttack(GameObject target)
    {
        if (meleeAttacks == MeleeAttacks.Melee_NeedsUnholster)
        {
            if (myAnim.weaponIsOut)
            {
                myAnim.ActivateHolsterAnim();
            }
        }
        FaceTarget(target.transform);
        targetEnemyObj = target;
        combat.RangedAttack();
    }

    /// <summary>
    /// Spells record a friendly target rather than targetEnemyObj, and only ready the spell.
    /// </summary>
    public override void UseBuff(GameObject target)
    {
        FaceTarget(target.transform);
        targetFriendObj = target;
        combat.ReadyBuffSpell();
    }

    public override void UseHeal(GameObject target)
    {
        FaceTarget(target.transform);
        targetFriendObj = target;
        combat.ReadyHealSpell();
    }
    #endregion

    #region Getters

    /// <summary>
    /// Idle means no combat action and not helpless. AIUpdate's forgetting and both follow switches
    /// wait on it.
    /// </summary>
    public override bool IsIdle()
    {
        return !combat._isPerformingAction && !myAnim.IsHelpless();
    }

    /// <summary>
    /// Disabled or dying enemies count as inactive, and NotifyAgent ignores such agents.
    /// </summary>
    public override bool IsActive()
    {
        if (!isActiveAndEnabled)
            return false;
        return !myStats.enemyIsDying;
    }

    public override float Radius()
    {
        return agent.radius;
    }

    /// <summary>
    /// The cast keeps the division in floating point: 30 of 120, for example, gives 0.25.
    /// </summary>
    public override float GetHPFraction()
    {
        return (float)myStats.currentHealth / myStats.maxHealth;
    }

    public override float GetStaminaFraction()
    {
        return (float)myStats.currentStamina / myStats.maxStamina;
    }

    public override void DrinkPotion()
    {
        combat.DrinkHealthPotion();
    }

    public override bool CanDrinkPotion()
    {
        return myStats.currentPotions > 0;
    }

    /// <summary>
    /// Blocking draws the weapon if needed and faces the target. Releasing the block keeps the
    /// existing target and facing.
    /// </summary>
    public override void SetBlocking(bool blocking, GameObject target)
    {
        if (blocking) {
            if (meleeAttacks == MeleeAttacks.Melee_NeedsUnholster) {
                if (!myAnim.weaponIsOut) {
                    myAnim.ActivateHolsterAnim();
                }
            }
            targetEnemyObj = target;
            FaceTarget(target.transform);
        }

        combat.isBlocking = blocking;
        myAnim.SetBlocking(blocking);
    }

    public override bool IsBlocking()
    {
        return combat.isBlocking;
    }

    /// <summary>
    /// A true value makes CombatantIsRunning return false, so the enemy walks in every mode.
    /// </summary>
    public override void SetWalking(bool value)
    {
        this.walking = value;
    }

    public override bool IsBuffed()
    {
        return myStats.isBuffed > 0;
    }

    public override void Wakeup() {
        combat.Wakeup();
    }

    /// <summary>
    /// Any positive charm count makes IsHostileToPlayer return Passive, even after the player has
    /// attacked.
    /// </summary>
    public override bool IsCharmed() {
        return myStats.isCharmed > 0;
    }
    #endregion
}
