/*
 * Runs the player's actions: it takes input events from DelusionInput, checks each against one
 * playerState value and the game state, and hands the work to the weapon, spell, equipment, stats
 * and buff singletons. An item use picks a coroutine by item ID; that coroutine removes one item,
 * waits out the animation, then applies the effect, while equipment such as the scope stays out
 * until another action puts it away. Death and quest transitions start a screen fade and set a
 * flag, and FadeCompleteEvent finishes the work when DelusionGUI reports the fade done. Respawn
 * points come from a fixed chain of quest, region and world-state checks, and reparenting is
 * settled by ParentPriority. All coroutines run on this component, so each StopAllCoroutines call
 * cancels pending item effects, equipment put-away and delayed teleports together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Other systems reach this through MonoSingleton&lt;DelusionPlayerActions&gt;.Instance and read or
/// set its public state fields directly.
/// </summary>
public class DelusionPlayerActions : MonoSingleton<DelusionPlayerActions>
{
	/// <summary>
	/// The state most gates read: Idle lets new items, spells and weapon switches start, and item,
	/// spell, death and fade paths move it away from Idle until a specific method sets it back.
	/// </summary>
	public PlayerState playerState;
	/// <summary>
	/// Records which hand-held equipment was brought out, so EquipmentOut and EquipmentAway know
	/// whether scope effects apply; ItemAnimationComplete resets it to none.
	/// </summary>
	public EquipmentItemUsed equipmentItemUsed;
	public MoveState moveState;
	public LookState lookState;

	[Header("Death / Spawning")]
	public float deathTime = 2f;
	/// <summary>
	/// Length in seconds of the quest transition fade; QuestTransitionComplete runs when it reports
	/// completion.
	/// </summary>
	public float questTransitionTime = 2f;

	public bool isAtSavePoint;
	public bool isGrounded;
	/// <summary>
	/// Cached player object, fetched again on each non-menu scene switch and on demand by the
	/// teleport and reparent methods; while null, CheckIfPlayerActive returns false and most input
	/// is ignored.
	/// </summary>
	GameObject player;
	/// <summary>
	/// Taken from the player in RestartStates; the item, equipment and feedback methods call it
	/// without a null check, except EarthquakeScreenShake.
	/// </summary>
	PlayerAnimations playerAnims;
	float actionTime;
	/// <summary>
	/// A countdown in frames, not seconds: EnemyAlerted sets it to 5 and Update takes 1 off per
	/// frame, so the player counts as in combat for five frames after the latest alert.
	/// </summary>
	float playerInCombat;
	/// <summary>
	/// Quick slot index written by QuickUseItem and read later by SharedPotionStart, so the slot
	/// that gets depleted is the same one the item came from.
	/// </summary>
	int eqpUseablesSlot;
	int eqpSpellsSlot;
	/// <summary>
	/// Model of the equipment currently held; EquipmentAway plays the put-away animation and ends
	/// the use only when this is set.
	/// </summary>
	GameObject currentEquipmentObj;

	[Header("Movement")]
	public bool isDodging;
	public bool isCrouched;
	public bool isMoving;
	public bool isSprinting;

	/// <summary>
	/// Raised in StartPlayerDeath after the player is disabled and before the death fade starts.
	/// </summary>
	public System.Action OnPlayerDeath;
	/// <summary>
	/// Raised at the end of PlayerDeathRespawn, even when no reposition happened because player or
	/// spawnPointManager was null.
	/// </summary>
	public System.Action OnPlayerDeathRespawn;
	/// <summary>
	/// Raised by QuestTransitionComplete once the transition fade has finished.
	/// </summary>
	public System.Action OnQuestTransition;

	/// <summary>
	/// Raised when the home-crystal return lands; the argument is true when the target is the
	/// airship crystal.
	/// </summary>
	public System.Action<bool> OnTeleport;

	/// <summary>
	/// Raised by UseItem for each accepted item before the ID is dispatched, so listeners already
	/// see the new lastItemUsed.
	/// </summary>
	public System.Action OnItemUsed;

	public SpawnPointManager spawnPointManager;
	/// <summary>
	/// Set while a death fade runs; FadeCompleteEvent clears it and then respawns the player.
	/// </summary>
	public bool playerIsDying;
	/// <summary>
	/// Plays the same part as playerIsDying, but for quest transition fades.
	/// </summary>
	public bool questTransition;

	/// <summary>
	/// Item-camera rotation captured by HoldROT when a throw starts, so the projectile follows the
	/// aim at press time and not the aim after the 0.2 s wind-up.
	/// </summary>
	Quaternion ROT_HOLD;

	delegate void Callback();

	/// <summary>
	/// ID of the most recently accepted item, set before its effect runs and kept even when the ID
	/// matches no case.
	/// </summary>
	public string lastItemUsed;

	[Header("Vision Bottles")]
	public DialogueTree visionA;
	public DialogueTree visionB;
	public DialogueTree visionC;
	public DialogueTree visionD;
	public DialogueTree visionE;
	public DialogueTree visionF;
	public DialogueTree visionFrost;

	/// <summary>
	/// Priority of whatever currently parents the player; a new parent takes over only with a
	/// higher priority, and None means any parent may take over.
	/// </summary>
	public ParentPriority currentPlayerParentPriority;

    /// <summary>
    /// Wires this component to scene switches, every input event it handles and the GUI fade
    /// callback; OnDestroy removes the same input and fade subscriptions.
    /// </summary>
    public override void Init()
    {
        base.Init();

        // The listener is added only when the event exists; without it scene switches never call
        // RestartStates, so player stays unset and input stays gated off.
        if (MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch != null)
        {
            MonoSingleton<DelusionSceneControl>.Instance.OnSceneSwitch.AddListener(RestartStates);
        }
        else
        {
            Debug.LogError("PlayerActions cannot find the SceneControl OnSceneSwitch Unity Event.");
        }

        // Each input event maps to one handler here; any handler added must also be removed in
        // OnDestroy so a destroyed instance is not called.
        MonoSingleton<DelusionInput>.Instance.Item += QuickUseItem;
        MonoSingleton<DelusionInput>.Instance.Spell += CastSpell;
        MonoSingleton<DelusionInput>.Instance.SpellCancelled += CancelSpell;
        MonoSingleton<DelusionInput>.Instance.SwitchItem += SwitchItem;
        MonoSingleton<DelusionInput>.Instance.SwitchSpell += SwitchSpell;
        MonoSingleton<DelusionInput>.Instance.SwitchWeapon += SwitchWeaponPressed;
        MonoSingleton<DelusionInput>.Instance.HolsterWeapon += HolsterWeaponPressed;
        MonoSingleton<DelusionInput>.Instance.Attack += AttackPerformed;
        MonoSingleton<DelusionInput>.Instance.AttackPress += AttackPress;
        MonoSingleton<DelusionInput>.Instance.PowerAttack += PowerAttackPressed;
        MonoSingleton<DelusionInput>.Instance.Block += BlockPressed;
        MonoSingleton<DelusionInput>.Instance.BlockCancelled += BlockCancel;
        MonoSingleton<DelusionInput>.Instance.AttackCancelled += AttackCancelled;

        // Death respawn and quest transitions finish only through this callback; without it the
        // game state would stay PLAYER_DISABLED after the fade.
        MonoSingleton<DelusionGUI>.Instance.OnScreenFadeComplete += FadeCompleteEvent;
    }

	public override void OnDestroy ()
	{
		base.OnDestroy();

        // The other singletons may already be gone during shutdown, so each is null-checked before
        // its events are unsubscribed.
        if (MonoSingleton<DelusionInput>.Instance != null)
        {
            MonoSingleton<DelusionInput>.Instance.Item -= QuickUseItem;
            MonoSingleton<DelusionInput>.Instance.Spell -= CastSpell;
            MonoSingleton<DelusionInput>.Instance.SpellCancelled -= CancelSpell;
            MonoSingleton<DelusionInput>.Instance.SwitchItem -= SwitchItem;
            MonoSingleton<DelusionInput>.Instance.SwitchSpell -= SwitchSpell;
            MonoSingleton<DelusionInput>.Instance.SwitchWeapon -= SwitchWeaponPressed;
            MonoSingleton<DelusionInput>.Instance.HolsterWeapon -= HolsterWeaponPressed;
            MonoSingleton<DelusionInput>.Instance.Attack -= AttackPerformed;
            MonoSingleton<DelusionInput>.Instance.AttackPress -= AttackPress;
            MonoSingleton<DelusionInput>.Instance.PowerAttack -= PowerAttackPressed;
            MonoSingleton<DelusionInput>.Instance.Block -= BlockPressed;
            MonoSingleton<DelusionInput>.Instance.BlockCancelled -= BlockCancel;
            MonoSingleton<DelusionInput>.Instance.AttackCancelled -= AttackCancelled;
        }

        if (MonoSingleton<DelusionGUI>.Instance != null)
        {
            MonoSingleton<DelusionGUI>.Instance.OnScreenFadeComplete -= FadeCompleteEvent;
        }

	}

	/// <summary>
	/// Called on every scene switch with the new scene's name; it resets per-scene state and
	/// fetches the player again.
	/// </summary>
	public void RestartStates(string sceneName)
	{
		// Cancels item, equipment and teleport coroutines left from the previous scene before the
		// state is forced back to Idle.
		StopAllCoroutines();
		playerState = PlayerState.Idle;


        // In the menu scene the cached player and animations are left as they were; only the
        // coroutine stop and the Idle reset apply.
        if (sceneName == "DelusionMenu")
        {
            return;
        }

		// GetPlayer(false) may return null, in which case playerAnims keeps its old value and
		// CheckIfPlayerActive stays false.
		player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false);
		isCrouched = false;
		if (player != null) 
		{
			playerAnims = player.GetComponent<PlayerAnimations>();
		}

		// A fresh scene starts with no parent claim, so the first TryReparentPlayer call in it is
		// accepted.
		currentPlayerParentPriority = ParentPriority.None;
	}

	/// <summary>
	/// Called when the player parries: shakes the screen and flashes it white through
	/// PlayerParryAnim, then adds 10 stamina.
	/// </summary>
	internal void ParriedEnemy()
	{
		PlayerParryAnim();
		MonoSingleton<DelusionStats>.Instance.ChangeStamina(10, false, 1f);
	}

	private void Update()
	{
		//input checks
		if (MonoSingleton<DelusionManager>.Instance.CurrentGameState == DelusionManager.GameState.RUNNING)
		{
			CheckForConstantInput();
		}

		//timers
		if (playerInCombat > 0)
		{
			playerInCombat--;
		}
	}

	/// <summary>
	/// Polls held buttons every frame, alongside the one-shot input events wired in Init; releases
	/// are found by noticing the button is no longer held.
	/// </summary>
	void CheckForConstantInput()
	{
		//SPELL INPUT
		if (MonoSingleton<DelusionInput>.Instance.isPressingSpell)
		{
			// Called every frame while held; CastSpell returns early once the player is not Idle
			// or a spell is already charging, so charging starts only once per hold.
			CastSpell();
		}
		else //cancel - SPELL
		{
			if (MonoSingleton<DelusionPlayerSpell>.Instance.currentSpellState == DelusionPlayerSpell.SpellState.Charging) 
			{
                Debug.Log("Cancelling");
			}
		}

		//BLOCK INPUT
		if (MonoSingleton<DelusionInput>.Instance.isPressingBlock)
		{
			// Blocking is kept up by calling BlockConstant every frame the button is held.
			MonoSingleton<DelusionPlayerWeapons>.Instance.BlockConstant();
		}
		else //cancel - BLOCK
		{
			// The cancel is sent only while a block is active, not on every frame the button is
			// up.
			if (MonoSingleton<DelusionPlayerWeapons>.Instance.CheckIsBlocking()) 
			{
				MonoSingleton<DelusionPlayerWeapons>.Instance.BlockCancel ();
			}
		}

		//ATTACK INPUT
		if (MonoSingleton<DelusionInput>.Instance.isPressingAttack)
		{
			// Attack hold and release are forwarded every frame; DelusionPlayerWeapons decides
			// what a continued hold or repeated release means.
			MonoSingleton<DelusionPlayerWeapons>.Instance.AttackHeld();
		}
		else //cancel - ATTACK
		{
			MonoSingleton<DelusionPlayerWeapons>.Instance.AttackReleased();
		}
	}

	IEnumerator ActionTimer (PlayerState newState, float timeToWait)
	{
		playerState = newState;
		yield return new WaitForSeconds (timeToWait);
		playerState = PlayerState.Idle;
	}



	/// <summary>
	/// True only when a player object is cached and the game is RUNNING; the idle and state checks
	/// below all require this first.
	/// </summary>
	public bool CheckIfPlayerActive()
	{
		if (player == null || MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING) 
		{
			return false;
		}
		return true;
	}

	public void EnemyAlerted () 
	{
		// Restarts the five-frame combat countdown; repeated alerts keep pushing it back to 5.
		playerInCombat = 5f;
	}

	public bool CheckAirshipActive()
	{
		if (playerState == PlayerState.Airship) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The counter moves in whole steps from 5 to 0, so this is in effect a test for any value
	/// above zero.
	/// </summary>
	public bool CheckIfPlayerInCombat()
	{
		if (playerInCombat > 0.1f) 
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Requires an active player and exactly the Idle state; item use, spells and weapon switching
	/// all gate on this.
	/// </summary>
	public bool CheckIfPlayerIdle()
	{
		if (!CheckIfPlayerActive ()) 
		{
			return false;
		}

		if (playerState == PlayerState.Idle) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// False while the player is inactive, whatever the state.
	/// </summary>
	public bool MustBeInState(PlayerState requiredState)
	{
		if (!CheckIfPlayerActive ()) 
		{
			return false;
		}
		if (playerState == requiredState) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false while the player is inactive even though the state differs, so callers using
	/// it as a gate also do nothing while inactive.
	/// </summary>
	public bool CantBeInThisState(PlayerState stateToCheck)
	{
		if (!CheckIfPlayerActive ()) 
		{
			return false;
		}
		if (playerState != stateToCheck) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True while equipment or an item is in use; with putAway true it also starts putting the
	/// equipment away, so the triggering press is spent on that.
	/// </summary>
	public bool CheckIfUsingEquipmentOrItem(bool putAway)
	{
		if (playerState == PlayerState.UsingEquipment || playerState == PlayerState.UsingItem)
		{
			if (putAway) 
			{
				EquipmentAway();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// A press while equipment or an item is out only puts it away; another press is needed to
	/// switch.
	/// </summary>
	void SwitchItem()
	{
		if (CheckIfUsingEquipmentOrItem(true))
			return;

		// The state can no longer be UsingItem here, so this check in effect only requires the
		// player to be active.
		if (!CantBeInThisState(DelusionPlayerActions.PlayerState.UsingItem))
			return;

		MonoSingleton<DelusionEquipment>.Instance.SwitchItem();
	}

	/// <summary>
	/// Uses the item in the quick slot chosen in the character stats; empty or unequipped slots do
	/// nothing beyond the camera change made in UseItemLogic.
	/// </summary>
	void QuickUseItem()
	{
		if (!UseItemLogic())
			return;

		// The slot is stored in a field so SharedPotionStart can deplete the same slot after the
		// coroutine starts.
		eqpUseablesSlot = (int)MonoSingleton<DelusionStats>.Instance.characterStats.itemQuickSlot;
		ItemInstance itemToUse = MonoSingleton<DelusionEquipment>.Instance.eqpUseables[eqpUseablesSlot];

		if (itemToUse == null)
        {
			return;
        }

		if (!itemToUse.isEquipped)
			return;

		UseItem(itemToUse, true);
	}

	/// <summary>
	/// Returns true as soon as the shared gates pass; UseItem can still decline afterwards, for
	/// example on an empty stack, without changing the result.
	/// </summary>
	public bool UseItemFromInv(ItemInstance itemInst)
    {
		if (!UseItemLogic())
        {
			return false;
        }

		UseItem(itemInst, false);
		return true;
    }

	/// <summary>
	/// Gate shared by quick use and inventory use: a press while equipment is out only puts it
	/// away, and otherwise the player must be idle before the item camera is enabled.
	/// </summary>
	private bool UseItemLogic()
    {
		if (CheckIfUsingEquipmentOrItem(true))
			return false;

		if (!CheckIfPlayerIdle())
			return false;

		playerAnims.EnableItemCamera(true);

		return true;
	}

	/// <summary>
	/// Checks the item can be used, records it, then dispatches on its item ID to the matching
	/// action.
	/// </summary>
	void UseItem(ItemInstance itemToUse, bool isQuickSlot)
	{
		if (itemToUse == null)
			return;

		if (!CheckIfPlayerIdle())
			return;

		// Only stackable items have their count tested; an empty stack shows a depleted note and
		// nothing else happens.
		if (itemToUse.item.isStackable && itemToUse.amount < 1)
		{
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote(itemToUse.item.itemID, "NOTE_ITEM_DEPLETED", false);
			return;
		}

		// Stops everything still running on this component, including a pending EquipmentEnd,
		// another item's effect or a delayed teleport.
		StopAllCoroutines();

		lastItemUsed = itemToUse.item.itemID;

		if (OnItemUsed != null)
			OnItemUsed();

		// Scope, compass and map run at once and stay out until put away; every other case starts
		// a coroutine that consumes the item and applies its effect after the animation.
		switch (itemToUse.item.itemID)
		{
			// Fixed Items
			case "scope":
				UseScope();
				break;
			case "compass":
				UseCompass();
				break;
			case "map":
				UseMap();
				break;

			//card items
			case "potionHealth":
				StartCoroutine(	UseHealthPotion(isQuickSlot, itemToUse)	);
				break;
			case "potionMana":
				StartCoroutine(	UseManaPotion(isQuickSlot, itemToUse)	);
				break;
			case "potionStamina":
				StartCoroutine(	UseStaminaPotion(isQuickSlot, itemToUse)	);
				break;
			case "potionTruth":
				StartCoroutine(	UseTruthPotion(isQuickSlot, itemToUse)	);
				break;
			case "potionPoison":
				StartCoroutine(	UsePoisonPotion(isQuickSlot, itemToUse)	);
				break;

			case "potionLuck":
				StartCoroutine(UseLuckPotion(isQuickSlot, itemToUse));
				break;

			case "potionElixir":
				StartCoroutine(	UseElixir(isQuickSlot, itemToUse)	);
				break;

			case "potionCast":
				StartCoroutine(	UseSpellcastPotion(isQuickSlot, itemToUse)	);
				break;

			case "potionRegen":
				StartCoroutine(	UseRegenPotion(isQuickSlot, itemToUse)	);
				break;

			case "potionDef":
				StartCoroutine(	UseShieldingPotion(isQuickSlot, itemToUse)	);
				break;

			case "wine":
				StartCoroutine(	UseWineBottle(isQuickSlot, itemToUse)	);
				break;
			case "beer":
				StartCoroutine(	UseBeer(isQuickSlot, itemToUse)	);
				break;

			case "cwkTea":
				StartCoroutine(	UseTeaCwk(isQuickSlot, itemToUse)		);
				break;
			case "scryshroomTea":
				StartCoroutine(	UseTeaPwyll(isQuickSlot, itemToUse)		);
				break;

			case "throwableKnife":
                // The last argument is the base child index of the throwable model; ThrowWeapon
                // adds up to two for rarity, so knife starts at 0, star at 2 and bomb at 4.
                StartCoroutine(ThrowWeapon(isQuickSlot, itemToUse, 0));
                break;
			case "throwableStar":
                StartCoroutine(ThrowWeapon(isQuickSlot, itemToUse, 2));
                break;
			case "throwableBomb":
                StartCoroutine(ThrowWeapon(isQuickSlot, itemToUse, 4));
                break;

			case "summonSpider":
                StartCoroutine(UseSummonSyringe(isQuickSlot, itemToUse));
                break;

			// All vision IDs share one coroutine, which picks the dialogue tree by the same ID.
			case "visionsA":
				StartCoroutine(UseVisionBottle(isQuickSlot, itemToUse));
				break;
			case "visionsB":
				StartCoroutine(UseVisionBottle(isQuickSlot, itemToUse));
				break;
			case "visionsC":
				StartCoroutine(UseVisionBottle(isQuickSlot, itemToUse));
				break;
			case "visionsD":
				StartCoroutine(UseVisionBottle(isQuickSlot, itemToUse));
				break;
			case "visionsE":
				StartCoroutine(UseVisionBottle(isQuickSlot, itemToUse));
				break;
			case "visionsF":
				StartCoroutine(UseVisionBottle(isQuickSlot, itemToUse));
				break;
			case "visionsFrost":
				StartCoroutine(UseVisionBottle(isQuickSlot, itemToUse));
				break;

			// An unmatched ID is only logged; lastItemUsed and OnItemUsed have already been
			// updated by then.
			default:
				Debug.LogError("Trying to use " + itemToUse.item.itemID + " but item.itemID does not correspond to a useable item action.");
				break;
		}
	}

	/// <summary>
	/// Ends any item or equipment use: hides all item models, returns to Idle and clears the
	/// equipment record. It is public so it can be called from outside; within this class
	/// EquipmentEnd calls it.
	/// </summary>
	public void ItemAnimationComplete()
	{
		playerAnims.DisableAllItems();
		playerState = PlayerState.Idle;
		currentEquipmentObj = null;
		equipmentItemUsed = EquipmentItemUsed.none;
	}

	/// <summary>
	/// Marks equipment as fully out; only the scope has extra effects, a 4x camera zoom with the
	/// scope screen.
	/// </summary>
	internal void EquipmentOut()
	{
		playerState = PlayerState.UsingEquipment;

		switch (equipmentItemUsed)
		{
			case EquipmentItemUsed.scope:
				ScopeEffects(true, 4f);
				break;
			default:
				return;
		}
	}

	/// <summary>
	/// Turns off scope effects, then, if an equipment model is held, plays its put-away animation
	/// and ends the use after one second.
	/// </summary>
	void EquipmentAway()
	{
		switch (equipmentItemUsed)
		{
			case EquipmentItemUsed.scope:
				ScopeEffects(false, 1f);
				break;
			default:
				break;
		}

		// With no held model the state is left unchanged here, so the caller's state stays as it
		// was.
		if (currentEquipmentObj == null)
		{
			return;
		}

		// UsingItem during the put-away keeps the idle gates closed until ItemAnimationComplete
		// runs.
		playerState = PlayerState.UsingItem;
		playerAnims.TriggerUseAnimation(currentEquipmentObj, "away");
		StartCoroutine(EquipmentEnd());
	}
	/// <summary>
	/// The one-second wait lets the put-away animation play before models are hidden and the state
	/// returns to Idle.
	/// </summary>
	IEnumerator EquipmentEnd()
	{
		yield return new WaitForSeconds(1f);
		ItemAnimationComplete();
	}

	/// <summary>
	/// Brings the compass out; currentEquipmentObj is stored so EquipmentAway can animate it away
	/// on the next action press.
	/// </summary>
	void UseCompass()
	{
		equipmentItemUsed = EquipmentItemUsed.compass;
        playerState = PlayerState.UsingItem;
        playerAnims.TriggerUseAnimation(playerAnims.compass, null);
		currentEquipmentObj = playerAnims.compass;
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.inventory);
        MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("36_COMPASS", "UsedCompass");
    }
	/// <summary>
	/// Brings the scope out the same way as the compass; the zoom itself starts later in
	/// EquipmentOut.
	/// </summary>
	void UseScope()
	{
		equipmentItemUsed = EquipmentItemUsed.scope;
        playerState = PlayerState.UsingItem;
        playerAnims.TriggerUseAnimation(playerAnims.scope, null);
		currentEquipmentObj = playerAnims.scope;
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.inventory);
        MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("35_SCOPE", "UsedScope");
    }
	/// <summary>
	/// The map is brought out only when AddMapMarker succeeds; otherwise nothing changes and the
	/// player stays Idle.
	/// </summary>
	void UseMap()
	{
		if (MonoSingleton<DelusionBooks>.Instance.AddMapMarker()) 
		{
			equipmentItemUsed = EquipmentItemUsed.map;
            playerState = PlayerState.UsingItem;
            playerAnims.TriggerUseAnimation(playerAnims.map, null);
			currentEquipmentObj = playerAnims.map;
			MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.inventory);
		}
	}

	/// <summary>
	/// With isActive true, shows the scope screen, zooms by multiplier and turns the item camera
	/// off; with false, resets zoom to 1 and turns the camera back on, ignoring multiplier.
	/// </summary>
	void ScopeEffects(bool isActive, float multiplier)
	{
		MonoSingleton<DelusionGUI>.Instance.ToggleScopeScreen(isActive);

		if (isActive)
		{
			MonoSingleton<DelusionManager>.Instance.PlayerCameraZoom(multiplier, false, false);
			playerAnims.EnableItemCamera(false);
		}
		else
		{
			MonoSingleton<DelusionManager>.Instance.PlayerCameraZoom(1f, true, false);
			playerAnims.EnableItemCamera(true);
		}

	}

	/// <summary>
	/// Consumes one of the item before any waiting: from the quick slot recorded in
	/// eqpUseablesSlot, or by ID and rarity from the inventory.
	/// </summary>
	void SharedPotionStart(bool isQuickSlot, ItemInstance itemInst)
	{
		playerState = PlayerState.UsingItem;

		if (isQuickSlot)
		{
			// Because the item is removed before the coroutine's wait, stopping that coroutine
			// during the wait leaves the item consumed with no effect applied.
			MonoSingleton<DelusionEquipment>.Instance.DepleteEquippedStackableItem(eqpUseablesSlot, 1);
		}
		else
		{
			MonoSingleton<DelusionInventory>.Instance.RemoveItemByID(itemInst.item.itemID, itemInst.rarity, itemInst.item.hasRarity, 1, false);
		}
	}

	/// <summary>
	/// Consumes the bottle, waits out the 1.9 s drink animation, then plays the sound and applies
	/// drunkenness scaled by rarity.
	/// </summary>
	IEnumerator UseWineBottle(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);

		playerAnims.TriggerPotionAnimation(playerAnims.potionBottle);
		yield return new WaitForSeconds(1.9f);
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);

		SeperateAlcoholEffects(itemInst);
	}

	/// <summary>
	/// Like wine, but also counts beers drunk in the save facts before applying the fixed beer
	/// drunkenness.
	/// </summary>
	IEnumerator UseBeer(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);

		playerAnims.TriggerPotionAnimation(playerAnims.potionBeer);
		yield return new WaitForSeconds(1.9f);
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);

		MonoSingleton<DelusionSave>.instance.Facts.ChangeOrCreateIntFact("beersDrunk", 1);

		int beersDrunk;
		// The flag is set once the count passes 9, so drinking the tenth beer (10 > 9) sets it,
		// and it is set again on each later beer.
		if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact("beersDrunk", out beersDrunk) && beersDrunk > 9)
		{
			MonoSingleton<DelusionSave>.instance.Facts.SetFact("drunkManyBeers", true);
		}

		SeperateAlcoholEffects(itemInst);
	}

	/// <summary>
	/// Counts the tea in the save facts and grants a minor Charm buff; unlike the other tea it
	/// applies no drunkenness.
	/// </summary>
	IEnumerator UseTeaCwk(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);

		playerAnims.TriggerPotionAnimation(playerAnims.teaCwk);
		yield return new WaitForSeconds(1.9f);
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);

		MonoSingleton<DelusionSave>.instance.Facts.ChangeOrCreateIntFact("teasDrunk", 1);

		EnableMinorSkillBuff(SkillType.Charm);

	}

	/// <summary>
	/// Counts the tea, applies drunkenness by rarity like wine, and grants a minor Lore buff.
	/// </summary>
	IEnumerator UseTeaPwyll(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);

		playerAnims.TriggerPotionAnimation(playerAnims.teaPwyll);
		yield return new WaitForSeconds(1.9f);
		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);

		MonoSingleton<DelusionSave>.instance.Facts.ChangeOrCreateIntFact("teasDrunk", 1);

		SeperateAlcoholEffects(itemInst);

		EnableMinorSkillBuff(SkillType.Lore);
	}

	/// <summary>
	/// Adds a generic skill buff for the given skill: divisor 5 for 40 s, or divisor 10 for 80 s
	/// when the ringPotion item buff is present.
	/// </summary>
	void EnableMinorSkillBuff(SkillType skillType)
	{
		int divisor = 5;
		float duration = 40f;
		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) 
		{
			divisor = 10;
			duration = 80f;
		}

		MonoSingleton<DelusionBuffs>.Instance.buffData.AddGenericSkillBuff(skillType, divisor, duration, true);
	}

	/// <summary>
	/// Consumes the throwable, shows the model that matches type and rarity, plays the use
	/// animation and throws after 0.2 s.
	/// </summary>
	IEnumerator ThrowWeapon(bool isQuickSlot, ItemInstance itemInst, int which)
    {
        SharedPotionStart(isQuickSlot, itemInst);
        // The aim is captured before the wait so the throw uses the rotation at the moment of the
        // press.
        HoldROT();
        // All variant models under the throwable's first child are hidden first, so only the one
        // chosen below is visible.
        foreach (Transform item in playerAnims.throwable.transform.GetChild(0))
        {
            item.gameObject.SetActive(false);
        }

        // Rarity above Poor adds one and above Common adds another; for example a throwableStar
        // with rarity above Common ends at child 2 + 2 = 4.
        if (itemInst.rarity > ItemRarity.Poor)
        {
            which++;
        }
        if (itemInst.rarity > ItemRarity.Common)
        {
            which++;
        }

        playerAnims.throwable.SetActive(true);
        playerAnims.throwable.transform.GetChild(0).GetChild(which).gameObject.SetActive(true);

        playerAnims.TriggerUseAnimation(playerAnims.throwable, null);

        yield return new WaitForSeconds(0.2f);

        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.weaponSlash_Instant);

        // The same index picks the projectile, so the thrown object matches the visible model.
        playerAnims.Throw(which, ROT_HOLD);
    }

	/// <summary>
	/// Applies 45 s of drunkenness whose magnitude is a rarity factor times 2 when already Drunk,
	/// or times 1 otherwise.
	/// </summary>
	void SeperateAlcoholEffects(ItemInstance itemInst)
	{
		float multiplier = 1f;
		if (MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("Drunk")) 
		{
			multiplier = 2f;
		}

		float itemRarity = 1;

		// Beer ignores rarity and always uses 1.5.
		if (itemInst.item.itemID == "beer")
		{
			itemRarity = 1.5f;
		}
		else
		{
			switch (itemInst.rarity)
			{
				case ItemRarity.Poor:
					itemRarity = 1f; // 100%
					break;
				case ItemRarity.Common:
					itemRarity = 1.5f; // 150%
					break;
				case ItemRarity.Fine:
					itemRarity = 2f; // 200%
					break;
				case ItemRarity.Shroomweave:
					itemRarity = 2.5f; // 250%
					break;
				case ItemRarity.Clockwork:
					itemRarity = 2.5f; // 250%
					break;
				case ItemRarity.Void:
					itemRarity = 2.5f; // 250%
					break;
				default:
					itemRarity = 1f; // 100%
					break;
			}
		}

		// The product is truncated to int: Fine wine while Drunk gives 2 × 2 = 4, while beer when
		// sober gives 1.5, truncated to 1.
		float magnitude = itemRarity * multiplier;
		MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyDrunk((int)magnitude, 45f);
	}

	IEnumerator UseSummonItem(bool isQuickSlot, ItemInstance itemInst)
	{
		playerState = PlayerState.UsingItem;
		playerAnims.TriggerPotionAnimation(playerAnims.potionElixirOrange);
		yield return new WaitForSeconds(1.9f);
		bool success = false;

		switch (itemInst.item.itemID)
		{
			case "summonSpider":
				success = MonoSingleton<DelusionPlayerSpell>.Instance.SpellSummon(DelusionPlayerSpell.SummonType.Spider, true);
				break;
		}

		if (success)
		{
			if (isQuickSlot)
			{
				MonoSingleton<DelusionEquipment>.Instance.DepleteEquippedStackableItem(eqpUseablesSlot, 1);
			}
			else
			{
				MonoSingleton<DelusionInventory>.Instance.RemoveItemByID(itemInst.item.itemID, itemInst.rarity, itemInst.item.hasRarity, 1, false);
			}
		}

	}

	/// <summary>
	/// Plays the syringe animation and after 1.9 s tries to summon a spider; it costs 30 health, or
	/// 45 with ringPotion, only if the summon succeeds.
	/// </summary>
	IEnumerator UseSummonSyringe(bool isQuickSlot, ItemInstance itemInst)
	{
		// SharedPotionStart is not called, so this coroutine removes nothing from the quick slot
		// or inventory.
		playerState = PlayerState.UsingItem;
		playerAnims.TriggerPotionAnimation(playerAnims.syringeGun);
		yield return new WaitForSeconds(1.9f);

		switch (itemInst.item.itemID)
		{
			case "summonSpider":
                if (MonoSingleton<DelusionPlayerSpell>.Instance.SpellSummon(DelusionPlayerSpell.SummonType.Spider, true))
				{
                    // Negative so that ChangeHealth subtracts it; the ring adds -15 more, giving
                    // -45.
                    int hpCost = -30;
                    if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion"))
                    {
                        hpCost += -15;
                    }

					MonoSingleton<DelusionStats>.Instance.ChangeHealth(hpCost, false);
				}
				break;
		}
	}

	/// <summary>
	/// Consumes the bottle, plays the bottle animation, puffs smoke after 1.4 s, then after 0.6 s
	/// more opens the dialogue tree for this vision ID.
	/// </summary>
	IEnumerator UseVisionBottle(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);

		playerState = PlayerState.UsingItem;

		playerAnims.TriggerPotionAnimation(playerAnims.visionBottle);
		yield return new WaitForSeconds(1.4f);

		// The smoke effect's parent is activated too, since a child stays hidden while its parent
		// is inactive.
		playerAnims.smokePuffEffect.transform.parent.gameObject.SetActive(true);
		playerAnims.smokePuffEffect.gameObject.SetActive(true);
		playerAnims.smokePuffEffect.Play();
		yield return new WaitForSeconds (0.6f);

		switch (itemInst.item.itemID)
		{
			case "visionsA":
				if (visionA != null)
					MonoSingleton<DelusionDialogueNEW>.Instance.ActivateDialogueTree(visionA, null);
				break;
			case "visionsB":
				if (visionB != null)
					MonoSingleton<DelusionDialogueNEW>.Instance.ActivateDialogueTree(visionB, null);
				break;
			case "visionsC":
				if (visionC != null)
					MonoSingleton<DelusionDialogueNEW>.Instance.ActivateDialogueTree(visionC, null);
				break;
			case "visionsD":
				if (visionD != null)
					MonoSingleton<DelusionDialogueNEW>.Instance.ActivateDialogueTree(visionD, null);
				break;
			case "visionsE":
				if (visionE != null)
					MonoSingleton<DelusionDialogueNEW>.Instance.ActivateDialogueTree(visionE, null);
				break;
			case "visionsF":
				if (visionF != null)
					MonoSingleton<DelusionDialogueNEW>.Instance.ActivateDialogueTree(visionF, null);
				break;
			case "visionsFrost":
				// The Frost vision hides the character name and passes VisionSpeaker to the tree;
				// the other visions pass null.
				if (visionFrost != null)
				{
					MonoSingleton<DelusionDialogueNEW>.Instance.ActivateCharacterName(false);
					MonoSingleton<DelusionDialogueNEW>.Instance.ActivateDialogueTree(visionFrost, "VisionSpeaker");
				}
				break;
		}
	}

	/// <summary>
	/// Restores 50 health plus barter/5 plus might, with 25 more when ringPotion is present.
	/// </summary>
	IEnumerator UseHealthPotion(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);

		playerAnims.TriggerPotionAnimation(playerAnims.potionHealth);
		yield return new WaitForSeconds(1.9f);

		// Integer division: barter 12 and might 5 give 50 + 2 + 5 = 57, or 82 with the ring.
		int refill = 50;
		refill += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() / 5;
		refill += MonoSingleton<DelusionStats>.Instance.characterStats.might.GetValue();

		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) //ring boost
		{
			refill += 25;
		}

		MonoSingleton<DelusionStats>.Instance.ChangeHealth(refill, false);

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
	}

	/// <summary>
	/// Fills health and mana by adding their maximum values; with ringPotion it also sets the
	/// stamina threshold to 100% and adds maximum stamina.
	/// </summary>
	IEnumerator UseElixir (bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);
		
		playerAnims.TriggerPotionAnimation(playerAnims.potionElixirRed);
		yield return new WaitForSeconds(1.9f);

		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) //ring boost
		{
			MonoSingleton<DelusionStats>.Instance.SetStamThresholdByPercentage(1f);
			MonoSingleton<DelusionStats>.Instance.ChangeStamina(MonoSingleton<DelusionStats>.Instance.characterStats.maxStamina.GetValue(), false, 1f);
		}

		MonoSingleton<DelusionStats>.Instance.ChangeHealth(MonoSingleton<DelusionStats>.Instance.characterStats.maxHealth.GetValue(), false);
		MonoSingleton<DelusionStats>.Instance.ChangeMana(MonoSingleton<DelusionStats>.Instance.characterStats.maxMana.GetValue());

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
	}

	/// <summary>
	/// Raises the stamina threshold by 40 + barter/5 (+25 with ringPotion), then adds 1.5 times
	/// that much stamina, rounded up.
	/// </summary>
	IEnumerator UseStaminaPotion(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);
		
		playerAnims.TriggerPotionAnimation(playerAnims.potionStamina);
		yield return new WaitForSeconds(1.9f);
		int refill = 40;
		refill += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() / 5;

		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) //ring boost
		{
			refill += 25;
		}

		// For refill 41 the threshold rises by 41 and stamina by CeilToInt(61.5) = 62.
		MonoSingleton<DelusionStats>.Instance.ChangeStaminaThreshold (refill);
		MonoSingleton<DelusionStats>.Instance.ChangeStamina (Mathf.CeilToInt (refill * 1.5f), false, 1f);

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
	}

	/// <summary>
	/// Restores 40 + barter/5 + wisdom mana, plus 20 with ringPotion; barter 10 and wisdom 3 give
	/// 45.
	/// </summary>
	IEnumerator UseManaPotion(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);
		
		playerAnims.TriggerPotionAnimation(playerAnims.potionMana);
		yield return new WaitForSeconds(1.9f);
		int refill = 40;
		refill += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() / 5;
		refill += MonoSingleton<DelusionStats>.Instance.characterStats.wisdom.GetValue();

		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) //ring boost
		{
			refill += 20;
		}

		MonoSingleton<DelusionStats>.Instance.ChangeMana (refill);

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
	}

	/// <summary>
	/// Applies Truth for 40 + barter/5 seconds, plus 20 with ringPotion.
	/// </summary>
	IEnumerator UseTruthPotion(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);
		
		playerAnims.TriggerPotionAnimation(playerAnims.potionTruth);
		yield return new WaitForSeconds(1.9f);

		int duration = 40;
		duration += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() / 5;

		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) //ring boost
		{
			duration += 20;
		}

		MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyTruth(duration, false);

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
		MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("38_TRUTH", "UsedTruth");
	}

	/// <summary>
	/// Poisons weapons with magnitude 10 + barter/10 for 30 + barter/5 seconds; ringPotion adds 5
	/// magnitude and 10 s.
	/// </summary>
	IEnumerator UsePoisonPotion(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);
		
		playerAnims.TriggerPotionAnimation(playerAnims.potionPoison);
		yield return new WaitForSeconds(1.9f);

		// barter/5 is integer division done before the float add, so barter 12 gives 32 s, not
		// 32.4 s.
		float duration = 30f;
		duration += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() / 5;

		int magnitude = 10;
		magnitude += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() / 10;

		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) //ring boost
		{
			duration += 10f;
			magnitude += 5;
		}

		MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyPoisonedWeapons(magnitude, duration);
	}

	/// <summary>
	/// Applies Luck for 30 seconds plus the full barter value, plus 15 with ringPotion; barter 12
	/// gives 42.
	/// </summary>
	IEnumerator UseLuckPotion(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);

		playerAnims.TriggerPotionAnimation(playerAnims.potionElixirTurq);
		yield return new WaitForSeconds(1.9f);

		int duration = 30;
		duration += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue();

		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) //ring boost
		{
			duration += 15;
		}

		MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyLuck(duration, false);

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
	}

	/// <summary>
	/// Regenerates with magnitude 5 + barter/50 for 15 + barter × 0.05 seconds; barter 100 gives
	/// magnitude 7 for 20 s, and ringPotion adds 5 and 10 s.
	/// </summary>
	IEnumerator UseRegenPotion(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);

		playerAnims.TriggerPotionAnimation(playerAnims.potionElixirOrange);
		yield return new WaitForSeconds(1.9f);

		float duration = 15f;
		duration += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() * 0.05f;

		int magnitude = 5;
		magnitude += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() / 50;

		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) //ring boost
		{
			duration += 10f;
			magnitude += 5;
		}

		MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyRegenBuff(magnitude, duration, false);

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
	}

	/// <summary>
	/// Defence buff of 20 + barter/5 for 20 + barter × 0.2 seconds; barter 25 gives 25 for 25 s,
	/// and ringPotion adds 10 to each.
	/// </summary>
	IEnumerator UseShieldingPotion(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);

		playerAnims.TriggerPotionAnimation(playerAnims.potionDef);
		yield return new WaitForSeconds(1.9f);

		float duration = 20f;
		duration += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() * 0.2f;

		int magnitude = 20;
		magnitude += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() / 5;

		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) //ring boost
		{
			duration += 10f;
			magnitude += 10;
		}

		MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyDefenceBuff(magnitude, duration, false);

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
	}

	/// <summary>
	/// Uses the same formula as the shielding potion but applies a cast buff: barter 25 gives
	/// magnitude 25 for 25 s.
	/// </summary>
	IEnumerator UseSpellcastPotion(bool isQuickSlot, ItemInstance itemInst)
	{
		SharedPotionStart(isQuickSlot, itemInst);

		playerAnims.TriggerPotionAnimation(playerAnims.potionElixirPurple);
		yield return new WaitForSeconds(1.9f);

		float duration = 20f;
		duration += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() * 0.2f;

		int magnitude = 20;
		magnitude += MonoSingleton<DelusionStats>.Instance.characterStats.barter.GetValue() / 5;

		if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("ringPotion")) //ring boost
		{
			duration += 10f;
			magnitude += 10;
		}

		MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyCastBuff(magnitude, duration, false);

		MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.potionDrink);
	}

	IEnumerator ItemEffectDuration(Callback callback, float duration)
	{
		yield return new WaitForSeconds(duration);
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Spell switching is blocked while casting and, through CantBeInThisState, while the player is
	/// inactive.
	/// </summary>
	void SwitchSpell()
	{
		if (!CantBeInThisState(DelusionPlayerActions.PlayerState.CastingSpell))
		{
			return;
		}
		MonoSingleton<DelusionEquipment>.Instance.SwitchSpell();
	}

	/// <summary>
	/// Cancels whatever spell state is active, whether charging or later; with state None it does
	/// nothing.
	/// </summary>
	void CancelSpell ()
	{
		if (MonoSingleton<DelusionPlayerSpell>.instance.currentSpellState != DelusionPlayerSpell.SpellState.None)
		{
			MonoSingleton<DelusionPlayerSpell>.Instance.CancelCharging ();
		}
	}

	/// <summary>
	/// Starts charging the quick-slot spell when the player is idle, no spell is active, mana
	/// covers the cost and any teleport is allowed.
	/// </summary>
	void CastSpell()
	{
		if (!CheckIfPlayerIdle())
		{
			return;
		}

		// The spell slot comes from the character stats each call, so changing the quick slot
		// takes effect on the next press.
		eqpSpellsSlot = (int)MonoSingleton<DelusionStats>.Instance.characterStats.spellQuickSlot;
		ItemInstance spellToCast = MonoSingleton<DelusionEquipment>.Instance.eqpSpells[eqpSpellsSlot];

		if (spellToCast == null)
		{
			return;
		}

		if (!spellToCast.isEquipped)
        {
			return;
        }

		// A spell already in any state other than None makes the call do nothing, which keeps the
		// per-frame calls from CheckForConstantInput from restarting it.
		if (MonoSingleton<DelusionPlayerSpell>.Instance.currentSpellState == DelusionPlayerSpell.SpellState.None)
		{
			// Mana must be at least the cost: 20 mana against a 20 cost is enough.
			if (MonoSingleton<DelusionStats>.Instance.characterStats.currentMana >= DelusionPlayerSpell.GetSpellCost(spellToCast))
			{
				if (CheckTeleport(spellToCast))
				{
					// Item coroutines are cancelled and the state set to CastingSpell before
					// charging, so the idle gates close until the spell system releases them.
					StopAllCoroutines();
					playerState = PlayerState.CastingSpell;
					MonoSingleton<DelusionPlayerSpell>.Instance.StartCharging (spellToCast);
				}
			}
			else
			{
				Debug.Log("Needed mana: " + DelusionPlayerSpell.GetSpellCost(spellToCast) + " and had mana: " + MonoSingleton<DelusionStats>.Instance.characterStats.currentMana);
				// The note shows the spell's first sprite ID with the mana-needed text.
				MonoSingleton<DelusionNote>.Instance.StartSimpleNote(spellToCast.item.spriteIDs[0], "NOTE_MANA_NEEDED", false);
			}
		}
	}

	/// <summary>
	/// Only spellTeleport is checked; when DelusionPlayerSpell says teleport is not allowed, a note
	/// is shown and casting is refused.
	/// </summary>
	bool CheckTeleport(ItemInstance spellToUse)
	{
		if (spellToUse.item.itemID == "spellTeleport")
		{
			if (!MonoSingleton<DelusionPlayerSpell>.Instance.canTeleport)
			{
				MonoSingleton<DelusionNote>.Instance.StartSimpleNote(spellToUse.item.spriteIDs[0], "NOTE_CANT_TELEPORT", false);
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Starts a lore charge for the given mana cost, returning whether it began; a not-idle player
	/// or too little mana shows a note and returns false.
	/// </summary>
	public bool StartLore(int manaCost, LoreTrigger newTriggerScript)
	{
		if (!CheckIfPlayerIdle())
		{
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_NOT_IDLE", false);
			return false;
		}

        // The familiar item buff makes lore free, so the mana check below always passes.
        if (MonoSingleton<DelusionBuffs>.Instance.CheckItemBuffs("familiar"))
        {
            manaCost = 0;
        }

        if (MonoSingleton<DelusionStats>.Instance.characterStats.currentMana >= manaCost)
		{
			// Same entry steps as a spell cast: cancel coroutines and switch to CastingSpell
			// before charging begins.
			StopAllCoroutines();
			playerState = PlayerState.CastingSpell;
			MonoSingleton<DelusionPlayerSpell>.Instance.StartChargingLore(manaCost, newTriggerScript);
			return true;
		}
		else
		{
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconLore", "NOTE_MANA_NEEDED", false);
			return false;
		}
	}

	/// <summary>
	/// Starts a charm charge with no mana check; only the idle gate can refuse it.
	/// </summary>
	public bool StartCharm(CharmTrigger newTriggerScript) 
	{
		if (!CheckIfPlayerIdle())
		{
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemCross", "NOTE_NOT_IDLE", false);
			return false;
		}

		StopAllCoroutines();
		playerState = PlayerState.CastingSpell;
		MonoSingleton<DelusionPlayerSpell>.Instance.StartChargingCharm (newTriggerScript);
		return true;
	}
			
	/// <summary>
	/// Switching needs an idle player and at least one equipped weapon; with one weapon it only
	/// swaps while holstered, since there is nothing to swap to in hand.
	/// </summary>
	void SwitchWeaponPressed()
	{
		if (!CheckIfPlayerIdle())
		{
			return;
		}

        Debug.Log("SwitchWeaponPressed");

        if (MonoSingleton<DelusionEquipment>.Instance.CheckEquippedWeaponsNumber() == 0)
        {
            return;
        }

		if (MonoSingleton<DelusionEquipment>.Instance.CheckEquippedWeaponsNumber() == 1)
		{
			if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == global::DelusionPlayerWeapons.WeaponState.Holstered)
			{
				MonoSingleton<DelusionEquipment>.Instance.SwitchWeapon();
			}
			return;
		}

		// With two or more weapons, a holstered weapon is switched in the equipment, an idle drawn
		// weapon is swapped in hand, and any other weapon state is ignored.
		if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == global::DelusionPlayerWeapons.WeaponState.Holstered)
		{
			MonoSingleton<DelusionEquipment>.Instance.SwitchWeapon();
		}
		else if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == DelusionPlayerWeapons.WeaponState.Idle)
		{
			MonoSingleton<DelusionPlayerWeapons>.Instance.UnholsteredWeaponSwitch();
		}

		// Ammo is refreshed after every press that reaches here, even when the weapon state
		// matched neither branch.
		MonoSingleton<DelusionEquipment>.Instance.RefreshAmmo();
	}

	/// <summary>
	/// Toggles between holstered and drawn for an idle player with a weapon; weapons mid-action are
	/// left alone.
	/// </summary>
	void HolsterWeaponPressed()
	{
		if (!CheckIfPlayerIdle())
		{
			return;
		}

		if (MonoSingleton<DelusionEquipment>.Instance.CheckEquippedWeaponsNumber() < 1)
		{
			return;
		}
	
		if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == global::DelusionPlayerWeapons.WeaponState.Holstered)
		{
			MonoSingleton<DelusionPlayerWeapons>.Instance.UnholsterWeapon();
		}
		else if (MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == DelusionPlayerWeapons.WeaponState.Idle)
		{
			MonoSingleton<DelusionPlayerWeapons>.Instance.HolsterWeapon();
		}
	}

	/// <summary>
	/// Gate shared by the attack and block handlers: the player must be active, and a press while
	/// equipment is out only puts it away.
	/// </summary>
	bool BasicAttackFuncs()
	{
		if (!CheckIfPlayerActive())
			return false;

		if (CheckIfUsingEquipmentOrItem(true))
			return false;

		// Re-enabled so the item camera is on for combat even if a scope or item left it off.
		playerAnims.EnableItemCamera(true);

		return true;
	}

	/// <summary>
	/// Attacks start from Idle, or from WeaponAction so a combo can continue from an ongoing weapon
	/// action.
	/// </summary>
	void AttackPerformed () 
	{
		if (!BasicAttackFuncs())
			return;

		if (playerState == PlayerState.Idle || playerState == PlayerState.WeaponAction) 
		{
			MonoSingleton<DelusionPlayerWeapons>.Instance.AttackRoot();
		}
	}

	void AttackPress () 
	{

	}

	void AttackCancelled () 
	{
	}

	/// <summary>
	/// Same gate as a normal attack, but starts a power attack.
	/// </summary>
	void PowerAttackPressed() 
	{
		if (!BasicAttackFuncs())
			return;

		if (playerState == PlayerState.Idle || playerState == PlayerState.WeaponAction) 
		{
			MonoSingleton<DelusionPlayerWeapons>.Instance.PowerAttackRoot();
		}
	}

	void BlockPressed()
	{
		if (!BasicAttackFuncs())
			return;

		// From WeaponAction a block starts only once the weapon is returning to idle, so it cannot
		// cut into an attack swing.
		if (playerState == PlayerState.Idle || (playerState == PlayerState.WeaponAction && MonoSingleton<DelusionPlayerWeapons>.Instance.currentWeaponState == DelusionPlayerWeapons.WeaponState.ReturningToIdle))
		{
			MonoSingleton<DelusionPlayerWeapons>.Instance.BlockRoot();
		}
	}

	/// <summary>
	/// Block release is forwarded whenever the basic gate passes, whatever the current state.
	/// </summary>
	void BlockCancel()
	{
		if (!BasicAttackFuncs())
			return;

		MonoSingleton<DelusionPlayerWeapons>.Instance.BlockCancel();
	}

	/// <summary>
	/// Shakes the screen for 0.5; a red flash follows only when flashRed is set and the shake
	/// actually started. The shake is attempted even when flashRed is false.
	/// </summary>
	public void PlayerDamagedAnims(bool flashRed)
	{
		if (playerAnims.ScreenShake(0.5f) != false && flashRed)
		{
			MonoSingleton<DelusionGUI>.Instance.FlashRedScreen();
		}
	}

	/// <summary>
	/// The white flash plays only when the 0.33 shake starts.
	/// </summary>
	public void PlayerParryAnim()
	{
		if (playerAnims.ScreenShake(0.33f))
		{
			MonoSingleton<DelusionGUI>.Instance.FlashWhiteScreen();
		}
	}

	/// <summary>
	/// Shakes for 4 and plays the earthquake sound only when the shake starts; it does nothing
	/// before any player animations are cached.
	/// </summary>
	public void EarthquakeScreenShake()
	{
		if (playerAnims == null)
		{
			return;
		}

		if (playerAnims.ScreenShake(4f))
		{
			MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.earthQuake);
		}
	}

	/// <summary>
	/// Picks where the player starts by running the checks below in order; the first match wins, so
	/// moving a check changes which spawn applies.
	/// </summary>
	public Transform GetPlayerStartingPos ()
	{
        // A missing mainQuest task always falls back to the game-start spawn.
        if (MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mainQuest") == null)
        {
            //INVALID TASK ERROR
            return spawnPointManager.gameStartSpawn;
        }
        else if (MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mainQuest") != null && MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mainQuest").activeStage.stageID == 15)
        {
            return spawnPointManager.beforeSwordSpawn;
        }
        else if (MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mainQuest") != null && MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mainQuest").activeStage.stageID == 30)
        {
            //HOME -> UNDERLANDS TRANSITION
            return spawnPointManager.GetAfterVelaSpawn();
        }
        else if (MonoSingleton<DelusionManager>.instance.quickStartingGame)
        {
            return spawnPointManager.GetQuickStartSpawn();
        }
        else if (MonoSingleton<DelusionManager>.Instance.demoMode)
        {
            if (MonoSingleton<DelusionManager>.instance.demoLevel == DelusionManager.DemoLevel.PlayerHouseDemo)
            {
                return spawnPointManager.demoStartSpawn_PlayerHouse;
            }
            return spawnPointManager.demoStartSpawn;
        }
        else if (CheckUnderlandsRural())
        {
            return spawnPointManager.underlandsSpawn;
        }
        else if (CheckUnderlandsCradle())
        {
            // Reached for underlands stage 110 and above; this check runs before the city check
            // because those stages also meet the city's stage >= 60 test.
            return spawnPointManager.underlandsCradle;
        }
        else if (CheckUnderlandsCity())
        {
            return spawnPointManager.underlandsCity;
        }
        else if (CheckCradleTwo())
        {
            // CheckCradleTwo runs before CheckCradleOne and may write the EndRespawnOnce fact, so
            // just asking for the start position can use up that one-time respawn.
            return spawnPointManager.cradleSpawn2;
        }
        else if (CheckCradleOne())
        {
            return spawnPointManager.cradleSpawn;
        }
        else if (CanPlayerSpawnAtCrystal())
        {
			// The crystal spawn is used outside the InqCell world state whenever the spawn manager
			// can find a crystal.
			return spawnPointManager.GetCrystalSpawnPos();
        }
        else if (MonoSingleton<DelusionStats>.Instance.GetWorldState() == CharWorldState.InqCell)
        {
            return spawnPointManager.gameStartSpawn;
        }

        // When nothing above matches, the tutorial death spawn is used.
        return spawnPointManager.GetTutorialDeathSpawn();
	}

	/// <summary>
	/// Starts death: disables the player and damage trigger, raises OnPlayerDeath and starts the
	/// death fade; returns false and does nothing during a screen fade or in the airship.
	/// </summary>
	public bool StartPlayerDeath()
	{
		if (playerState == PlayerState.ScreenFade || playerState == PlayerState.Airship)
		{
			return false;
		}

		MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PLAYER_DISABLED); //might be redundent

		// Dying moves the state away from Idle, so the idle-gated input is refused until the
		// respawn.
		playerState = PlayerState.Dying;
		MonoSingleton<DelusionManager>.Instance.DisablePlayerDamageTrig();

		if (OnPlayerDeath != null)
        {
            OnPlayerDeath.Invoke();
        }

		// The respawn itself is not called here; it runs from FadeCompleteEvent when the fade
		// finishes.
		DeathRespawnTimer();
		return true;
	}
	/// <summary>
	/// Starts the death fade and marks it as a death fade, so the shared completion callback knows
	/// to respawn.
	/// </summary>
	void DeathRespawnTimer()
	{
		//PlayScreenFade here
		MonoSingleton<DelusionGUI>.Instance.GeneralScreenFade(deathTime, false);

		playerIsDying = true;
	}

	/// <summary>
	/// Disables the player and damage trigger and starts a transition fade; QuestTransitionComplete
	/// runs once the fade finishes.
	/// </summary>
	public void StartQuestTransition()
	{
		MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.PLAYER_DISABLED);

		playerState = PlayerState.ScreenFade;
		MonoSingleton<DelusionManager>.Instance.DisablePlayerDamageTrig();

		QuestTransitionTimer();
	}
	void QuestTransitionTimer()
	{
		//PlayScreenFade here
		MonoSingleton<DelusionGUI>.Instance.GeneralScreenFade(questTransitionTime, false);

		questTransition = true;
	}

	/// <summary>
	/// Moves the player straight to the chained god death spawn, with no fade and no state change.
	/// </summary>
	public void ForceRespawnAtDeathGod()
	{
		MonoSingleton<DelusionManager>.Instance.RepositionPlayer(spawnPointManager.GetChainedGodDeathSpawn());
	}


	/// <summary>
	/// Repositions and heals the player, returns to Idle and counts the death, but only when both
	/// player and spawnPointManager exist; the respawn event and RUNNING state follow in every
	/// case.
	/// </summary>
	public void PlayerDeathRespawn()
	{
		if (player != null && spawnPointManager != null) 
		{
            // The spawn point comes from ChangeSpawnBasedOnWorldState, not from
            // GetPlayerStartingPos.
            MonoSingleton<DelusionManager>.Instance.RepositionPlayer(ChangeSpawnBasedOnWorldState()); //spawns player based on map version
            MonoSingleton<DelusionStats>.Instance.ResetHealthOnDeath();
			playerState = PlayerState.Idle;

            //Steam Stat
            int totalPlayerDeaths = 0;
            // The death count is read, increased by one and written back to the save facts.
            MonoSingleton<DelusionSave>.Instance.Facts.GetFact("totalPlayerDeaths", out totalPlayerDeaths);
            totalPlayerDeaths += 1;
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact("totalPlayerDeaths", totalPlayerDeaths);
        }

        if (OnPlayerDeathRespawn != null)
        {
            OnPlayerDeathRespawn.Invoke();
        }

		// Input polling and the active checks resume only here, once the respawn has happened.
		MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);
	}

	/// <summary>
	/// Re-enables the damage trigger and Idle state when a player exists, raises the transition
	/// event and resumes the game.
	/// </summary>
	public void QuestTransitionComplete()
	{
		if (player != null && spawnPointManager != null) 
		{
			MonoSingleton<DelusionManager>.Instance.EnablePlayerDamageTrig();
			playerState = PlayerState.Idle;
		}

		if (OnQuestTransition != null)
		{
			OnQuestTransition();
		}
		MonoSingleton<DelusionManager>.Instance.UpdateState(DelusionManager.GameState.RUNNING);

	}

	/// <summary>
	/// Moves the player to the underlands spawn, only when a player is cached.
	/// </summary>
	public void UnderlandsTravel()
	{
		Transform travelPos = spawnPointManager.underlandsSpawn;

		if (player != null && spawnPointManager != null) 
		{
			MonoSingleton<DelusionManager>.Instance.RepositionPlayer (travelPos);
		}
	}

	/// <summary>
	/// Moves the player to the cradle spawn, only when a player is cached.
	/// </summary>
	public void CradleTravel()
	{
		Transform travelPos = spawnPointManager.cradleSpawn;

		if (player != null && spawnPointManager != null) 
		{
			MonoSingleton<DelusionManager>.Instance.RepositionPlayer (travelPos);
		}
	}

	/// <summary>
	/// Moves the player to the return-from-cradle point, only when a player is cached.
	/// </summary>
	public void ReturnFromCradle()
	{
		Transform travelPos = spawnPointManager.returnFromCradle;

		if (player != null && spawnPointManager != null) 
		{
			MonoSingleton<DelusionManager>.Instance.RepositionPlayer (travelPos);
		}
	}

	/// <summary>
	/// True when the tutorial is over, by fact or by world state, and the player has not yet spoken
	/// to the chained god.
	/// </summary>
	bool ShouldSpawnAtChainedGod()
	{
        bool chainedGodMet = false;
        bool challengesComplete = false;

        MonoSingleton<DelusionSave>.Instance.Facts.GetFact("SpokenToChainedGod", out chainedGodMet);

        // The first test uses GetFact's return value; challengesComplete itself is not read.
        if (MonoSingleton<DelusionSave>.Instance.Facts.GetFact("TutorialChallengesComplete", out challengesComplete) || MonoSingleton<DelusionStats>.Instance.GetWorldState() > CharWorldState.Tutorial) 
		{
            if (!chainedGodMet)
            {
                Debug.Log("DEATH SPAWN: Spoken to chained god...");
                return true;
            }
		}

        return false;
	}

    /// <summary>
    /// Chooses the death respawn: the demo spawn in demo mode, then the chained god if due, the
    /// tutorial spawn in InqCell or Tutorial, and otherwise the nearest death spawn point.
    /// </summary>
    Transform ChangeSpawnBasedOnWorldState()
    {
        if (MonoSingleton<DelusionManager>.Instance.demoMode)
        {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine("Demo spawn mode active.");
            return spawnPointManager.GetDemoDeathSpawn();
        }

        if (ShouldSpawnAtChainedGod())
		{
            Debug.Log("DEATH SPAWN: Getting chained god spawn.");
            return spawnPointManager.GetChainedGodDeathSpawn();
		}

        switch (MonoSingleton<DelusionStats>.Instance.GetWorldState())
        {
            case CharWorldState.InqCell:
                return spawnPointManager.GetTutorialDeathSpawn();
            case CharWorldState.Tutorial:
                return spawnPointManager.GetTutorialDeathSpawn();        
            default:
                MonoSingleton<DelusionNote>.Instance.ConsoleLine("Default spawn mode active.");
                return CalculateNearestDeathRespawn();

        }
    }

    /// <summary>
    /// True while the underlands task exists, is incomplete and is before stage 60; stage 40 is
    /// rural, stage 60 is not.
    /// </summary>
    private bool CheckUnderlandsRural()
    {
        Task underlandsTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("underlands");

        if (underlandsTask == null) //no underlands task found
        {
            return false;
        }

        if (underlandsTask.isComplete) //underlands is already completed, revert back to normal behaviour
        {
            return false;
        }

        if (underlandsTask.activeStage.stageID < 60) // not quite at the city stage yet
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True for an incomplete underlands task at stage 60 or later; stage 110 and above also pass,
    /// which is why the cradle check runs first.
    /// </summary>
    private bool CheckUnderlandsCity()
    {
        Task underlandsTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("underlands");

        if (!CheckQuestActive(underlandsTask))
        {
            return false;
        }

        if (underlandsTask.activeStage.stageID >= 60) // no longer in rural respawns, stage 60+ are city
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True for an incomplete underlands task at stage 110 or later.
    /// </summary>
    private bool CheckUnderlandsCradle()
    {
        Task underlandsTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("underlands");

        if (!CheckQuestActive(underlandsTask))
        {
            return false;
        }

        if (underlandsTask.activeStage.stageID >= 110) // accepted cradle quest
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when the last saved master region is 21 and an incomplete mainQuest is at stage 140 or
    /// later, except exactly 150.
    /// </summary>
    bool CheckCradleOne()
    {
        if (!CheckRegionActive(21))
        {
            return false;
        }

        Task cradleQuestTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("mainQuest");

        if (!CheckQuestActive(cradleQuestTask))
        {
            return false;
        }

        // Stage 150 alone is excluded: 145 and 160 return true, 150 returns false.
        if (cradleQuestTask.activeStage.stageID == 150)
        {
            return false;
        }

        if (cradleQuestTask.activeStage.stageID >= 140) // accepted cradle quest
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// For region 21, true while the cradle task is at stages 70 to 89, and true just once from
    /// stage 90 on.
    /// </summary>
    bool CheckCradleTwo()
    {
        if (!CheckRegionActive(21))
        {
            return false;
        }

        Task cradleInternalQuestTask = MonoSingleton<DelusionTasks>.Instance.GetPlayerTask("cradle");

        if (cradleInternalQuestTask == null)
        {
            return false;
        }

        // At stage 90 or later the first call writes EndRespawnOnce and returns true; every later
        // call finds the fact set and returns false, without falling through to the stage 70 test.
        if (cradleInternalQuestTask.activeStage.stageID >= 90) // tunnels to private deathgod (end), only once (fact)
        {
            bool endRespawnOnce;
            MonoSingleton<DelusionSave>.Instance.Facts.GetFact("EndRespawnOnce", out endRespawnOnce);

            if (!endRespawnOnce)
            {
                MonoSingleton<DelusionSave>.Instance.Facts.SetFact("EndRespawnOnce", true);
                return true;
            }

            return false;
        }

        if (cradleInternalQuestTask.activeStage.stageID >= 70) // accepted cradle quest
        {
            return true;
        }
    
        return false;
    }

    /// <summary>
    /// A task counts as active when it exists and is not complete.
    /// </summary>
    bool CheckQuestActive(Task checkTask)
    {
        if (checkTask == null)
        {
            return false;
        } 

        if (checkTask.isComplete)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Compares the LastSavedMasterRegion save fact with the given number, so the region is the one
    /// at the last save, not the one the player is standing in.
    /// </summary>
    public bool CheckRegionActive(int regionNum)
    {
        int regionID = 0;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact("LastSavedMasterRegion", out regionID);

        if (regionID == regionNum)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Finds the death respawn point closest to the player by straight-line distance.
    /// </summary>
    private Transform CalculateNearestDeathRespawn()
    {
        Debug.Log("DEATH SPAWN: Getting nearest spawn.");

        Transform curTransform = player.transform;

        List<Transform> respawnPositions = spawnPointManager.GetDeathRespawnPos();

        // Points are keyed by distance, so two points at exactly the same distance would make Add
        // throw; the list must also be non-empty, as Min throws on an empty sequence.
        Dictionary<float, Transform> distances = new Dictionary<float, Transform>();

        foreach (Transform respawnPoints in respawnPositions)
        {
            float distance = Vector3.Distance(curTransform.position, respawnPoints.position);
            distances.Add(distance, respawnPoints);
        }

        Transform returnPos;

        // The smallest key always exists in the dictionary, so this returns the nearest point.
        if (distances.TryGetValue(distances.Keys.Min(), out returnPos))
        {
            return returnPos;
        }

        return spawnPointManager.GetDefaultDeathSpawn();
    }

    public List<DeathRespawnPoint> GetDebugSpawnPoints()
    {
        return spawnPointManager.debugRespawnPoints;
    }

	/// <summary>
	/// Home-crystal return: fetches the player if needed, flashes white, fades while region scenes
	/// load, and after one second moves the player to the crystal or airship crystal.
	/// </summary>
	public void PlayerMagicRespawn(bool atAirship = false)
	{
		if (player == null)
		{
			player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false);
		}

		MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell [2]");
		if (player != null && spawnPointManager != null) 
		{
			StartCoroutine(DelayedReturn(1f, atAirship));
			MonoSingleton<DelusionGUI>.Instance.FlashWhiteScreen();
			// The fade is held as long as RegionSceneManager reports loading or unloading,
			// covering the region change caused by the move.
			MonoSingleton<DelusionGUI>.Instance.GeneralScreenFadeWhile(1f, ()=> MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading(), false);
		}
	}

	/// <summary>
	/// Teleports to the given transform at once, or, with useFadeTransition, after a one-second
	/// delay under a fade; a white flash plays in both cases.
	/// </summary>
	public void PlayerTransitTeleport(Transform postion, bool useFadeTransition = false)
	{
		if (player == null)
		{
			player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false);
		}

		if (player != null && postion != null)
		{
			if (!useFadeTransition)
            {
                RepositionPlayerTeleport(postion);
            }
            else
            {
				StartCoroutine(DelayedTransit(1f, postion));
				MonoSingleton<DelusionGUI>.Instance.GeneralScreenFadeWhile(1f, () => MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading(), false);
			}

            MonoSingleton<DelusionGUI>.Instance.FlashWhiteScreen();
		}
	}

	/// <summary>
	/// Waits the given delay so the flash and fade start before the player is moved.
	/// </summary>
	IEnumerator DelayedReturn(float delay, bool atAirship = false)
	{
		yield return new WaitForSeconds(delay);
		RepositionPlayerToCrystal(atAirship);
	}

	/// <summary>
	/// Freezes movement, moves the player after the delay, then waits one frame and until region
	/// loading ends before unfreezing.
	/// </summary>
	IEnumerator DelayedTransit(float delay, Transform position)
    {

        MonoSingleton<DelusionManager>.Instance.GetPlayer(false).GetComponent<PlayerMove>().SetFreezeAllMovement(true);
        yield return new WaitForSeconds(delay);
		RepositionPlayerTeleport(position);
		// One frame passes after the reposition before loading is first checked.
		yield return null;
		yield return new WaitUntil(() => !MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading());
		//FIX RIGIDBODY FALL FROM SKY
		MonoSingleton<DelusionManager>.Instance.GetPlayer(false).GetComponent<PlayerMove>().SetFreezeAllMovement(false);
    }

	/// <summary>
	/// Portal travel uses the plain teleport without a fade.
	/// </summary>
	public void AcademyPortalTeleport (AcademyPortalType portal)
	{
		Transform postion = spawnPointManager.GetAcademySpawnPos(portal);
		PlayerTransitTeleport(postion, false);
	}

	/// <summary>
	/// Raises OnTeleport first, then moves to the airship or normal crystal and returns to Idle.
	/// </summary>
	void RepositionPlayerToCrystal(bool atAirship = false)
	{
        OnTeleport?.Invoke(atAirship);
		MonoSingleton<DelusionNote>.Instance.ConsoleLine("Home Spell [3]");
		MonoSingleton<DelusionManager>.Instance.RepositionPlayer(atAirship ? spawnPointManager.GetAirshipCrystal() : spawnPointManager.GetCrystalSpawnPos());
		playerState = PlayerState.Idle;
	}
	/// <summary>
	/// Moves the player and sets Idle, so a teleport also ends any item or spell state recorded
	/// here.
	/// </summary>
	void RepositionPlayerTeleport(Transform pos)
	{
		MonoSingleton<DelusionManager>.Instance.RepositionPlayer(pos);
		playerState = PlayerState.Idle;
	}

	/// <summary>
	/// Crystal spawning is refused in the InqCell world state and otherwise depends on the spawn
	/// manager finding a crystal spawn.
	/// </summary>
	public bool CanPlayerSpawnAtCrystal ()
	{
		if (MonoSingleton<DelusionStats>.Instance.characterStats.charWorldState == CharWorldState.InqCell) 
		{
			return false;
		}
		if (spawnPointManager.CanFindCrystalSpawn())
        {
			return true;
        }

        return false;
	}
		
	/// <summary>
	/// Stores the item camera's current rotation in ROT_HOLD for the next throw.
	/// </summary>
	public void HoldROT ()
	{
		ROT_HOLD = playerAnims.itemCamera.transform.rotation;
	}

    /// <summary>
    /// Parents the player under newParent when the priority rules allow it, keeping the player's
    /// world scale at 1; returns whether it did.
    /// </summary>
    public bool TryReparentPlayer(ParentPriority newPriority, GameObject newParent)
    {
        if (player == null)
        {
            player = MonoSingleton<DelusionManager>.instance.GetPlayer(false);
        }

        if (CheckPlayerCanBeParented(newPriority))
        {
            player.transform.parent = newParent.transform;
            // The inverse of the parent's world scale cancels it: a parent with lossyScale (2, 2,
            // 2) gives localScale (0.5, 0.5, 0.5). A zero scale axis gives an infinite component.
            player.transform.localScale = new Vector3(1.0f / newParent.transform.lossyScale.x, 1.0f / newParent.transform.lossyScale.y, 1.0f / newParent.transform.lossyScale.z);
            SetNewParentPriority(newPriority);
            
            Debug.Log("[REPARENT]: Player is being reparented to " + newParent.gameObject.name + " which has a priority of: " + newPriority);
            return true;
        }

        return false;
    }
    /// <summary>
    /// Removes any parent, restores scale 1 and clears the priority claim, so the next
    /// TryReparentPlayer succeeds.
    /// </summary>
    public void NullifyPlayerParent()
    {
        if (player == null)
        {
            player = MonoSingleton<DelusionManager>.instance.GetPlayer(false);
        }

        player.transform.parent = null;
        player.transform.localScale = Vector3.one;
        SetNewParentPriority(ParentPriority.None);
		
		// The player is moved into the active scene so it is no longer tied to the scene of its
		// former parent.
		if(player.scene != UnityEngine.SceneManagement.SceneManager.GetActiveScene())
		{
			UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(player, UnityEngine.SceneManagement.SceneManager.GetActiveScene());
		}
        Debug.Log("[REPARENT]: Player parent == NULL.");
    }

    /// <summary>
    /// Reparenting is refused while region scenes load; with no parent or no claim it is allowed,
    /// otherwise only a strictly higher priority wins.
    /// </summary>
    public bool CheckPlayerCanBeParented(ParentPriority newPriority)
    {
		if (MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading())
        {
            return false;
        }

		// Resetting to None keeps the stored priority in step with a player that has no parent.
		if (player.gameObject.transform.parent == null || currentPlayerParentPriority == ParentPriority.None)
        {
            currentPlayerParentPriority = ParentPriority.None; //fix for broken determination on non-Null parents
            return true;
        }

        // Compared by enum order: current High accepts Maximum but refuses Normal and High. None
        // is declared last, so a request with None beats any claim.
        if (newPriority > currentPlayerParentPriority)
        {
            return true;
        }

        return false;
    }

    public void SetNewParentPriority(ParentPriority priority)
    {
        currentPlayerParentPriority = priority;
    }

    /// <summary>
    /// Called when any GUI fade completes; the flags tell which follow-up is due, and each is
    /// cleared before its handler runs so later fades do not repeat it.
    /// </summary>
    private void FadeCompleteEvent()
    {
        if (playerIsDying)
        {
            playerIsDying = false;
            PlayerDeathRespawn();
        }

        if (questTransition)
        {
            questTransition = false;
            QuestTransitionComplete();
        }
    }

    public enum LookState
	{
		straight,
		lookingLeft,
		lookingRight,
	}

	public enum MoveState
	{
		still,
		movingForwards,
		movingBackwards,
		airborne,
	}

	/// <summary>
	/// Declared order matters only for equality checks here; Idle is the state that the idle gates
	/// test for.
	/// </summary>
	public enum PlayerState
	{
		Idle,
		UsingItem,
		CastingSpell,
		WeaponAction,
		Dying,
		ScreenFade,
		UsingEquipment,
		Airship,
	}

	/// <summary>
	/// Hand-held equipment that EquipmentOut and EquipmentAway handle; only scope carries extra
	/// effects.
	/// </summary>
	public enum EquipmentItemUsed
	{
		none,
		compass,
		scope,
		map,
	}

    /// <summary>
    /// Declared order sets the comparison in CheckPlayerCanBeParented: Normal &lt; High &lt;
    /// Maximum &lt; None.
    /// </summary>
    public enum ParentPriority
    {
        Normal,
        High,
        Maximum,
        None
    }
}
