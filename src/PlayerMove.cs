/*
 * Moves the player through a CharacterController each frame. Update runs movement or the dodge,
 * then gravity and sliding, stamina regen, a moving check and ground detection, and publishes the
 * results to the DelusionPlayerActions singleton. Jump, sprint and crouch arrive as DelusionInput
 * events, subscribed once in SetControls and removed in OnDestroy. While grounded, the last
 * position is tracked; after a fall, the time airborne feeds JustLanded, which plays impact
 * effects and may deal fall damage. Crouching resizes the controller, checks headroom before
 * standing, and tells PlayerLook to move the camera.
 */
using System.Collections;
using UnityEngine;

public class PlayerMove : MonoBehaviour
{
    /// <summary>
    /// Set by each Awake, so the last instance to wake is the one kept.
    /// </summary>
    public static PlayerMove instance;
    private Transform tr;
    public CharacterController controller;
    [Header("Player Move Stats")]
    public float speed = 8f;
    public float acceleration = 2f;
    public float sprintMultiplier = 1.5f;
    public float gravity = -18f;
    public float maxGravity = -60f;
    public float fallingAirControlLossFactor = 0.6f;
    public float maxJump = 30f;
    public float jumpHeight = 1.2f;
    public float dodgeForce = 25f;
    public float dodgeDecay = 6f;
    public float slideSmoothTime = 0.75f;
    public float maxSlideSpeed = 1;
    public float distanceUntilFallDamage = 30;

    public float enemyRepelSpeed = 2;
    private Vector3 groundSlope = Vector3.up;
    /// <summary>
    /// Preallocated buffers keep the NonAlloc physics queries from allocating each frame; hits
    /// beyond the buffer length are not reported.
    /// </summary>
    private RaycastHit[] raycastResults = new RaycastHit[4];
    private Collider[] enemyUnderCheckResults = new Collider[8];

    private float staminaCostCounter;
    /// <summary>
    /// Negative because it is passed directly to ChangeStamina as a delta.
    /// </summary>
    public int dodgeStaminaCost = -20;

    private float finalSpeed;
    /// <summary>
    /// A 0..1 ramp applied to speed. It grows while there is input and drops to 0 when there is
    /// none.
    /// </summary>
    private float accelerationModifier = 0;
    public float timeBeforeStaminaCost = 15;

    [Header("Crouch")]
    public bool isCrouched;
    private float controllerHeight;
    private Vector3 controllerCentre;
    public PlayerLook playerLook;
    /// <summary>
    /// Static, so every PlayerMove shares these values and the latest Awake sets them.
    /// </summary>
    private static Vector3 uncrouchTestOrigin;
    private static float uncrouchTestDist;
    private static float uncrouchTestRadius;
    /// <summary>
    /// Smoothed 0..1 crouch amount that feeds the "stealth" weapon animation float.
    /// </summary>
    private float crouchLerp;
    private float crouchLerpVel;
    private const float crouchLerpTime = 0.25f;
    private int playerLayerMask;
    private float slideSmoothTimer = 0;
    private bool HolsteredWpn = true;
    private float vertInput;
    private float horizInput;
    private float debugFlyInput;
    private Vector3 velocity;
    public bool isGrounded;
    public Vector3 moveDirection;
    private Vector3 lastPosition;
    public bool isMoving;
    public float moveSpeed;
    /// <summary>
    /// Horizontal movement factor: 1 on the ground, smaller while falling fast.
    /// </summary>
    public float fallDragFactor;
    public bool isSprinting;
    private bool previouslyWasGrounded;
    private float timeSpentFalling;
    /// <summary>
    /// Rewritten on every grounded frame, so on landing it holds the position of the last ground
    /// the player stood on.
    /// </summary>
    public Vector3 startFallPosition;
    private Vector3 dodgeVector;
    private Vector2 moveVector;
    private Vector2 moveVectorConstant;
    private DelusionInputAsset delusionControls;
    private bool hasBeenInitialized;
    private float DrainTime = 0;
    private bool isOnEnemy;

    [Header("Enemy Detection / Damage")]
    [Tooltip("Enemies 'detect' the player through the Damage trigger obj. we turn it off briefly when the player dies.")]
    public GameObject playerDamageObj;

    public RegionDetector regionTrigger;
    private Vector3 lastMandateOfGod;

    private void Awake()
    {
        tr = transform;
        instance = this;


        //movement
        delusionControls = new DelusionInputAsset();
        delusionControls.Player.Move.performed += ctx => moveVectorConstant = ctx.ReadValue<Vector2>();

        // The standing size is cached so CrouchReturn can restore it.
        controllerHeight = controller.height;
        controllerCentre = controller.center;

        // The cast sphere is the capsule radius minus the skin width. It starts one such radius
        // below the transform and travels half the standing height plus that radius. For example,
        // height 2, radius 0.5 and skin 0.08 give radius 0.42 and a 1.42 sweep that ends 1.0 above
        // the transform.
        uncrouchTestRadius = controller.radius - controller.skinWidth;
        uncrouchTestOrigin = new Vector3(0, -uncrouchTestRadius, 0);
        uncrouchTestDist = controllerHeight / 2 + uncrouchTestRadius;

        // Mask of every layer this object's layer collides with, used by the headroom cast.
        playerLayerMask = this.GetLayerMask();
    }

    private void Start()
    {
        // Outside debug mode the player is moved to the start point a frame later. In debug mode
        // the player stays put and only the region trigger is enabled.
        if (!MonoSingleton<DelusionManager>.Instance.debugMode)
        {
            StartCoroutine(DelayedSpawn());
        }
        else
        {
            regionTrigger.enabled = true;
        }

        // Retries subscription in case OnEnable ran before DelusionInput existed.
        if (!hasBeenInitialized)
        {
            SetControls();
        }
    }

    IEnumerator DelayedSpawn()
    {

        yield return 0;
        PlayerPositionAtStart();
        regionTrigger.enabled = true;
    }

    void PlayerPositionAtStart()
    {
        // The controller stays off while the transform is set and for 0.1 s after; Update returns
        // early during that time.
        controller.enabled = false;
        Transform startPos = MonoSingleton<DelusionPlayerActions>.Instance.GetPlayerStartingPos();
        tr.position = startPos.position;
        tr.rotation = startPos.rotation;
        StartCoroutine(DelayedMove());
    }

    IEnumerator DelayedMove()
    {
        yield return new WaitForSeconds(0.1f); // make sure coords have been properly set before re-enabling controller
        Debug.Log("[MOVEMENT ENABLED");
        // Clears dodge momentum and the fall timer so the placement is not treated as a dodge or a
        // long fall.
        NullifyPlayerMovement();
        controller.enabled = true;
        yield break;
    }


    void OnEnable()
    {
        if (!hasBeenInitialized) { SetControls(); }
    }

    private void SetControls()
    {
        // Returns without setting hasBeenInitialized when DelusionInput is missing, so Start or a
        // later OnEnable can try again; once the flag is set, the events are never subscribed
        // twice.
        if (MonoSingleton<DelusionInput>.Instance == null) { return; }
        hasBeenInitialized = true;
        delusionControls.Enable();
        dodgeVector = Vector3.zero;
        // First call comes after 60 s, then every 60 s until OnDisable cancels it.
        InvokeRepeating("VerySlowUpdate", 60f, 60f); // slow update for things that do not need constant calling, such as stamina threshold
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.Move += MovePlayer;
            MonoSingleton<DelusionInput>.Instance.Jump += Jump;
            MonoSingleton<DelusionInput>.Instance.Sprint += Sprint;
            MonoSingleton<DelusionInput>.Instance.Crouch += Crouch;
        }
        else { Debug.LogError("PlayerMove Cannot access DelusionInput because it is NULL."); }
    }
    void OnDisable()
    {
        delusionControls.Disable();
        CancelInvoke("VerySlowUpdate");
    }
    void OnDestroy()
    {
        Debug.Log("PlayerMove destroyed");
        if (MonoSingleton<DelusionInput>.Instance == null) { return; }
        MonoSingleton<DelusionInput>.Instance.Move -= MovePlayer;
        MonoSingleton<DelusionInput>.Instance.Jump -= Jump;
        MonoSingleton<DelusionInput>.Instance.Sprint -= Sprint;
        MonoSingleton<DelusionInput>.Instance.Crouch -= Crouch;
    }

    private void Update()
    {
        // The crouch blend runs before the disabled-controller return, so the animation still
        // settles while movement is frozen.
        crouchLerp = Mathf.SmoothDamp(crouchLerp, isCrouched ? 1f : 0f, ref crouchLerpVel, crouchLerpTime);
        GetComponent<PlayerAnimations>().SetWeaponFloat("stealth", crouchLerp);
        if (controller.enabled == false) { return; }
        Vector3 initialPosition = tr.position;
        // Order matters: the moves happen first so that GroundedCheck reads controller.isGrounded
        // from this frame's moves.
        MoveCalculation();
        if (MonoSingleton<DelusionManager>.Instance.noGravityCheat == false)
        {
            GravityCalculation();
        }
        MonoSingleton<DelusionStats>.Instance.CalulateRegen();
        CheckIsMoving();
        GroundedCheck();
        MonoSingleton<DelusionPlayerActions>.Instance.isGrounded = isGrounded;

        // A displacement above 30 units in one frame is undone. The controller is disabled, the
        // player is put back at the start-of-frame position plus 0.02 on each axis, and the
        // controller is re-enabled.
        float positionMagnitude = (initialPosition - tr.position).magnitude;
        if (positionMagnitude > 30)
        {
            Debug.Log("nightmare railing from hell");
            controller.enabled = false;
            tr.position = initialPosition + (Vector3.one * 0.02f);
            controller.enabled = true;
        }
    }

    void VerySlowUpdate()
    {
        ReduceStaminaThreshold();
    }

    void ReduceStaminaThreshold()
    {
        if (MonoSingleton<DelusionStats>.Instance != null)
        {
            if (MonoSingleton<DelusionStats>.Instance.characterStats != null)
            {
                // Lowers the stamina threshold by 2 on each call, but only when stats exist.
                MonoSingleton<DelusionStats>.Instance.ChangeStaminaThreshold(-2);
            }
        }
    }

    public void NullifyPlayerMovement()
    {
        dodgeVector = Vector3.zero;
        controller.Move(Vector3.zero);
        isGrounded = true;
        timeSpentFalling = 0;
    }

    public void TogglePlayerDamageTrig(bool isActive)
    {
        Debug.Log("[PlayerMove]: Damage Trig:" + isActive);
        // we turn off the small trigger obj that Enemies interact with
        // to prevent the player from 'pulling' enemies through
        // enemies will have to do an area-proximity check
        // instead just like the player does for them
        playerDamageObj.SetActive(isActive);
    }

    void CheckIsMoving()
    {
        // Compares local position with last frame's, so any change counts as moving, including
        // falling or being pushed.
        if (lastPosition != (tr.localPosition))
        { isMoving = true; }
        else { isMoving = false; }
        lastPosition = tr.localPosition;
    }

    private void MovePlayer()
    {
    }

    public void Crouch()
    {
        // Toggles based on DelusionPlayerActions.isCrouched. Standing up is silently refused when
        // headroom is blocked. The controller is re-enabled only if it was enabled on entry.
        var wasEnabled = controller.enabled;
        controller.enabled = false;
        var _isCrouched = MonoSingleton<DelusionPlayerActions>.Instance.isCrouched;

        if (!_isCrouched) // CROUCHING DOWN
        {
            CrouchDown();
        }
        else if (_isCrouched && HeadroomIsClear()) // STANDING UP
        {
            CrouchReturn();

        }
        if (wasEnabled)
        {
            controller.enabled = true;
        }
    }

    private void CrouchDown()
    {
        // Re-reads the standing size on every crouch, so whatever size the controller had while
        // standing is what gets restored.
        controllerHeight = controller.height;
        controllerCentre = controller.center;
        controller.height = 1f;
        // Height 1 with centre -0.5 spans -1 to 0 locally. For a standing capsule of height 2
        // centred at 0, the feet stay in place.
        controller.center = new Vector3(0f, -0.5f, 0f);

        // Both directions make the same call; PlayerLook reads the crouched flag set below on
        // later frames to pick its target.
        playerLook.Crouch();

        MonoSingleton<DelusionPlayerActions>.Instance.isCrouched = true;
    }
    private void CrouchReturn()
    {
        controller.height = controllerHeight;
        controller.center = controllerCentre;

        playerLook.Crouch();

        MonoSingleton<DelusionPlayerActions>.Instance.isCrouched = false;
    }

    /// <summary>
    /// Example: guile 0 gives 0.6, and guile 10 gives 0.6 + 1/4 = 0.85, which is the cap.
    /// </summary>
    private float CalculateCrouchMultiplier()
    {
        float crouchModValue = 0.6f;
        float guileModifierValue = MonoSingleton<DelusionStats>.Instance.characterStats.guile.GetValue(true) / 10;
        guileModifierValue /= 4;
        return Mathf.Clamp(crouchModValue + guileModifierValue, crouchModValue, 0.85f);
    }

    private bool HeadroomIsClear()
    {
        Vector3 checkPos = tr.position + uncrouchTestOrigin;
        Debug.DrawRay(checkPos, new Vector3(0, uncrouchTestDist, 0), Color.magenta);
        // Any hit on a collidable layer, with triggers excluded, blocks standing; the first hit's
        // name is logged.
        if (Physics.SphereCastNonAlloc(checkPos, uncrouchTestRadius, Vector3.up, raycastResults, uncrouchTestDist, playerLayerMask, QueryTriggerInteraction.Ignore) > 0)
        {
            Debug.Log("Head is obstructed by" + raycastResults[0].collider.name);
            return false;
        }
        else { return true; }
    }

    private void Jump()
    {
        // isOnEnemy also blocks jumping while standing on an enemy.
        if (!isGrounded || controller.enabled == false || isOnEnemy) { return; }

        // Agility scales jump height: agility 0 gives a factor of 1, agility 50 gives 2.
        float improvedJumpAccessor = MonoSingleton<DelusionStats>.Instance.characterStats.agility.GetValue() / 50 + 1;
        float improvedJumpHeight = jumpHeight * improvedJumpAccessor;
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.jump);
        // Launch speed sqrt(2gh) reaches height h. With height 1.2 and gravity -18 that is about
        // 6.6, or 9.3 at agility 50.
        velocity.y = Mathf.Sqrt(improvedJumpHeight * -2f * gravity);
        MonoSingleton<DelusionStats>.Instance.DelayStaminaRegen();
    }

    private void Sprint()
    {
        // Only plays the sprint sound. Sprint speed itself comes from sprintHeld in
        // SpeedCalculation.
        if (!isGrounded || controller.enabled == false || MonoSingleton<DelusionPlayerActions>.Instance.isCrouched) { return; }
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.sprint);
    }

    private void Dodge()
    {
        if (!isGrounded || MonoSingleton<DelusionPlayerActions>.Instance.isDodging || controller.enabled == false || MonoSingleton<DelusionPlayerActions>.Instance.isCrouched) { return; }
        // The dodge direction is the current input scaled by dodgeForce. With no input the
        // magnitude is 0 and the method returns before touching stamina.
        dodgeVector = DirectionCalculation(dodgeForce);

        if (dodgeVector.magnitude == 0) { return; }

        // A false return from ChangeStamina ends the method before the sound and camera feedback.
        if (!MonoSingleton<DelusionStats>.Instance.ChangeStamina(dodgeStaminaCost, true, 1f)) { return; }

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.sprint);

        // The camera kick points opposite the dodge: a quarter of the x component and half of the
        // z component, reversed, with no vertical part.
        Vector3 dodgeBump = dodgeVector;
        dodgeBump.x *= -0.25f;
        dodgeBump.y = 0f;
        dodgeBump.z *= -0.5f;
        GetComponent<PlayerAnimations>().camShakeScript.GiveFeedback(dodgeBump, 1, false);
        Debug.Log("dodgeVector = DirectionCalculation(dodgeForce) = " + dodgeVector);
    }
    public float SpeedCalculation()
    {
        // Example with speed 8, agility 0 and no buffs: 8 walking and 12 with sprint held.
        // Crouching at the minimum multiplier gives 4.8, and blocking halves the result again.
        // Each agility point adds 1/120, so 60 gives ×1.5; speed shoes add 0.4 and the agility
        // state adds 2.
        float improvedSpeedAccessor = MonoSingleton<DelusionStats>.Instance.characterStats.agility.GetValue() / 120f + 1;
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("speedShoes"))
        {
            improvedSpeedAccessor += 0.4f;
        }
        if (MonoSingleton<DelusionStats>.Instance.playerIsAgility)
        {
            improvedSpeedAccessor += 2;
        }
        var _isCrouched = MonoSingleton<DelusionPlayerActions>.Instance.isCrouched;
        // isSprinting also needs movement last frame. The sprint multiplier does not, but it does
        // need the player to be uncrouched and not blocking.
        isSprinting = false;
        if (MonoSingleton<DelusionInput>.Instance.sprintHeld)
        {
            if (_isCrouched == false && (CheckBlock() == false))
            {
                if (isMoving)
                {
                    isSprinting = true;
                }
                finalSpeed = speed * sprintMultiplier * improvedSpeedAccessor;
            }
            else
            {
                finalSpeed = speed * improvedSpeedAccessor;
            }
        }
        else
        {
            finalSpeed = speed * improvedSpeedAccessor;
        }
        MonoSingleton<DelusionPlayerActions>.Instance.isSprinting = isSprinting;
        GetComponent<PlayerAnimations>().SetWeaponBool("running", isSprinting);
        if (_isCrouched)
        {
            finalSpeed *= CalculateCrouchMultiplier();
        }
        if (CheckBlock())
        {
            finalSpeed *= 0.5f;
        }
        return finalSpeed;
    }
    private bool CheckBlock()
    {
        if (MonoSingleton<DelusionPlayerSpell>.Instance.spellShieldActive || (MonoSingleton<DelusionPlayerWeapons>.Instance.CheckIsBlocking()))
        {
            return true;
        }
        return false;
    }

    public Vector3 DirectionCalculation(float multiplier)
    {
        if (MonoSingleton<DelusionManager>.Instance.debugCheatMode)
        {
            debugFlyInput = MonoSingleton<DelusionInput>.Instance.debugFlyValue * multiplier;
        }
        else
        {
            debugFlyInput = 0;
        }
        vertInput = MonoSingleton<DelusionInput>.Instance.moveInput.y * multiplier;
        horizInput = MonoSingleton<DelusionInput>.Instance.moveInput.x * multiplier;
        // Rotates the input (x strafe, z forward) by the body rotation into world space; y is
        // non-zero only in debug cheat mode. The scaled inputs are left in horizInput, vertInput
        // and debugFlyInput.
        return tr.rotation * new Vector3(horizInput, debugFlyInput, vertInput);
    }

    void MoveCalculation()
    {
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING)
        { return; }
        // While the dodge vector exceeds 3.2 it replaces normal movement and decays by a
        // dodgeDecay·deltaTime fraction per frame. From 25, at decay 6 and 60 fps, it loses about
        // 10 percent a frame and hands back control after roughly 20 frames.
        if (dodgeVector.magnitude > (3.2f))
        {
            MonoSingleton<DelusionPlayerActions>.Instance.isDodging = true;
            controller.Move(dodgeVector * Time.deltaTime);
            dodgeVector = Vector3.Lerp(dodgeVector, Vector3.zero, dodgeDecay * Time.deltaTime);
        }
        else
        {
            MonoSingleton<DelusionPlayerActions>.Instance.isDodging = false;

            // x = horizontal (side strafe)
            // y = vertical (up down while running [god debug mode only])
            // z = forwards and backwards (slope direction calculated here too)
            moveDirection = DirectionCalculation(1f);
            // On walkable ground the direction is projected onto the slope plane, so walking
            // follows the slope; the projection also shortens the vector.
            if (isGrounded && CheckSlopeLimit(groundSlope))
            {
                moveDirection = Vector3.ProjectOnPlane(moveDirection, groundSlope);
            }

            if (moveDirection != Vector3.zero)
            {
                // Ramps toward 1 by about 3 percent per frame at acceleration 2 and 60 fps.
                accelerationModifier = Mathf.Lerp(accelerationModifier, 1, acceleration * Time.deltaTime);
            }
            else
            {
                accelerationModifier = 0;
            }

            moveSpeed = SpeedCalculation() * accelerationModifier;
            if (isSprinting)
            {
                DrainStam();
            }
            Vector3 newMove = moveSpeed * moveDirection;
            // fallDragFactor reduces horizontal control only; the debug fly component is left
            // untouched.
            newMove = new Vector3(newMove.x * fallDragFactor, newMove.y, newMove.z * fallDragFactor);

            controller.Move(newMove * Time.deltaTime);
            lastMandateOfGod = newMove * Time.deltaTime;


            if (moveDirection.magnitude > 0.1)
            {
                MonoSingleton<DelusionPlayerActions>.Instance.isMoving = true;
                GetComponent<PlayerAnimations>().SetWeaponBool("moving", true);
            }
            else
            {
                MonoSingleton<DelusionPlayerActions>.Instance.isMoving = false;
                GetComponent<PlayerAnimations>().SetWeaponBool("moving", false);
            }
        }

        if (MonoSingleton<DelusionPlayerActions>.Instance != null)
        {
            if (isGrounded == false)
            {
                MonoSingleton<DelusionPlayerActions>.Instance.moveState = DelusionPlayerActions.MoveState.airborne;
            }
            else
            {
                // moveState uses the raw forward input with a 0.5 dead zone and ignores strafing.
                if (MonoSingleton<DelusionInput>.Instance.moveInput.y > 0.5)
                {
                    MonoSingleton<DelusionPlayerActions>.Instance.moveState = DelusionPlayerActions.MoveState.movingForwards;
                }
                else if (MonoSingleton<DelusionInput>.Instance.moveInput.y < -0.5)
                {
                    MonoSingleton<DelusionPlayerActions>.Instance.moveState = DelusionPlayerActions.MoveState.movingBackwards;
                }
                else
                {
                    MonoSingleton<DelusionPlayerActions>.Instance.moveState = DelusionPlayerActions.MoveState.still;
                }
            }
        }
    }
    private void DrainStam()
    {
        // Only players under 50 agility drain stamina. Each tick costs 1, and the next tick waits
        // 0.1 s at agility 0, rising toward 0.5 s near 50; agility 25 gives 0.3 s.
        if ((Time.time > DrainTime) && MonoSingleton<DelusionStats>.instance.characterStats.agility.GetValue() < 50)
        {
            MonoSingleton<DelusionStats>.Instance.ChangeStamina(-1, false, 1f);
            float drainDelay = Mathf.Lerp(0.1f, 0.5f, MonoSingleton<DelusionStats>.Instance.characterStats.agility.GetValue() / 50f);
            DrainTime = Time.time + drainDelay;
        }
    }
    public void ChangeHolster(bool state)
    { HolsteredWpn = state; }

    void CheckStaminaCounter()
    {
        if (MonoSingleton<DelusionInput>.Instance.sprintHeld)
        {
            // Holding sprint advances the counter twice as fast. With timeBeforeStaminaCost at 15,
            // the threshold drops by 1 every 7.5 s while sprint is held and every 15 s otherwise.
            staminaCostCounter += Time.deltaTime * 2;
        }
        else
        {
            staminaCostCounter += Time.deltaTime;
        }

        if (staminaCostCounter >= timeBeforeStaminaCost)
        {
            MonoSingleton<DelusionStats>.Instance.ChangeStaminaThreshold(-1);
            staminaCostCounter = 0;
        }
    }

    void GroundedCheck()
    {
        // With gravity off, the player counts as grounded with no fall time, and groundSlope is
        // set to forward.
        if ((MonoSingleton<DelusionManager>.Instance.noGravityCheat) || (CheckGravity() == false))
        {
            timeSpentFalling = 0;
            isGrounded = true;
            groundSlope = Vector3.forward;
            return;
        }
        isGrounded = controller.isGrounded;

        // Falling State tracking 
        if (!isGrounded) { timeSpentFalling += Time.deltaTime; }
        // JustLanded fires only on the first grounded frame after at least one airborne frame.
        if (previouslyWasGrounded == false && isGrounded == true) { JustLanded(); }
        previouslyWasGrounded = isGrounded;
        if (isGrounded) { startFallPosition = tr.position; }


        //enemy under detection (a stomp)
        //enemies are technically not allowed to have colliders - that belongs to the interaction trigger
        //however there is a 'hit 'em box which would follow the enemy's posing 
        //this would detect regardless of whether they are a solid or not
        isOnEnemy = false;
        // The sphere sits at the centre of the capsule's bottom hemisphere, with 1.35 times the
        // controller radius, checks all layers and ignores triggers.
        var overlapto = Physics.OverlapSphereNonAlloc(
            transform.TransformPoint(controller.center - ((controller.height * 0.5f) - controller.radius) * Vector3.up),
            controller.radius * 1.35f,
            enemyUnderCheckResults,
            ~0,
            QueryTriggerInteraction.Ignore
        );
        for (int i = 0; i < overlapto; i++)
        {
            var enemy = enemyUnderCheckResults[i].GetComponentInParent<EnemyController>();
            if (enemy)
            {
                Vector3 controllerXZ = tr.position;
                controllerXZ.y = 0;
                Vector3 enemyXZ = enemyUnderCheckResults[i].transform.position;
                enemyXZ.y = 0;
                float repelSpeed = enemyRepelSpeed;
                // The push is horizontal, away from the collider's position, at enemyRepelSpeed
                // per second. It is applied once per overlapping collider, so an enemy with
                // several colliders pushes several times.
                Vector3 dirToEnemy = (controllerXZ - enemyXZ).normalized;
                controller.Move(repelSpeed * Time.deltaTime * dirToEnemy);

                isOnEnemy = true;
            }
        }
    }
    public bool IsOnSolidGround()
    {
        return isGrounded && CheckSlopeLimit(groundSlope);
    }
    private void JustLanded()
    {
        // Measures vertical distance from the last grounded position, in either direction.
        float distanceFallen = Mathf.Abs(tr.position.y - startFallPosition.y);
        // Landing effects are skipped during the first 2 s after a level load.
        if (Time.timeSinceLevelLoad > 2) // ignore current drop bug
        {
            GetComponent<PlayerAnimations>().ImpactEffects(true);
            GetComponent<PlayerAnimations>().camShakeScript.GiveFeedback(new Vector3(0, 2f, 0), 1, false);
        }

        float agiAccessor = MonoSingleton<DelusionStats>.Instance.characterStats.agility.GetValue() / 100f;
        agiAccessor += 1;
        bool neutralizeFall = MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringFeather");


        // Example: with a threshold of 30 and agility 0, a 40 unit drop lasting over 1.5 s deals 5
        // + 60 = 65; agility 100 doubles the threshold to 60. The crunch sound plays even when
        // ringFeather cancels the damage.
        float adjustedFallDist = distanceUntilFallDamage * agiAccessor;
        if (distanceFallen > adjustedFallDist && timeSpentFalling > 1.5f)
        {
            float fallDamage1 = 5;
            float fallDamage2 = distanceFallen * 1.5f;
            int finalFall = (int)fallDamage1 + (int)fallDamage2;
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.boneCrunch);
            if (neutralizeFall == true)
            { return; }
            // The Speed Spell buff changes the second TakeDamage argument from true to false.
            if (MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Speed Spell"))
            { MonoSingleton<DelusionStats>.Instance.TakeDamage(finalFall, false, false, true); }
            else
            { MonoSingleton<DelusionStats>.Instance.TakeDamage(finalFall, true, false, true); }
        }
        timeSpentFalling = 0;
    }



    bool CheckGravity()
    {
        // Gravity and ground tracking run only after the region's initial load, and only in the
        // RUNNING or CHARPANELS states.
        if (MonoSingleton<RegionSceneManager>.Instance.IsInitialLoadDone() == false)
        {
            // We're just not going to apply gravity in case we're in deepest of doodoo states.
            return false;
        }
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.RUNNING)
        {
            return true;
        }
        if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.CHARPANELS)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void GravityCalculation()
    {
        if (CheckGravity() == false)
        {
            velocity.y = 0;
            timeSpentFalling = 0;
            return;
        }

        // While grounded and not rising, vertical speed is reset to 0.2 × gravity (-3.6 at -18)
        // before this frame's gravity is added. This keeps a steady downward push without speed
        // building up.
        if (isGrounded && velocity.y < 0)
        {
            velocity.y = gravity * 0.2f;
            // The slide applies only on slopes at or past slopeLimit; on walkable ground the call
            // zeroes horizontal velocity and the slide timer.
            Slide(isGrounded && !CheckSlopeLimit(groundSlope));
            fallDragFactor = 1;
        }
        else
        {
            // Air control shrinks with fall speed. With defaults, falling at -30 gives 1 - 0.5 ×
            // 0.6 = 0.7, the -60 cap gives 0.4, and rising gives 1.
            fallDragFactor = 1 - Mathf.Min(0, velocity.y) / maxGravity * fallingAirControlLossFactor;
        }

        velocity.y += gravity * Time.deltaTime;
        velocity.y = Mathf.Clamp(velocity.y, maxGravity, maxJump);
        controller.Move(velocity * Time.deltaTime);
    }

    private int GetLayerMask()
    {
        var layer = gameObject.layer;
        var layerMask = 0;
        // Builds the mask from the physics collision matrix: bit i is set for every layer i that
        // is not ignored against this object's layer.
        for (int i = 0; i < 32; i++)
        {
            if (Physics.GetIgnoreLayerCollision(layer, i) == false)
            {
                layerMask |= 1 << i;
            }
        }

        return layerMask;
    }

    bool CheckSlopeLimit(Vector3 normal)
    {
        // Strictly below slopeLimit counts as walkable.
        if (Vector3.Angle(normal, Vector3.up) < controller.slopeLimit)
        { return true; }
        return false;
    }

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Every controller hit updates this, including walls and ceilings, so the last contact
        // from the frame's moves wins.
        groundSlope = hit.normal;
    }

    private void Slide(bool sliding)
    {
        if (sliding)
        {
            if (slideSmoothTimer < slideSmoothTime)
            {
                slideSmoothTimer += Time.deltaTime;
            }
            // The downhill push is (1 - n.y) times the normal's horizontal part, ramped in over
            // slideSmoothTime. On a 60 degree slope n.y is 0.5 and the horizontal part about 0.87,
            // so each frame adds up to about 0.43 while horizontal speed stays under
            // maxSlideSpeed.
            float slideSmoothRatio = slideSmoothTimer / slideSmoothTime;
            // Slide speed is added only while the horizontal speed stays under maxSlideSpeed.
            if (new Vector2(velocity.x, velocity.z).magnitude < maxSlideSpeed)
            {
                velocity.x += (1 - groundSlope.y) * groundSlope.x * slideSmoothRatio;
                velocity.z += (1 - groundSlope.y) * groundSlope.z * slideSmoothRatio;
            }
        }
        else
        {
            velocity.x = 0;
            velocity.z = 0;
            slideSmoothTimer = 0;
        }
    }
    public void SetFreezeAllMovement(bool setFreezeTo)
    {
        // Freezing disables the controller, so Update skips all movement and gravity until it is
        // unfrozen.
        controller.enabled = (!setFreezeTo);
    }
}
