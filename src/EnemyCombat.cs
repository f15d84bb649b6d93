/*
 * Runs an enemy's combat actions: melee swings, bow shots, spell casts (missile, heal, buff),
 * taunts, potion drinking and shield raising. The public entry points check or spend stamina,
 * start an animation through the EnemyAnimator and call SharedAttackStuff, which marks the
 * combatant busy through isPerformingAction. Later callbacks (the …Started and …Ended methods,
 * BowIsReady, SpellIsReady, TriggerSpellCast) arm weapon hitboxes, fire projectiles or apply
 * effects. They then call AttackEndStuff to clear the busy flag, hyper armor and rangedState.
 * Sibling components are fetched once in Initialize, which Awake or ResetCombat runs, whichever
 * comes first.
 */
using UnityEngine;

public class EnemyCombat : MonoBehaviour
{
	// -------------------------------------------------------//
	// ------------------------- SETUP ----------------------//
	public enum EnemyFleshType
	{
		flesh,
		armour,
		ethereal,
		bone
	}

	/// <summary>
	/// When true, AttackTwoStarted arms weaponAttack2Clip through TriggerWeaponDamageAltAttack
	/// instead of weaponClip, so that clip and its EnemyWpnCollider are expected to be assigned.
	/// </summary>
	public bool hasDiffClipForAtk2 = false;

	/// <summary>
	/// Initialize reads its EnemyWpnCollider, and TriggerWeaponDamage activates it to begin hit
	/// detection for a swing.
	/// </summary>
	public GameObject weaponClip;
	public GameObject weaponAttack2Clip;
	private EnemyWpnCollider wpnScript;
	private EnemyWpnCollider wpnScriptAttack2;

	private EnemyStats myStats;
	private EnemyController controller;
	private EnemyAnimator animScript;
	private Transform potion;
	private HeldObjectPivots pivots;

	/// <summary>
	/// CheckTargetInRange uses this with attackSpread.
	/// </summary>
	[Header("Attack Range")][Tooltip("The AI will perform a melee attack when the player is this close; the actual attack range is dictated by hitboxes, not by this.")]
	public float attackRange = 4f;
	/// <summary>
	/// Compared with an unsigned angle from transform.forward, so the 90 default accepts targets
	/// anywhere in the front half.
	/// </summary>
	[Tooltip("The AI will perform a melee attack when the player is within this angle; the actual attack sweep is dictated by hitboxes, not by this.")]
	public float attackSpread = 90f;
	[Tooltip("The AI will fire a projectile when the player is within this angle")]
	public float rangedSpread = 30f;

	public int viewLayerMask=1;

	public EnemyFleshType enemyFleshType;
	public CombatantRangedPool rangedPool;

	[Header("Attack Variables")]
	public bool stopsToAttack = false;
	/// <summary>
	/// Set only by AttackOneTwo, so AttackOneEnded leaves the action running until the second swing
	/// ends.
	/// </summary>
	private bool hasComboAttack = false;
	[HideInInspector]
	public bool hasStrongAttack = false;

	[Header("Attack Data")]
	public bool _isPerformingAction = false;
	/// <summary>
	/// Recorded by SharedAttackStuff on every action, so DecideAttack and DecideAttackCombo swap a
	/// second taunt in a row for AttackOne.
	/// </summary>
	private bool justTaunted = false;
	public bool isBlocking = false;
	public bool isAimingRanged = false;

	private bool hasBeenInitialized = false;

	public enum RangedFireState
	{
		NotFiring,
		Readying,
		Fired,
	}
	public enum SpellType
	{
		Missile,
		Heal,
		Buff,
	}

	public RangedFireState rangedState = RangedFireState.NotFiring;
	public SpellType currentSpellType = SpellType.Missile;

	[Header("Potions")]
	public GameObject potionPrefab;

	// ------------------------- MONO STUFF OVER HERE ----------------------//

	public bool isPerformingAction { get => _isPerformingAction; set => _isPerformingAction = value; }


	/// <summary>
	/// Runs Initialize if ResetCombat or Wakeup-triggered paths have not already done so, then
	/// clears all combat flags.
	/// </summary>
	private void Awake()
	{
		if (!hasBeenInitialized) { Initialize(); }
		ResetCombat();
	}

	/// <summary>
	/// Order matters: animScript must be found before pivots, which live on its animator's object,
	/// and controller before the hasStrongAttack check.
	/// </summary>
	void Initialize()
	{
		myStats = GetComponent<EnemyStats>();
		controller = GetComponent<EnemyController>();
		animScript = GetComponent<EnemyAnimator>();
		animScript?.Initialize();
		pivots = animScript.animator.GetComponent<HeldObjectPivots>();

		wpnScript = weaponClip.GetComponent<EnemyWpnCollider>();
		if (wpnScript == null) { Debug.LogError(weaponClip.name + " Weapon Clip Script is null!"); }

		// The second clip is optional. Without it wpnScriptAttack2 stays null.
		if (weaponAttack2Clip != null)
		{
			wpnScriptAttack2 = weaponAttack2Clip.GetComponent<EnemyWpnCollider>();
		}

		// only combatants without ranged attacks get the strong attack
		if (controller.rangedAttacks != EnemyController.RangedAttacks.Ranged_None) { hasStrongAttack = false; }
		else { hasStrongAttack = true; }


		hasBeenInitialized = true;

		//Now, create the potion if has one. Also, the heldObjectPivots must exist.
		if (myStats.maxPotions > 0 && potion == null && pivots != null) { potion = Instantiate(potionPrefab).transform; pivots.Attach(potion, HeldObjectPivots.Pivot.Belt); }
	}

	/// <summary>
	/// Can be called before Awake, because it initializes on demand. It drops any readied ranged
	/// attack and hides attack objects.
	/// </summary>
	public void ResetCombat()
	{
		if (!hasBeenInitialized) { Initialize(); }
		rangedState = RangedFireState.NotFiring;
		isBlocking = false;
		isAimingRanged = false;
		isPerformingAction = false;
		justTaunted = false;
		animScript.ToggleAttackObjects(false);
	}

	void Update()
	{
	}

	bool CheckCombatantIsIdle()
	{
		if (myStats.enemyIsDying || isPerformingAction)
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Checks stamina without spending it. Only RangedAttack uses this, and the bow or missile
	/// stamina is taken later at release.
	/// </summary>
	bool CheckCombatantIsReady(float staminaCost)
	{
		// attack only if the combatant is fully ready to do so.
		if (!CheckCombatantIsIdle()) { return false; }
		// check if enough stamina
		if (!myStats.CheckEnoughStamina(staminaCost)) { return false; }
		return true;
	}

	public void ReadyHealSpell()
	{
		// Heal and buff spells pay stamina when readied and get hyper armor 60 while readying.
		if (!myStats.TryReduceStamina(myStats.attackStaminaCost)) { return; }
		animScript.hyperArmor = 60;
		animScript.OnReadySpell(SpellType.Heal);
		SharedAttackStuff(false, true, false);
		rangedState = RangedFireState.Readying;
	}
	public void ReadyBuffSpell()
	{
		if (!myStats.TryReduceStamina(myStats.attackStaminaCost)) { return; }
		animScript.hyperArmor = 60;
		animScript.OnReadySpell(SpellType.Buff);
		SharedAttackStuff(false, true, false);
		rangedState = RangedFireState.Readying;
	}
	/// <summary>
	/// If rangedAttacks is neither bow nor spell, the method only logs and nothing starts.
	/// </summary>
	public void RangedAttack()
	{
		if (!CheckCombatantIsReady(myStats.attackStaminaCost)) { return; }
		Debug.Log("Enemy is starting ranged attack");

		if (controller.rangedAttacks == EnemyController.RangedAttacks.Ranged_Bow) { ReadyBow(); }
		else if (controller.rangedAttacks == EnemyController.RangedAttacks.Ranged_Spell) { ReadySpellMissile(); }
	}
	void ReadyBow()
	{
		animScript.OnReadyBow();
		rangedState = RangedFireState.Readying;
		SharedAttackStuff(false, true, false);
		controller.myAudio.EnemyAudioBow(true);
	}
	void ReadySpellMissile()
	{
		animScript.OnReadySpell(SpellType.Missile);
		SharedAttackStuff(false, true, false);
		controller.myAudio.EnemyAudioSpell(true);
		rangedState = RangedFireState.Readying;
	}
	void CancelRanged()
	{
		animScript.OnCancelRanged();
	}
	/// <summary>
	/// Waits a random 0.1 to 1.9 seconds before releasing. StopAllCoroutines cancels any earlier
	/// pending release, so only one shot fires.
	/// </summary>
	public void BowIsReady()
	{
		// fire after random amount of time
		float fireTime = Random.Range(0.1f, 1.9f);
		StopAllCoroutines();
		StartCoroutine(BowReleaseDelay(fireTime));
	}
	System.Collections.IEnumerator BowReleaseDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		ReleaseBow();
	}
	/// <summary>
	/// The result of TryReduceStamina is ignored here, so the arrow still fires when stamina has
	/// run short since RangedAttack's check.
	/// </summary>
	public void ReleaseBow()
	{
		if (myStats.enemyIsDying) { return; }
		myStats.TryReduceStamina(myStats.attackStaminaCost);
		animScript.OnFireBow();
		rangedState = RangedFireState.Fired;
		controller.myAudio.EnemyAudioBow(false);
		ShootArrow();
	}

	//_----- POTIONS
	public void GrabPotion()
	{
		if (potion != null && pivots != null) pivots.Attach(potion, HeldObjectPivots.Pivot.LeftHand, false);
	}
	/// <summary>
	/// Returning the potion to the belt also ends the drinking action.
	/// </summary>
	public void PutAwayPotion()
	{
		if (potion != null && pivots != null) pivots.Attach(potion, HeldObjectPivots.Pivot.Belt, false);
		AttackEndStuff();
	}


	//_----- SPELLS
	public void SpellIsReady()
	{
		// fire after random amount of time
		float fireTime = Random.Range(0.1f, 1.9f);
		StopAllCoroutines();
		StartCoroutine(SpellReleaseDelay(fireTime));
	}
	System.Collections.IEnumerator SpellReleaseDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		SpellRelease();
	}
	/// <summary>
	/// Leaves rangedState alone. TriggerSpellCast sets it to Fired after the effect is applied.
	/// </summary>
	void SpellRelease()
	{
		if (myStats.enemyIsDying) { return; }
		controller.myAudio.EnemyAudioSpell(false);
		myStats.TryReduceStamina(myStats.attackStaminaCost);
		animScript.OnFireSpell();
	}
	/// <summary>
	/// Dispatches on currentSpellType, which this class sets only at its initial Missile value.
	/// </summary>
	public void TriggerSpellCast()
	{
		switch (currentSpellType)
		{
			case SpellType.Missile:
				CastMissile();
				break;
			case SpellType.Heal:
				CastHeal();
				break;
			case SpellType.Buff:
				CastBuff();
				break;
		}
		rangedState = RangedFireState.Fired;
	}


	//_------- EXECUTION
	void ShootArrow()
	{
		// Arrows default to Common. Only Level_3 upgrades them to Fine, and every other level
		// keeps Common.
		ItemRarity arrowRarity = ItemRarity.Common;
		switch (controller.mySpawner.EffectiveLevel())
		{
			case EnemyController.CombatantLevel.Level_2:
				arrowRarity = ItemRarity.Common;
				break;
			case EnemyController.CombatantLevel.Level_3:
				arrowRarity = ItemRarity.Fine;
				break;
		}
		rangedPool.ShootArrow(controller.targetEnemyObj, arrowRarity, myStats.enemyDamage);
	}
	private void CastMissile()
	{
		// Missiles deal double damage: with enemyDamage 12 the first value passed is 24, with 12
		// also passed as a separate argument.
		int missileDamage = myStats.enemyDamage * 2;
		rangedPool.ShootMissile(controller.targetEnemyObj, missileDamage, myStats.enemyDamage, 0, 0);
	}
	/// <summary>
	/// An enemy friend is buffed directly. A player friend gets a generic damage skill buff through
	/// the DelusionBuffs singleton. Any other target gets nothing.
	/// </summary>
	private void CastBuff()
	{
		if (controller.targetFriendObj.GetComponent<EnemyController>() != null)
		{
			controller.targetFriendObj.GetComponent<EnemyController>().Spell_ApplyBuff();
		}
		else if (controller.targetFriendObj.GetComponent<PlayerAgent>() != null)
		{
			MonoSingleton<DelusionBuffs>.Instance.buffData.AddGenericSkillBuff(SkillType.Damage, 10, 40, true);
		}
	}
	private void CastHeal()
	{
		// Truncated to int. With enemyDamage 10 and healMultiplier 1.5, 10 × 3 × 1.5 gives 45.
		int healAmount = (int)(myStats.enemyDamage * 3f * myStats.healMultiplier);
		if (controller.targetFriendObj.GetComponent<EnemyController>() != null)
		{
			controller.targetFriendObj.GetComponent<EnemyController>().Spell_ApplyHeal(healAmount);
		}
		else if (controller.targetFriendObj.GetComponent<PlayerAgent>() != null)
		{
			// The player heal ignores healAmount and scales with the spawner level's underlying
			// enum value: a value of 2 gives 10 + 2 × 5 = 20 per tick for 15.
			int healPerTick = 10 + (int)(controller.mySpawner.EffectiveLevel()) * 5;
			int healDuration = 15;
			MonoSingleton<DelusionBuffs>.Instance.buffData.ApplyRegenHeal(healPerTick, healDuration);
			MonoSingleton<DelusionPlayerSpell>.Instance.spellEffects.ActivateSpiral(healDuration);
		}
	}


	//_--------- MELEE COMBAT
	public void Attack()
	{
	}
	/// <summary>
	/// A roll of 0–99 splits into quarters: 0–24 AttackOne, 25–49 AttackTwo, 50–74 AttackStrong,
	/// 75–99 taunt. The strong slice does nothing when hasStrongAttack is false.
	/// </summary>
	void DecideAttack()
	{
		int randomAttack = Random.Range(0, 100);
		Debug.Log(randomAttack);
		if (randomAttack < 25) { AttackOne(); }
		else if (randomAttack < 50) { AttackTwo(); }
		else if (randomAttack < 75) { AttackStrong(); }
		else
		{
			if (!justTaunted) { Taunt(); }
			else { AttackOne(); }
		}
	}
	void DecideAttackCombo()
	{
		int randomAttack = Random.Range(0, 100);
		// The int roll against 37.5 means 0–37, which is 38 of 100 values, picks AttackOne. 38–74
		// picks AttackStrong.
		if (randomAttack < 37.5f) { AttackOne(); }
		else if (randomAttack < 75) { AttackStrong(); }
		else
		{
			if (!justTaunted) { Taunt(); }
			else { AttackOne(); }
		}
	}

	/// <summary>
	/// Starts every action. It marks the combatant busy and cancels pending coroutines, including
	/// delayed bow or spell releases. It shows attack objects, records whether this was a taunt and
	/// applies one burn tick if burning.
	/// </summary>
	void SharedAttackStuff(bool isTaunt, bool forceStand, bool isMelee)
	{
		isPerformingAction = true;
		controller.AIDebugMessage("isPerformingAction = true");
		StopAllCoroutines();
		animScript.ToggleAttackObjects(true);
		if (isMelee)
		{
			controller.myAnim.AttackWeaponOutCheck();
		}
		justTaunted = isTaunt;

		if (myStats.isBurned > 0)
		{
			myStats.EnemyTakesBuffDamage(myStats.burnPerSec);
		}
	}
	/// <summary>
	/// Potions are counted down only in ApplyPotion, so an interrupted drink keeps its potion.
	/// </summary>
	public void DrinkHealthPotion()
	{
		if (myStats.currentPotions <= 0) { return; }
		animScript.hyperArmor = 40;
		animScript.OnDrinkPotion();
		SharedAttackStuff(false, false, false);
	}
	/// <summary>
	/// Each potion restores a flat 100, whatever the enemy's stats.
	/// </summary>
	public void ApplyPotion()
	{
		controller.myAudio.EnemyAudioDrink();
		myStats.currentPotions--;
		myStats.ApplyHeal(100);
	}

	public void AttackOne()
	{
		if (!myStats.TryReduceStamina(myStats.attackStaminaCost)) { return; }
		hasComboAttack = false;
		animScript.OnAttack();
		SharedAttackStuff(false, false, true);
		controller.myAudio.EnemyAudioAttack();
	}
	public void AttackTwo()
	{
		if (!myStats.TryReduceStamina(myStats.attackStaminaCost)) { return; }
		hasComboAttack = false;
		animScript.OnAttackTwo();
		SharedAttackStuff(false, false, true);
		controller.myAudio.EnemyAudioAttack();
	}
	/// <summary>
	/// Both swing animations are requested at once. hasComboAttack keeps the action open after the
	/// first swing so that AttackTwoEnded closes it.
	/// </summary>
	public void AttackOneTwo()
	{
		if (!myStats.TryReduceStamina(myStats.attackStaminaCost)) { return; }
		hasComboAttack = true;
		animScript.OnAttack();
		animScript.OnAttackTwo();
		SharedAttackStuff(false, false, true);
		controller.myAudio.EnemyAudioAttack();
	}
	/// <summary>
	/// Costs 1.5 times the normal stamina, for example 20 becomes 30.
	/// </summary>
	public void AttackStrong()
	{
		if (!hasStrongAttack) { return; }
		float staminaCost;
		staminaCost = myStats.attackStaminaCost * 1.5f;

		if (!myStats.TryReduceStamina(staminaCost)) { return; }
		SharedAttackStuff(false, false, true);
		controller.myAudio.EnemyAudioStrongAttack();
		animScript.OnAttackStrong();
	}

	/// <summary>
	/// Fetches the animator itself in case Initialize has not run. The combatant stays busy until
	/// WakeupEnded.
	/// </summary>
	public void Wakeup()
	{
		if (animScript == null) { animScript = GetComponent<EnemyAnimator>(); }
		animScript.Wakeup();
		isPerformingAction = true;
	}
	public void WakeupEnded()
	{
		AttackEndStuff();
	}

	public void Taunt()
	{
		Debug.Log("Enemy is taunting");
		SharedAttackStuff(true, false, false);
		controller.myAudio.EnemyAudioTaunt();
		animScript.OnAttackTaunt();
		// add stamina
		myStats.IncreaseStamina(50f);
	}

	/// <summary>
	/// Hyper armor levels: 130 for normal swings, 170 for the strong attack, 20 for taunts.
	/// AttackEndStuff resets it to 0.
	/// </summary>
	public void AttackOneStarted() { animScript.hyperArmor = 130; TriggerWeaponDamage(); }
	public void AttackTwoStarted() {
		animScript.hyperArmor = 130;
		
		// ACTIVATE SWING 2. IF HAS ONE.
		if (hasDiffClipForAtk2) { TriggerWeaponDamageAltAttack(); }
		
		else TriggerWeaponDamage(); }

	public void AttackStrongStarted() { animScript.hyperArmor = 170; TriggerWeaponDamage(); }
	internal void TauntStarted() { animScript.hyperArmor = 20; }


	/// <summary>
	/// This is the shared cleanup for every action end. It clears the busy flag, the combo flag,
	/// the ranged state and the attack objects.
	/// </summary>
	void AttackEndStuff()
	{
		animScript.hyperArmor = 0;
		isPerformingAction = false;
		controller.AIDebugMessage("isPerformingAction = false");
		hasComboAttack = false; rangedState = RangedFireState.NotFiring;
		animScript.ToggleAttackObjects(false);
	}

	internal void TauntEnded()
	{
		AttackEndStuff();
	}

	/// <summary>
	/// Does nothing while dying, or between the two swings of AttackOneTwo.
	/// </summary>
	public void AttackOneEnded()
	{
		if (myStats.enemyIsDying) { return; }
		if (!hasComboAttack) { AttackEndStuff(); }
	}
	public void AttackTwoEnded()
	{
		if (myStats.enemyIsDying) { return; }
		AttackEndStuff();
	}
	public void AttackStrongEnded()
	{
		AttackEndStuff();
	}

	public void BowAttackEnded()
	{
		AttackEndStuff();
	}

	/// <summary>
	/// Also switches off the spell cast effects the animator holds.
	/// </summary>
	public void SpellAttackEnded()
	{
		AttackEndStuff();
		animScript.DeactivateAllArray(animScript.spellCastFX);
	}

	/// <summary>
	/// Copies damage and poison values from the stats at each swing, so changed stats apply to the
	/// next hit. Clearing the hit list lets the same target be hit again by a new swing.
	/// </summary>
	void TriggerWeaponDamage()
	{
		wpnScript.damage = myStats.enemyDamage;
		wpnScript.chanceOfPoisonDecimal = myStats.chanceOfPoisonDecimal;
		wpnScript.poisonTimer = myStats.poisonDuration;
		wpnScript.ClearHitList();
		weaponClip.SetActive(true);
	}

    void TriggerWeaponDamageAltAttack()
    {
		if (weaponAttack2Clip == null) { Debug.LogError("enemy has no alt attack CLIP."); }
		wpnScriptAttack2.damage = myStats.enemyDamage;
		wpnScriptAttack2.chanceOfPoisonDecimal = myStats.chanceOfPoisonDecimal;
		wpnScriptAttack2.poisonTimer = myStats.poisonDuration;
		wpnScriptAttack2.ClearHitList();
		weaponAttack2Clip.SetActive(true);
	}

    /// <summary>
    /// The shield only toggles the busy flag. isBlocking is not changed here.
    /// </summary>
    public void ShieldRaiseStart()
	{
		isPerformingAction = true;
	}

	public void ShieldRaiseEnd()
	{
		isPerformingAction = false;
	}

	/// <summary>
	/// Only targetEnemyObj is considered. For example, a target 3 units away and 45 degrees off
	/// forward passes with the defaults of 4 and 90.
	/// </summary>
	bool CheckTargetInRange()
	{
		GameObject combatantObj;
		// the targetObj contains the entity we wish to focus on.
		// consider them as a combatant
		//    if they are a floating friend, or the player.
		if (controller.targetEnemyObj != null) { combatantObj = controller.targetEnemyObj; }
		else { return false; }

		bool isWithinRange = false;

		float angle = Vector3.Angle(combatantObj.transform.position - transform.position, transform.forward);
		float range = Vector3.Distance(combatantObj.transform.position, transform.position);

		// X within range
		if (angle <= attackSpread && range <= attackRange)
		{
			Debug.DrawLine(transform.position, combatantObj.transform.position, Color.yellow);
			isWithinRange = true;
		}
		else
		{
			isWithinRange = false;
		}
		return isWithinRange;
	}

	/// <summary>
	/// Checks the angle only, against rangedSpread. Distance and obstacles are not tested, and a
	/// null object returns false.
	/// </summary>
	bool CheckTargetInSights(GameObject obj)
	{
		GameObject combatantObj;
		// the targetObj contains the entity we wish to focus on.
		// consider them as a combatant
		//    if they are a floating friend, or the player.
		if (obj != null) { combatantObj = obj; }
		else { return false; }

		bool isWithinSight = false;

		float angle = Vector3.Angle(combatantObj.transform.position - transform.position, transform.forward);

		// X can be seen
		if (angle <= rangedSpread)
		{
			Debug.DrawLine(transform.position, combatantObj.transform.position, Color.yellow);
			isWithinSight = true;
		}
		else
		{
			isWithinSight = false;
		}
		return isWithinSight;
	}
}
