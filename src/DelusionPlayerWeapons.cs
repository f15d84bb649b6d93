/*
 * Runs the player's weapon state machine. Input handlers (AttackRoot, PowerAttackRoot, BlockRoot,
 * AttackHeld and AttackReleased) read _currentWeaponState and currentAttack, spend stamina through
 * DelusionStats, and drive PlayerAnimations with triggers, bools and clips. Animation events call
 * back into the internal methods near the end, which enable weapon effects with computed damage
 * and let CalculateNextAttack choose between a queued combo or power attack and a wind-down to
 * idle. Block and parry state live in isBlocking and parryActive; Update ticks the parry window
 * every frame, and a repeating invoke drains stamina once a second. RestartStates, hooked to the
 * scene switch event in Init, clears all of this and fetches the new player's PlayerAnimations,
 * which every input method needs before it runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DelusionPlayerWeapons : MonoSingleton<DelusionPlayerWeapons>
{

    //*********************** VARIABLES ****************************

    [SerializeField]
    public float attackClickDelay = 0.3f;
    /// <summary>
    /// Length in seconds of the parry window that each BlockStart opens. The parryBuckler buff
    /// scales it by 1.5, so 0.5 s becomes 0.75 s, and ConstantBlockUpdate counts it down.
    /// </summary>
    public float parryTimer = 0.5f;

    // Animation components
    private PlayerAnimations playerAnims;
    private GameObject player;
    
    /// <summary>
    /// Read-only view of the state. All writes go through SetWeaponActionState, which keeps the
    /// player action state and the attack fields in step with it.
    /// </summary>
    public WeaponState currentWeaponState
    {
        get { return _currentWeaponState; }
    }

    // Weapon & Attack states
    [SerializeField]
    private WeaponState _currentWeaponState;
    /// <summary>
    /// Consumed and reset to None by AttackClickedDuringReturnToIdle when the IdleAnim event fires.
    /// </summary>
    private IdleAttackClick idleAttackClick; // when attack input is pressed during transition, this variable stores the desired attack
    /// <summary>
    /// True for attackClickDelay seconds after each accepted AttackRoot call. While it is set,
    /// AttackRoot ignores input, which throttles repeated clicks.
    /// </summary>
    private bool attackIsDelayed;
    public AttackType currentAttack;   // current animation attack being played by the player
    /// <summary>
    /// The Queue methods write it only while it is None, so the first queued input wins.
    /// CalculateNextAttack reads it when an attack animation ends and then clears it.
    /// </summary>
    public AttackType nextAttack;      // overrides next attack to play (this is what the player states use)
    /// <summary>
    /// Negative stamina deltas passed to ChangeStamina. EnableWeapon also passes them to
    /// CheckStamina as the cost.
    /// </summary>
    private int smallStaminaAttack = -20;    // less for attack one and two
    private int largeStaminaAttack = -40;    // more for power attacks
    /// <summary>
    /// Cleared whenever the state becomes Holstered, Switching or Inactive. With a Dagger or
    /// Greatsword type it makes ClockworkGunEquipped true, and with a Bow type it makes
    /// NormalBowEquipped false.
    /// </summary>
    public bool cwkWpnIsTransformed;    // if player is currently using the gun
    /// <summary>
    /// Set only by the BowReady animation event. It is cleared on fire, cancel, IdleAnim and at the
    /// end of every attack.
    /// </summary>
    public bool bowReadyToFire;
    /// <summary>
    /// Gates the parry countdown in Update, the per-second stamina drain, TryBlockEnemy and
    /// CheckCanParry.
    /// </summary>
    private bool isBlocking;
    /// <summary>
    /// Seconds left in the parry window. A positive value while blocking counts as a parry.
    /// </summary>
    private float parryActive;


    // Equipped Weapons
    public ItemInstance currentWeapon;
    /// <summary>
    /// Derived from the item ID in UpdateCurrentWeapon. NormalBowEquipped and ClockworkGunEquipped
    /// read it together with the transform flag.
    /// </summary>
    public WeaponType currentWeaponType;
    public ItemRarity currentWeaponRarity;

    // Input Controls
    private bool attackHeldLastFrame;

    // UI
    public GameObject HUD_Crosshair;

    /// <summary>
    /// Holstered and Idle are the two states for which SetWeaponActionState returns the player to
    /// idle and clears both attack fields.
    /// </summary>
    public enum WeaponState
    {
        Holstered,
        Idle,
        Inactive,
        Switching,
        Holstering,
        ReturningToIdle,
        Charging,
        Blocking,
        AttackInput,
        Attacking,
        Dying,
        Transforming,
        BowCharging,
        StrongReturningToIdle
    }

    /// <summary>
    /// AttackOne and AttackTwo alternate as the normal combo. Vertical and Thrust are the power
    /// attacks, chosen by movement. Clockwork covers both transformed melee swings and gun shots.
    /// </summary>
    public enum AttackType
    {
        None,
        AttackOne,
        AttackTwo,
        Vertical,
        Thrust,
        Clockwork,
        BowFire
    }

    private enum IdleAttackClick
    {
        None,
        NormalAttack,
        PowerAttack,
    }

    // *********************************** AWAKE AND UPDATE ***************************************


    // on scene reload, get new reference to player object
    public override void Init()
    {
        base.Init();

        // If the scene event is missing, only an error is logged and RestartStates is not
        // registered here.
        if(MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch != null)
        {
            MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch.AddListener(RestartStates);
        }
        else
        {
            Debug.LogError("[ERROR] DelusionPlayerWeapons cannot find the SceneControl OnSceneSwitch Unity Event.");
        }

        // Invoked by method name as a string, so renaming BlockUpdateEverySecond silently stops
        // the block stamina drain. The first call comes after 1 s, then one every second.
        InvokeRepeating("BlockUpdateEverySecond", 1f, 1f);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the repeating BlockUpdateEverySecond call that Init started.
        base.CancelInvoke();
    }


    private void Update()
    {
        // The parry window only counts down while a block is held.
        if (isBlocking)
        {
            ConstantBlockUpdate();
        }
    }

    // RESET states when a new scene is loaded
    public void RestartStates(string sceneName)
    {
        // Clears every weapon and attack field so nothing carries over from the old scene.
        // StopAllCoroutines also ends a pending AttackClickDelay before it can reset its flag,
        // which is why attackIsDelayed is reset by hand below.
        currentWeapon = null;
        _currentWeaponState = WeaponState.Holstered;
        currentAttack = AttackType.None;
        nextAttack = AttackType.None;
        StopAllCoroutines();
        attackIsDelayed = false;
        cwkWpnIsTransformed = false;

        // No player is looked up in the DelusionMenu scene, so player and playerAnims keep
        // whatever they held before.
        if (sceneName != "DelusionMenu")
        {
            player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false);

            if (player != null)
            {
                playerAnims = player.GetComponent<PlayerAnimations>();

                if (playerAnims != null)
                {
                    // Hides every weapon model so the visuals match the Holstered state set above.
                    playerAnims.DisableAllWeapons();
                }
            }
        }   
    }

    // ****************** *************************** *****************************
    // ****************** GENERAL WEAPON FUNCTIONS ***** *****************************
    // ****************** *************************** *****************************


    internal void IdleAnim()
    {
        // Animation event for reaching idle. Setting Idle first clears currentAttack and
        // nextAttack and returns the player action state to Idle, so a buffered click then starts
        // from a clean state.
        SetWeaponActionState(WeaponState.Idle, false);

        // if player attacked during the transition to idle, start the attack now
        if (idleAttackClick != IdleAttackClick.None)
        {
            AttackClickedDuringReturnToIdle();
        }

        // in case blocking button is still pressed after block finishes
        isBlocking = false;
        bowReadyToFire = false;
    }

    /// <summary>
    /// A held attack button with a plain bow takes priority over any stored click and starts the
    /// draw. Otherwise the stored click picks a first swing or a movement-chosen power attack. The
    /// stored click is cleared in every case, so it plays at most once.
    /// </summary>
    private void AttackClickedDuringReturnToIdle()
    {
        if ((MonoSingleton<DelusionInput>.Instance.isPressingAttack) && (NormalBowEquipped()))
        {
            StartBowAttack();
        }
        else if (idleAttackClick == IdleAttackClick.NormalAttack)
        {
            StartAttackOne();
        }
        else if (idleAttackClick == IdleAttackClick.PowerAttack)
        {
            CalculatePowerAttack();
        }

        idleAttackClick = IdleAttackClick.None;
    }

    /// <summary>
    /// Only a WeaponAction state is downgraded; any other player state is left as it is.
    /// </summary>
    private void ResetPlayerActionsToIdle()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.WeaponAction)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.Idle;
        }
    }

    /// <summary>
    /// Single writer of _currentWeaponState. Entering Holstered, Switching or Inactive drops the
    /// clockwork transform. Holstered and Idle also reset the player action and both attack fields,
    /// then return early, so playerStaysIdle has no effect for them. For every other state the
    /// player is put into WeaponAction unless playerStaysIdle is true.
    /// </summary>
    private void SetWeaponActionState(WeaponState newState, bool playerStaysIdle)
    {
        _currentWeaponState = newState;

        switch (newState)
        {
            case WeaponState.Holstered:
            case WeaponState.Switching:
            case WeaponState.Inactive:
                cwkWpnIsTransformed = false;
                break;
        }

        if (newState == WeaponState.Holstered || newState == WeaponState.Idle)
        {
            ResetPlayerActionsToIdle();
            currentAttack = AttackType.None;
            nextAttack = AttackType.None;
            return;
        }

        if (playerStaysIdle == false)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.WeaponAction;
        }
    }

    public void ToggleCrosshairUI(bool isActive)
    {
        HUD_Crosshair.SetActive(isActive);
    }


    // ****************** ********************* *****************************
    // ****************** UNHOLSTER & SWITCH ***** *****************************
    // ****************** ********************* *****************************
    private bool CheckWeaponAnimationIsIdle()
    {
        // Reads the clip name on the weapon layer and treats idle, movement and bow-return
        // variants as interruptible. Any unlisted clip, such as an attack or block, returns false.
        // A new idle clip name must be added here before switching or holstering can start during
        // it.
        string animationName = playerAnims.GetWeaponAnimationClipName();

        // ignore idle variants
        switch (animationName)
        {
            // WEAPON IDLE VARIATIONS
            case "idle":
            case "idleAlt":
            case "cwk_Idle":

            // BOW IDLE VARIATIONS
            case "idle_bows":
            case "idle_bowsStealth":
            case "cwk_Idle_bows":
            case "idle_bowsSprint":
            case "BowAttackReturn_bows":
            case "BowAttackReturn_bowsStealth":

            // DAGGER IDLE VARIATIONS
            case "idle_DaggersAlt":
            case "idle_DaggersBored":
            case "runLoop_DaggersAlt":
            case "idle_DaggersSteath":
            case "cwk_Idle_Daggers":

            // GREATSWORD IDLE VARIATIONS
            case "idle_GSwords":
            case "runLoop_GSwordsAlt":
            case "idle_GSwordsStealth":
            case "bored_GSwords":
            case "cwk_Idle_GSwords":

            // MOVEMENT VARIATIONS
            case "runLoop":
            case "runLoopAlt":
            case "runStart":
            case "runEnd":
            case "bored":
            case "stealth":
            case "sprint":
                return true;
        }

        return false;
    }


    private bool CheckWeaponIsEquipped()
    {
        // Equipment and ammo are refreshed before currentWeapon is read.
        RefreshQuickWeapons();

        // many states use this check, but we want to make sure the player really isn't equipped by checking the equipment slots
        // return false if there isn't an active weapon
        if (currentWeapon == null)                          { SetWeaponActionState(WeaponState.Holstered, false); return false; }

        // An instance that is still referenced but no longer equipped counts as no weapon, and the
        // state is forced to Holstered.
        if (currentWeapon.isEquipped == false)              { SetWeaponActionState(WeaponState.Holstered, false); return false; }
        
        return true;
    }

    /// <summary>
    /// True only when a weapon is equipped and its rarity is Shroomweave. Calling it refreshes
    /// equipment and may force Holstered through CheckWeaponIsEquipped.
    /// </summary>
    public bool CheckShroomweaveWeapon()
    {
        if (CheckWeaponIsEquipped() == false)               { return false; }

        if (currentWeapon == null)                          { return false; }

        if (currentWeapon.rarity == ItemRarity.Shroomweave) { return true; }

        return false;
    }


    /// <summary>
    /// Switching and holstering play the same holster trigger. The state set here is what
    /// HolsterAnim later reads to decide whether to equip and draw the next weapon or stay
    /// holstered.
    /// </summary>
    internal void UnholsteredWeaponSwitch()
    {
        // don't switch weapon until the animation is finished
        if (CheckWeaponAnimationIsIdle() == false)  { return; }

        SetWeaponActionState(WeaponState.Switching, false);
        playerAnims.SetWeaponTrigger("holster");
    }

    internal void HolsterWeapon()
    {
        if (CheckWeaponAnimationIsIdle() == false)  { return; }

        SetWeaponActionState(WeaponState.Holstering, false);
        playerAnims.SetWeaponTrigger("holster");
    }

    /// <summary>
    /// Skips the holster animation: it jumps the weapon layer to the away clip, hides the models
    /// and sets Holstered. Holstered resets the player action even though playerStaysIdle is true.
    /// </summary>
    public void InstantHolster()
    {
        // if already holstered, don't run the animation again
        if (currentWeaponState == WeaponState.Holstered) { return; }

        playerAnims.SetWeaponAnimation("away");
        playerAnims.DisableAllWeapons();
        SetWeaponActionState(WeaponState.Holstered, true);
    }

    internal void HolsterAnim()
    {
        playerAnims.DisableAllWeapons();

        // DelusionEquipment swaps the weapon before UnholsterWeapon runs, so the newly selected
        // weapon is the one drawn.
        if (_currentWeaponState == WeaponState.Switching)
        {
            MonoSingleton<DelusionEquipment>.Instance.SwitchWeapon();
            UnholsterWeapon();
        }

        // After a switch the state is ReturningToIdle or Holstered, so this check only matches a
        // plain holster.
        if (_currentWeaponState == WeaponState.Holstering)
        {
            SetWeaponActionState(WeaponState.Holstered, false);
        }
    }

    internal void UnholsterWeapon()
    {
        // With nothing equipped, this returns without drawing and leaves the state Holstered.
        if (CheckWeaponIsEquipped() == false)       { return; }
        
        SetWeaponActionState(WeaponState.ReturningToIdle, false);
        playerAnims.CalculateActiveWeapon(currentWeapon);
        playerAnims.SetWeaponAnimation("unsheathe");
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponDraw);

        // fix arrows showing if there aren't enough, or holding the bow
        if (NormalBowEquipped())
        {
            // With ammo, one arrow of the weapon's rarity is shown on the bow; with none, all
            // arrows are hidden.
            if (CheckAmmo())
            {
                playerAnims.bowWeapon.ToggleSingleArrow(currentWeaponRarity, true);
            }
            else
            {
                playerAnims.bowWeapon.ToggleArrows(false);
            }
        }
    }

    // *********************** ***************** ******************************
    // ***********************      ATTACK      ******************************
    // *********************** ***************** ******************************


    private IEnumerator AttackClickDelay()
    {
        // Only AttackRoot starts this coroutine, right after stopping all others, so a single
        // delay runs at a time and each accepted click restarts the full wait.
        attackIsDelayed = true;
        yield return new WaitForSeconds(attackClickDelay);
        attackIsDelayed = false;
    }





    // ***********************     For Anim Controller       ******************************

    public bool AmmoWeaponEquipped()
    {
        // True for an untransformed bow or a transformed dagger or greatsword, the two forms that
        // spend ammo.
        if (NormalBowEquipped() || ClockworkGunEquipped())
        {
            return true;
        }
        else
        {
            return false;
        }
    }



    // ***********************     Weapon & Attack Helpers       ******************************


    // Used by the anim controller for setup

    private bool NormalBowEquipped()
    {
        if ((currentWeaponType == WeaponType.Bow) && (cwkWpnIsTransformed == false))
        {
            return true;
        }
        return false;
    }

    private bool ClockworkGunEquipped()
    {
        // Transformed daggers and greatswords count as the gun. Swords and bows never do, whatever
        // the flag says.
        if ((currentWeaponType == WeaponType.Dagger) && (cwkWpnIsTransformed == true))
        {
            return true;
        }
        else if ((currentWeaponType == WeaponType.Greatsword) && (cwkWpnIsTransformed == true))
        {
            return true;
        }

        return false;
    }

    public bool CheckDaggerEquipped()
    {
        // Checks the type only, ignoring the transform flag and whether the weapon is still
        // equipped.
        if (currentWeaponType == WeaponType.Dagger)
        {
            return true;
        }

        return false;
    }



    internal void AttackHeld()
    {
        // Only plain bows react to a held attack. The draw starts on a call made while both the
        // player and the weapon are idle.
        if (!NormalBowEquipped()) { return; }

        if ((MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle() == true) && (_currentWeaponState == WeaponState.Idle) && (NormalBowEquipped()))
        {
            StartBowAttack();
        }

        // Records the hold so AttackReleased can spot the button going up.
        attackHeldLastFrame = true;
    }

    internal void AttackReleased()
    {
        // While held, the flag is true. Once the button is up the two values differ, so BowRelease
        // runs and the flag drops to false. Later calls with the button still up then match and
        // return early.
        if (attackHeldLastFrame == MonoSingleton<DelusionInput>.Instance.isPressingAttack)  { return; }

        if (NormalBowEquipped())
        {
            BowRelease();
        }

        attackHeldLastFrame = false;
    }


    // ***********************     PRIMARY ATTACKS AND CHECKS       ******************************

    internal void AttackRoot()
    {
        // Ignored while the click delay from a previous accepted call is still running.
        if (attackIsDelayed == true)    { return; }

        // With no weapon equipped the call ends here, before the click delay starts.
        if (CheckWeaponIsEquipped() == true)
        {
            playerAnims.CalculateActiveWeapon(currentWeapon);
        }
        else                            { return; }
        

        // START FROM IDLE if idle AND input is attack
        if (MonoSingleton<DelusionPlayerActions>.Instance.CheckIfPlayerIdle() == true)
        {
            // From idle, a Holstered weapon is drawn instead of swung. Idle and both
            // return-to-idle states start the first swing at once.
            switch (_currentWeaponState)
            {
                case WeaponState.Holstered:
                    UnholsterWeapon();
                    break;

                case WeaponState.Idle:
                    StartAttackOne();
                    break;
                
                case WeaponState.ReturningToIdle:
                case WeaponState.StrongReturningToIdle:
                    StartAttackOne();
                    break;
            }
        }

        // CHECK ATTACKING STATUS AND OTHER ON NORMAL ATTACK INPUT
        else if (_currentWeaponState == WeaponState.Attacking)
        {
            // Mid-attack clicks alternate the combo, queuing AttackTwo during AttackOne and
            // AttackOne during AttackTwo. Power, clockwork and bow attacks ignore the click.
            if (currentAttack == AttackType.AttackOne)
            {
                QueueAttackTwo();
            }
            else if (currentAttack == AttackType.AttackTwo)
            {
                QueueAttackOne();
            }
        }
        else if ((_currentWeaponState == WeaponState.ReturningToIdle) || (_currentWeaponState == WeaponState.StrongReturningToIdle))
        {
            AttackFromTransition();
        }
        else if (_currentWeaponState == WeaponState.Blocking)
        {
            // The swing is started first and the block is then cleared.
            StartAttackOne();
            BlockCancel();
        }

        // Each accepted click restarts the attackClickDelay window, 0.3 s by default. This also
        // stops any other coroutine running on this component.
        StopAllCoroutines();
        StartCoroutine(AttackClickDelay());
    }

    /// <summary>
    /// Unlike AttackRoot, there is no click delay and no player-idle check, and plain bows have no
    /// power attack. During Attacking, a power input queues only after a normal swing; Charging and
    /// AttackInput ignore it.
    /// </summary>
    internal void PowerAttackRoot()
    {
        if (CheckWeaponIsEquipped() == true)
        {
            playerAnims.CalculateActiveWeapon(currentWeapon);           
        }
        else { return; }

        if (NormalBowEquipped()) { return; }


        switch (_currentWeaponState)
        {

            case WeaponState.Holstered:
                UnholsterWeapon();
                break;

            case WeaponState.Idle:
                CalculatePowerAttack();
                break;

            case WeaponState.Attacking:
                if (currentAttack == AttackType.AttackOne || currentAttack == AttackType.AttackTwo)
                {
                    QueuePowerAttack();
                }
                break;

            case WeaponState.ReturningToIdle:
            case WeaponState.StrongReturningToIdle:
                PowerFromTransition();
                break;

            case WeaponState.Blocking:
                CalculatePowerAttack();
                BlockCancel();
                break;

            case WeaponState.Charging:
            case WeaponState.AttackInput:
                break;
        }
    }
    
    //***************************************************
    //*********                        ******************
    //*********  CHECK TRANSITION ATTACKS  *************
    //*********                        ******************
    //***************************************************

    private void AttackFromTransition()
    {
        // Handles a click during the wind-down after an attack. With no previous attack, the click
        // is buffered for IdleAnim. Otherwise the combo continues: AttackOne leads to AttackTwo,
        // AttackTwo to the combo1 form of AttackOne, power attacks back to AttackOne, and
        // Clockwork to another clockwork attack. BowFire has no case and is ignored.
        switch (currentAttack)
        {
            case AttackType.None:
                // store the desired attack input to play when the transition comes back to idle
                idleAttackClick = IdleAttackClick.NormalAttack;
                break;

            case AttackType.AttackOne:
                StartAttackTwo();
                break;
            
            case AttackType.AttackTwo:
                ComboAttackOne();
                break;
            
            case AttackType.Vertical:
                StartAttackOne();
                break;
            
            case AttackType.Thrust:
                StartAttackOne();
                break;

            case AttackType.Clockwork:
                ClockworkAttack();
                break;

        }
    }

    /// <summary>
    /// With no previous attack, the power input is buffered for IdleAnim; after any other attack
    /// the power attack starts straight away.
    /// </summary>
    private void PowerFromTransition()
    {
        switch(currentAttack)
        {
            case AttackType.None:
                idleAttackClick = IdleAttackClick.PowerAttack;
                break;

            default:
                // POWER attacks come from normal attack transitions
                CalculatePowerAttack();
                break;
        }
    }


    /// <summary>
    /// Runs when an attack animation ends. It clears the attack1 bool and weapon clips. A plain bow
    /// refreshes its shown arrow, and both the bow and the clockwork gun drop any queued attack so
    /// they always wind down. Example: AttackOne ends with AttackTwo queued, so StartAttackTwo
    /// plays. With nothing queued the state becomes ReturningToIdle, or StrongReturningToIdle after
    /// a power attack.
    /// </summary>
    private void CalculateNextAttack(bool wasPower = false)
    {
        bowReadyToFire = false;
        playerAnims.SetWeaponBool("attack1", false);
        playerAnims.DisableAllWeaponClips();

        if (NormalBowEquipped())
        {
            nextAttack = AttackType.None;

            if (CheckAmmo()) { playerAnims.bowWeapon.ToggleSingleArrow(currentWeaponRarity, true); }
            else { playerAnims.bowWeapon.ToggleArrows(false); }
        }
        if (ClockworkGunEquipped())
        {
            nextAttack = AttackType.None;
        }

        switch (nextAttack)
        {
            case AttackType.None:
                if (wasPower == true)   { SetWeaponActionState(WeaponState.StrongReturningToIdle, false); }
                else                    { SetWeaponActionState(WeaponState.ReturningToIdle, false); }
                break;

            case AttackType.AttackOne:
                ComboAttackOne();
                break;

            case AttackType.AttackTwo:
                StartAttackTwo();
                break;

            case AttackType.Vertical:
                StartVertical();
                break;

            case AttackType.Thrust:
                StartThrust();
                break;

            default:
                if (wasPower == true)   { SetWeaponActionState(WeaponState.StrongReturningToIdle, false); }
                else                    { SetWeaponActionState(WeaponState.ReturningToIdle, false); }
                break;
        }

        // Cleared after dispatch so a queued attack plays once; the Start methods never touch
        // nextAttack themselves.
        nextAttack = AttackType.None;
    }


    // ***********************     BOW FUNCTIONS       ******************************


    // START CHECKS

    private bool CheckAmmo()
    {
        // Looks up the any-rarity item with ID ammo and refreshes the ammo UI before testing it,
        // so ClockworkTransform calls it only for that refresh. Returns false when the item is
        // missing or its amount is below 1.
        ItemInstance useItem = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("ammo");

        MonoSingleton<DelusionEquipment>.Instance.RefreshAmmo();

        // if inventory doesn't have the item, return
        if (useItem == null)    { return false; }

        // if the inventory item is uses up, return
        if (useItem.amount < 1) { return false; }

        return true;
    }

    private void StartBowAttack()
    {
        // Bows only. With no ammo it shows the depleted note, hides the arrows and leaves the
        // state unchanged.
        if (currentWeaponType != WeaponType.Bow) { return; }

        // show message if a player tries to attack with an empty bow
        if (CheckAmmo() == false)
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("ammo", "NOTE_AMMO_DEPLETED", false);
            playerAnims.bowWeapon.ToggleArrows(false);
            return;
        }

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.bowDraw);


        if (CheckAmmo()) { playerAnims.bowWeapon.ToggleSingleArrow(currentWeaponRarity, true); }
        else { playerAnims.bowWeapon.ToggleArrows(false); }


        // bowReadyToFire stays false until the BowReady animation event, so releasing before then
        // cancels instead of firing.
        SetWeaponActionState(WeaponState.BowCharging, false);
        currentAttack = AttackType.BowFire;
        playerAnims.SetWeaponBool("bowCharging", true);
        playerAnims.SetWeaponAnimation("bowCharge");
    }

    /// <summary>
    /// The release fires only if the draw reached the ready point; otherwise it cancels back to
    /// Idle.
    /// </summary>
    public void BowRelease()
    {
        if (CheckWeaponIsEquipped() == true)
        {
            playerAnims.CalculateActiveWeapon(currentWeapon);
        }
        else { return; }


        if (NormalBowEquipped())
        {
            if (bowReadyToFire)     { FireBowAttack(); }
            else                    { CancelBowAttack(); }
        }
    }



    // ***********************     END CHECKS       ******************************


    // ***********************        HELPERS       ******************************



    private int CalculateDamage(bool usesStamina, bool isPower)
    {
        // Scales the weapon's stat value by 0.9 × 1.5, rounding up, and doubles it for power
        // attacks. DelusionStats then applies its stamina-reduced or full formula. Example: a stat
        // of 10 gives ceil(13.5) = 14, or 28 for a power attack. currentWeapon must not be null
        // here.
        int modifiedDmg;

        modifiedDmg = currentWeapon.ReturnStatValue();
        modifiedDmg = Mathf.CeilToInt(modifiedDmg * 0.9f * 1.5f);
        
        if (isPower == true)
        {
            modifiedDmg = Mathf.CeilToInt(modifiedDmg * 2f);
        }

        if (usesStamina == true)
        {
            modifiedDmg = MonoSingleton<DelusionStats>.Instance.CalculateStamReducedWpnDamage(modifiedDmg);
        }
        else
        {
            modifiedDmg = MonoSingleton<DelusionStats>.Instance.CalculateFullWeaponDamage(modifiedDmg);
        }

        return modifiedDmg;
    }

    /// <summary>
    /// Blends character damage and agility by weapon ID and truncates toward zero. Example with
    /// damage 20 and agility 10: a bow or dagger gives 14 + 3 = 17, a greatsword 20, and any other
    /// ID 18 + 1 = 19. Returns 0 with no weapon.
    /// </summary>
    public int GetCurrentWeaponStatModifiers()
    {
        float dmg = 0f;
        float agility = 0f;

        if (currentWeapon == null) { return 0; }

        switch (currentWeapon.item.itemID)
        {
            // bow damage is more stamina based
            case "bow":
                dmg = MonoSingleton<DelusionStats>.Instance.characterStats.damage.GetValue() * 0.7f;
                agility = MonoSingleton<DelusionStats>.Instance.characterStats.agility.GetValue() * 0.3f;
                dmg = dmg + agility;
                break;

            case "greatsword":
                dmg = MonoSingleton<DelusionStats>.Instance.characterStats.damage.GetValue();
                break;

            // dagger damage is more stamina based
            case "dagger":
                dmg = MonoSingleton<DelusionStats>.Instance.characterStats.damage.GetValue() * 0.7f;
                agility = MonoSingleton<DelusionStats>.Instance.characterStats.agility.GetValue() * 0.3f;
                dmg = dmg + agility;
                break;
            default:
                dmg = MonoSingleton<DelusionStats>.Instance.characterStats.damage.GetValue() * 0.9f;
                agility = MonoSingleton<DelusionStats>.Instance.characterStats.agility.GetValue() * 0.1f;
                dmg = dmg + agility;
                break;
        }

        return (int)dmg;
    }

    // ***********************    Triggers       ******************************

    private void StartAttackOne()
    {
        // Plain bows never swing, and a transformed clockwork-rarity weapon redirects to
        // ClockworkAttack. If ChangeStamina returns false for the 20-point cost, nothing plays and
        // the state stays as it was.
        if (NormalBowEquipped()) { return; }

        if ((currentWeaponRarity == ItemRarity.Clockwork) && (cwkWpnIsTransformed == true)) { ClockworkAttack(); return; }

        if (MonoSingleton<DelusionStats>.Instance.ChangeStamina(smallStaminaAttack, false, 1f) == false) { return; }


        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);

        SetWeaponActionState(WeaponState.Attacking, false);
        currentAttack = AttackType.AttackOne;
        playerAnims.SetWeaponTrigger("attack1Trig");
    }

    /// <summary>
    /// Same flow as StartAttackOne but fires combo1Trig, the chained form used after AttackTwo. The
    /// clockwork gun returns here instead of redirecting.
    /// </summary>
    private void ComboAttackOne()
    {
        if (NormalBowEquipped() || ClockworkGunEquipped()) { return; }


        if (MonoSingleton<DelusionStats>.Instance.ChangeStamina(smallStaminaAttack, false, 1f) == false) { return; }


        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);

        SetWeaponActionState(WeaponState.Attacking, false);
        currentAttack = AttackType.AttackOne;
        playerAnims.SetWeaponTrigger("combo1Trig");
    }

    /// <summary>
    /// Third combo step, reached from AttackOne through a queue or a transition click. It fires
    /// combo2Trig at the small stamina cost.
    /// </summary>
    private void StartAttackTwo()
    {
        if (NormalBowEquipped() || ClockworkGunEquipped()) { return; }


        if ((currentWeaponRarity == ItemRarity.Clockwork) && (cwkWpnIsTransformed == true)) { ClockworkAttack(); return; }



        if (MonoSingleton<DelusionStats>.Instance.ChangeStamina(smallStaminaAttack, false, 1f) == false) { return; }


        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);

        SetWeaponActionState(WeaponState.Attacking, false);
        currentAttack = AttackType.AttackTwo;
        playerAnims.SetWeaponTrigger("combo2Trig");
    }


    /// <summary>
    /// Power attack costing 40 stamina. The clockwork gun fires a normal clockwork attack, and
    /// other transformed clockwork-rarity weapons use ClockworkPowerAttack. It plays its charge
    /// clip directly rather than through a trigger.
    /// </summary>
    private void StartVertical()
    {
        if (NormalBowEquipped())    { return; }


        if (ClockworkGunEquipped()) { ClockworkAttack(); return; }


        if ((currentWeaponRarity == ItemRarity.Clockwork) && (cwkWpnIsTransformed == true)) { ClockworkPowerAttack(); return; }



        if (MonoSingleton<DelusionStats>.Instance.ChangeStamina(largeStaminaAttack, false, 2f) == false) { return; }


        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);
        
        SetWeaponActionState(WeaponState.Attacking, false);
        currentAttack = AttackType.Vertical;
        playerAnims.SetWeaponAnimation("attackVerticalCharge");
    }

    /// <summary>
    /// Forward-moving counterpart of StartVertical, with the same redirects and the 40-point cost,
    /// playing the thrust charge clip.
    /// </summary>
    private void StartThrust()
    {
        if (NormalBowEquipped())    { return; }


        if (ClockworkGunEquipped()) { ClockworkAttack(); return; }


        if ((currentWeaponRarity == ItemRarity.Clockwork) && (cwkWpnIsTransformed == true)) { ClockworkPowerAttack(); return; }


        if (MonoSingleton<DelusionStats>.Instance.ChangeStamina(largeStaminaAttack, false, 2f) == false) { return; }


        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);

        SetWeaponActionState(WeaponState.Attacking, false);
        currentAttack = AttackType.Thrust;
        playerAnims.SetWeaponAnimation("attackThrustCharge");
    }

    // ***********************    Enable "Held" Weapon GameObject       ******************************

    private void EnableWeapon(bool isPower, int staminaCost)
    {
        // Called from the hit-frame events. Damage uses the stamina-reduced formula, and the last
        // argument is true when the player cannot afford staminaCost.
        int dmg = CalculateDamage(true, isPower);

        // send stamina to reduce the weapon trails below 1
        playerAnims.EnableWeaponEffects(dmg, isPower, !MonoSingleton<DelusionStats>.Instance.CheckStamina(staminaCost));
    }

    private void EnableClockworkWeapon(bool isPower)
    {
        int dmg = CalculateDamage(true, isPower);

        playerAnims.EnableClockworkTransformEffects(dmg, isPower);
    }

    /// <summary>
    /// Gun shots use full damage with no stamina reduction and no power doubling, then spend one
    /// ammo.
    /// </summary>
    private void ShootClockworkGun()
    {
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.cwkGunFire);

        int dmg = CalculateDamage(false, false);

        playerAnims.EnableClockworkTransformEffects(dmg, false);

        DepleteAmmo();
    }



    // ***********************    Queues       ******************************

    private void QueueAttackOne()
    {
        // this queues ATTACk ONE to play after ATTACK TWO has finished
        if (nextAttack == AttackType.None) { nextAttack = AttackType.AttackOne; }
        // The attack1 bool is set even when an attack is already queued, so the animator still
        // sees the input.
        playerAnims.SetWeaponBool("attack1", true);
    }

    private void QueueAttackTwo()
    {
        // this queues ATTACK TWO to play after ATTACK ONE has finished
        if (nextAttack == AttackType.None) { nextAttack = AttackType.AttackTwo; }
        playerAnims.SetWeaponBool("attack1", true);
    }


    /// <summary>
    /// Moving forwards chooses the thrust; any other move state chooses the vertical.
    /// </summary>
    private void CalculatePowerAttack()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance.moveState == DelusionPlayerActions.MoveState.movingForwards)
        {
            StartThrust();
        }
        else
        {
            StartVertical();
        }
    }

    /// <summary>
    /// Clears attack1 and then, only if nothing is queued, stores a thrust or vertical using the
    /// same movement rule. CalculateNextAttack plays it when the current swing ends.
    /// </summary>
    private void QueuePowerAttack()
    {
        playerAnims.SetWeaponBool("attack1", false);

        if (nextAttack != AttackType.None) { return; }

        if (MonoSingleton<DelusionPlayerActions>.Instance.moveState == DelusionPlayerActions.MoveState.movingForwards)
        {
            nextAttack = AttackType.Thrust;
            return;
        }
        else
        {
            nextAttack = AttackType.Vertical;
            return;
        }
    }

    // ***********************    Bow Functions       ******************************
    private void DepleteAmmo()
    {
        // no matter what, deplete the ArrowNormal
        ItemInstance useItem = MonoSingleton<DelusionInventory>.Instance.GetItemFromInvAnyRarity("ammo");

        // if inventory has the item, deplete
        if (useItem != null)    { MonoSingleton<DelusionInventory>.Instance.DepleteStackableItem(useItem, 1); }

        // in anycase, update ammo UI if the item doesn't exist
        MonoSingleton<DelusionEquipment>.Instance.RefreshAmmo();
    }


    /// <summary>
    /// Spends one arrow and 40 stamina, fires, and hides the arrows until CalculateNextAttack
    /// restores one at the end of the fire animation.
    /// </summary>
    private void FireBowAttack()
    {
        DepleteAmmo();

        MonoSingleton<DelusionStats>.Instance.ChangeStamina(largeStaminaAttack, false, 1f);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.bowFire);
        SetWeaponActionState(WeaponState.Attacking, false);
        currentAttack = AttackType.BowFire;
        playerAnims.SetWeaponTrigger("bowFire");
        playerAnims.SetWeaponBool("bowCharging", false);
        bowReadyToFire = false;
        playerAnims.bowWeapon.ToggleArrows(false);
    }


    /// <summary>
    /// Drops the draw without spending ammo, clearing the charging bool and ready flag.
    /// </summary>
    private void CancelBowAttack()
    {
        SetWeaponActionState(WeaponState.Idle, false);
        playerAnims.SetWeaponBool("bowCharging", false);
        bowReadyToFire = false;
    }


    // ****************** *********************** *****************************
    // ******************         BLOCK       ***** *****************************
    // ****************** *********************** *****************************

    internal void BlockRoot()
    {
        // Block input doubles as other actions: a plain bow cancels a ready draw, and
        // clockwork-rarity weapons toggle their transformation instead of blocking.
        if (CheckWeaponIsEquipped() == true)
        {
            playerAnims.CalculateActiveWeapon(currentWeapon);
        }
        else { return; }


        // cancel charged shot with bow when in the bow's idle state
        if (NormalBowEquipped())
        {
            if (bowReadyToFire == true) { CancelBowAttack(); }
            else if (currentWeaponRarity == ItemRarity.Clockwork) { BlockWithClockworkWeapon(); }

            return;
        }

        // clockwork weapons override to the form transformation
        if (currentWeaponRarity == ItemRarity.Clockwork) { BlockWithClockworkWeapon(); return; }

        // cancel block
        if ((playerAnims.GetWeaponAnimationClipName().Contains("blockStart") == true) || (playerAnims.GetWeaponAnimationClipName().Contains("blockLoop") == true)) { return; }

        // A block starts only from Idle, ReturningToIdle or Blocking. The clip check above returns
        // while blockStart or blockLoop is already playing.
        switch (_currentWeaponState)
        {

            case WeaponState.Idle:
                BlockStart();
                break;


            case WeaponState.ReturningToIdle:
                BlockStart();
                break;


            case WeaponState.Blocking:
                BlockStart();
                break;
        }
    }

    /// <summary>
    /// Costs 20 stamina and opens a parry window of parryTimer seconds, or 1.5 times that with the
    /// parryBuckler buff.
    /// </summary>
    private void BlockStart()
    {
        MonoSingleton<DelusionStats>.Instance.ChangeStamina(smallStaminaAttack, true, 1f);

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);

        SetWeaponActionState(WeaponState.Blocking, false);
        playerAnims.SetWeaponBool("blocking", true);
        playerAnims.SetWeaponAnimation("blockStart");
        isBlocking = true;
        parryActive = parryTimer;

        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("parryBuckler"))               { parryActive = parryActive * 1.5f; }
    }

    public void BlockConstant()
    {
        
    }

    /// <summary>
    /// Exact clip-name match on blockStart, blockLoop or blockEnd, unlike the substring check in
    /// BlockRoot.
    /// </summary>
    private bool CheckBlockAnimPlaying()
    {
        // use this check to avoid "Animation" is not playing an AnimationState: 'blockStart' warnings
        if ((playerAnims.GetWeaponAnimationClipName() == "blockStart") || (playerAnims.GetWeaponAnimationClipName() == "blockLoop") || playerAnims.GetWeaponAnimationClipName() == "blockEnd") 
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each blocked hit costs another 20 stamina. If it is paid, the damage clip plays and the
    /// result is true. If not, the stamina-break clip plays, the block ends and the result is
    /// false. isParry only adds the parry sound.
    /// </summary>
    public bool TryBlockEnemy(bool isParry)
    {
        if (isBlocking == false) { return false; }

        if (MonoSingleton<DelusionStats>.Instance.ChangeStamina(smallStaminaAttack, true, 1f))
        {
            // trigger the damage block animation
            if (CheckBlockAnimPlaying())
            {
                playerAnims.SetWeaponAnimation("blockDamage");
            }

            // play parry sound
            if (isParry) { MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponParry); }
            
            return true;
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("[BLOCK] fail, no stamina");

            // trigger the stamina break when the player take damage while blocking
            if (CheckBlockAnimPlaying())
            {
                playerAnims.SetWeaponAnimation("blockNoStam");
            }
            MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.outOfBreath);
            BlockCancel();

            return false;
        }

    }

    /// <summary>
    /// Clears the flag and the animator bool together. The parry window is left to run out, but
    /// CheckCanParry also requires isBlocking.
    /// </summary>
    public void BlockCancel()
    {
        isBlocking = false;
        playerAnims.SetWeaponBool("blocking", false);
    }

    private IEnumerator DelayedBlockActivate()
    {
        yield return new WaitForSeconds(0.05f);
        isBlocking = true;
    }

    public bool CheckCanParry()
    {
        if ((parryActive > 0) && (isBlocking == true))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool CheckIsBlocking()
    {
        return isBlocking;
    }

    /// <summary>
    /// Blocked damage grows as stamina falls: blockPercent is 0.5 minus the stamina fraction,
    /// clamped to 0..1. Example: 30 of 100 stamina gives 0.2, so 50 damage becomes 10, or 2 with
    /// ringSturdy (2.5 truncated). At half stamina or above the result is 0.
    /// </summary>
    public int ReduceBlockDamage(float enemyDamage)
    {
        float statPercent, blockPercent;
        float modifiedDmg;

        float maxStamina = MonoSingleton<DelusionStats>.Instance.characterStats.maxStamina.GetValue();
        float currentStamina = (float)MonoSingleton<DelusionStats>.Instance.characterStats.currentStamina;
        statPercent = currentStamina / maxStamina;
        statPercent = Mathf.Clamp(statPercent, 0f, 1f);

        blockPercent = 0.5f - statPercent;
        blockPercent = Mathf.Clamp(blockPercent, 0f, 1f);

        modifiedDmg = enemyDamage * blockPercent;

        // if player has block buff, reduce damage by additional 75%
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringSturdy"))                 { modifiedDmg = modifiedDmg * 0.25f; }

        return (int)modifiedDmg;
    }

    /// <summary>
    /// Finds PlayerRaycast under the current player on every call and queries it twice, once for
    /// the log and once for the result.
    /// </summary>
    public bool CheckEnemyInView(GameObject enemy)
    {
        PlayerRaycast cameraRaycast;

        cameraRaycast = MonoSingleton<DelusionManager>.Instance.GetPlayer(false).GetComponentInChildren<PlayerRaycast>();

        if (cameraRaycast.EnemyInView(enemy) == false)          { MonoSingleton<DelusionNote>.Instance.ConsoleLine("[BLOCK] Failed, out of range"); }

        return cameraRaycast.EnemyInView(enemy);
    }


    // Always check to see if player should be blocking......
    private void BlockUpdateEverySecond()
    {
        // Drains 2 stamina per second while a block is held.
        if (isBlocking == false) { return; }

        MonoSingleton<DelusionStats>.Instance.ChangeStamina(-2, true, 1f);
    }

    private void ConstantBlockUpdate()
    {
        // Counts down by frame time and may end slightly below zero, which CheckCanParry treats as
        // expired.
        if (parryActive > 0) { parryActive -= Time.deltaTime; }
    }





    // ****************** *********************** *****************************
    // ******************     CLOCKWORK       ***** *****************************
    // ****************** *********************** *****************************


    private void BlockWithClockworkWeapon()
    {
        // Toggles the clockwork form in either direction, but only from Idle or ReturningToIdle.
        // Other states ignore block input for these weapons.
        if (cwkWpnIsTransformed == false)
        {
            if ((_currentWeaponState == WeaponState.Idle) || (_currentWeaponState == WeaponState.ReturningToIdle))
            {
                ClockworkTransform();
            }
        }
        // If clockwork weapon is transformed, allow for the player to transform back
        else
        {
            if ((_currentWeaponState == WeaponState.Idle) || (_currentWeaponState == WeaponState.ReturningToIdle))
            {
                ClockworkTransformBack();
            }
        }
    }

    /// <summary>
    /// The flag is set before the trigger so ClockworkGunEquipped already sees the new form.
    /// CheckAmmo is called only for its UI refresh.
    /// </summary>
    private void ClockworkTransform()
    {
        SetWeaponActionState(WeaponState.Transforming, false);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.cwkTransform);

        cwkWpnIsTransformed = true;
        playerAnims.SetWeaponTrigger("cwkTrans");
        
        // set the "ammo" UI
        CheckAmmo();
    }

    private void ClockworkTransformBack()
    {
        SetWeaponActionState(WeaponState.Transforming, false);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.cwkTransform);
        
        cwkWpnIsTransformed = false;
        playerAnims.SetWeaponTrigger("cwkTransBack");

        // set the "ammo" UI
        CheckAmmo();
    }

    /// <summary>
    /// Stamina is checked before ammo. In gun form with no ammo, the depleted note shows and no
    /// attack plays. The shot and its ammo cost come later, from ClockworkAttackAnimStart.
    /// </summary>
    private void ClockworkAttack()
    {
        if (MonoSingleton<DelusionStats>.Instance.ChangeStamina(smallStaminaAttack, false, 1f) == false) { return; }

        // don't attack with an empty gun
        if (ClockworkGunEquipped())
        {
            if (CheckAmmo() == false)
            {
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("ammo", "NOTE_AMMO_DEPLETED", false);
                return;
            }
        }


        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);
        SetWeaponActionState(WeaponState.Attacking, false);
        currentAttack = AttackType.Clockwork;
        playerAnims.SetWeaponTrigger("cwkAttack");

    }

    /// <summary>
    /// Costs 40 stamina and fires cwkPower. The damage comes from ClockworkPowerAnimStart, which
    /// applies the power doubling.
    /// </summary>
    private void ClockworkPowerAttack()
    {
        if (MonoSingleton<DelusionStats>.Instance.ChangeStamina(largeStaminaAttack, false, 1f) == false) { return; }

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash);

        SetWeaponActionState(WeaponState.Attacking, false);
        currentAttack = AttackType.Clockwork;
        playerAnims.SetWeaponTrigger("cwkPower");
    }



    // *******************************************************
    // ******************* INTERNAL ANIM CALLS ***************
    // *******************************************************


    // UNHOLSTER EVENTS
    internal void BowReady()
    {
        // Animation event marking the draw complete; from here BowRelease fires instead of
        // cancelling.
        bowReadyToFire = true;
    }

    internal void BlockStateEnter()
    {
        isBlocking = true;
    }

    internal void BlockStateExit()
    {
        isBlocking = false;
    }




    //Anim Control Events - internal, but keeping this communication all in the same script
    internal void AttackAnimStart()
    {
        // Hit-frame animation events that enable the held weapon with damage for a normal or power
        // swing.
        EnableWeapon(false, smallStaminaAttack);
    }

    internal void PowerAnimStart()
    {
        EnableWeapon(true, largeStaminaAttack);
    }

    internal void ClockworkAttackAnimStart()
    {
        // In gun form the hit frame fires a shot and spends ammo instead of enabling melee
        // effects.
        if (ClockworkGunEquipped())
        {
            ShootClockworkGun();
            return;
        }

        EnableClockworkWeapon(false);
    }

    internal void ClockworkPowerAnimStart()         { EnableClockworkWeapon(true); }


    /// <summary>
    /// End events route to CalculateNextAttack. The power variants pass true so the wind-down
    /// becomes StrongReturningToIdle.
    /// </summary>
    internal void AttackClockworkEnd()              { CalculateNextAttack(); }

    internal void AttackClockworkPowerEnd()         { CalculateNextAttack(true); }


    internal void AttackEnd()                       { CalculateNextAttack(); }

    internal void PowerEnd()                        { CalculateNextAttack(true); }


    internal void WeaponAnimationComplete()         { }


    // ************** WEAPON EQUIP ***************

    internal void RefreshQuickWeapons()
    {
        // Shared by CheckWeaponIsEquipped before every equipment-dependent action.
        MonoSingleton<DelusionEquipment>.Instance.RefreshQuickWeapons();
        MonoSingleton<DelusionEquipment>.Instance.RefreshAmmo();
    }

    internal void UpdateCurrentWeapon(ItemInstance wpnItemInst)
    {
        // Copies the rarity and maps the item ID to a WeaponType. An unlisted ID logs an error and
        // keeps the previous type, while currentWeapon and the rarity already point at the new
        // item.
        currentWeapon = wpnItemInst;
        currentWeaponRarity = wpnItemInst.rarity;

        switch (wpnItemInst.item.itemID)
        {
            case "sword":
                currentWeaponType = WeaponType.Sword;
                break;

            case "dagger":
                currentWeaponType = WeaponType.Dagger;
                break;

            case "greatsword":
                currentWeaponType = WeaponType.Greatsword;
                break;

            case "bow":
                currentWeaponType = WeaponType.Bow;
                break;

            default:
                Debug.LogError("[Player Weapon Error] Trying to update weapon (DelusionPlayerWeapon.UpdateCurrentWeapon) but the weapon ID is not in the list: " + wpnItemInst.item.itemID);
                break;
        }
    }
}
