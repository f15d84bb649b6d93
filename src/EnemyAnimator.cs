/*
 * Drives an enemy's Animator and visible gear from its controller, combat and stats components.
 * Awake runs a one-time Initialize that caches components and shows the weapon, ranged item and
 * accessory objects matching the spawner's effective level, then records each renderer's base
 * material color. Each frame Update syncs the potion prop with the potion count, fades the damage
 * flash, feeds locomotion speed to the animator, and blends the combat, passive and holster
 * layers. Event methods such as OnAttack, OnDamage, Stagger and OnDeath fire triggers or play
 * states directly, and a counter tracks nested helpless states.
 */
using UnityEngine;
using System.Collections;

public class EnemyAnimator : MonoBehaviour {

	/// <summary>
	/// <para>[Enemy Armor]</para>
	/// <para>How much armor you get when you taunt</para>
	/// </summary>
	public const int TAUNT_ARMOR_DEFAULT = 20;
	/// <summary>
	/// <para>[Enemy Armor]</para>
	/// <para>How much armor you get when you drink a potion</para>
	/// </summary>
	public const int POTION_ARMOR_DEFAULT = 40;
	/// <summary>
	/// <para>[Enemy Armor]</para>
	/// <para>How much armor you get when you cast</para>
	/// </summary>
	public const int CAST_ARMOR_DEFAULT = 60;
	/// <summary>
	/// <para>[Enemy Armor]</para>
	/// <para>How much armor you get when you attack</para>
	/// </summary>
	public const int ATTACK_ARMOR_DEFAULT = 130;
	/// <summary>
	/// <para>[Enemy Armor]</para>
	/// <para>How much armor you get when you power attack</para>
	/// </summary>
	public const int POWER_ARMOR_DEFAULT = 170;
	/// <summary>
	/// <para>[Enemy Armor]</para>
	/// <para>How much armor you get when you are at rest. Generally 0.</para>
	/// </summary>
	public const int STANDING_ARMOR_DEFAULT = 0;
	/// <summary>
	/// <para>[Enemy Armor]</para>
	/// <para>How much armor you get when you are at rest but are large. Generally 50.</para>
	/// </summary>
	public const int STANDING_ARMOR_BIG_DEFAULT = 50;
	/// <summary>
	/// Damping time in seconds passed to SetFloat, so speedPercent eases toward its new value
	/// instead of jumping.
	/// </summary>
	private const float locomotionAnimationSmoothTime = .1f;
	private EnemyController controller;
	private UnityEngine.AI.NavMeshAgent agent;
	public Animator animator;
	public GameObject modelOfAnimator;
	[Header("Combat Stance")]
	public bool enemyHasCombatStance;
	public bool weaponIsOut;
	public bool hasAlternateIdleLookAnim;
	[Header("Levelled Weapons. [0] = lvl1, [1] = lvl2 etc")]
	public GameObject[] meleeWpnsOut;
	public GameObject[] meleeWpnsOutExtra;
	public GameObject[] meleeWpnsHolstered;
	public GameObject[] rangedWpn;
	public GameObject[] spellBook;
	[Header("Spells. [0] = Green, [1] = Blue, [2] = Red")]
	public GameObject[] spellCastFX;
	[Header("Buffs. [0] = Heal, [1] = Buff")]
	public GameObject[] spellBuffFX;
	public ParticleSystem constantBuffFX;
	[Header("Other levelled accessories")]
	public GameObject[] level1_items;
	public GameObject[] level2_items;
	public GameObject[] level3_items;
	[Header("Gameobjects Active When Attacking")]
	public GameObject[] onWhenAttacking;
	public GameObject[] offWhenAttacking;
	[Header("Blocking")]
	public ParticleSystem blockEffect;
	protected EnemyCombat combat;
	protected EnemyStats stats;
	/// <summary>
	/// These weights persist across frames and are clamped to 0..1; combat drives layer 0, passive
	/// layer 2 and holster layer 3.
	/// </summary>
	float combatLayerWeight;
	float passiveLayerWeight;
	float holsterLayerWeight;
	[HideInInspector]
	public bool isHolstering;
	/// <summary>
	/// Seconds counted while the holster layer has any weight; once past 3 it forces isHolstering
	/// off.
	/// </summary>
	float holsterStopTimer;
	/// <summary>
	/// Lets Initialize be called more than once without re-fetching components or resetting
	/// equipment.
	/// </summary>
	bool hasBeenInitialized;
	[Header("Other Info")]
	public float onDamageFadeTimer = .5f;

	HeldObjectPivots pivots;
	Transform potion;

	/// <summary>
	/// Nesting depth of helpless states: SetHelpless raises or lowers it with a floor of 0, and
	/// IsHelpless is true while it is above 0.
	/// </summary>
	int helplessnessCounter;

	public int hyperArmor;

	[Header("Damage Flash")]
	public Color damageFlashColor = new Color(.8f, .1f, 0f);
	public float damageFlashDecayTime = .4f;
	public float damageFlashIntensity = .75f;
	const bool DAMAGE_FLASH_ENABLED = true;
	Renderer[] enemyRenderers;
	/// <summary>
	/// One base color per renderer, at the same index as enemyRenderers; these are restored when
	/// the damage flash ends.
	/// </summary>
	Color[] baseTexColors;
	/// <summary>
	/// Set to 1 on each hit and decays to 0 over damageFlashDecayTime seconds.
	/// </summary>
	float damageFlashStrength;

	void Awake() {
		Initialize();
		// animator is assigned inside Initialize, so this scan depends on that call having run
		// first.
		enemyRenderers = animator.GetComponentsInChildren<Renderer>();
		baseTexColors = new Color[enemyRenderers.Length];
		for (int i = 0; i < enemyRenderers.Length; i++) {
			// Reading .material gives each renderer its own material instance, so the flash tints
			// only this enemy.
			baseTexColors[i] = enemyRenderers[i].material.color;
		}
	}

	public void Wakeup() {
		animator.SetTrigger("wakeup");
	}

	public void Initialize() {
		if (!hasBeenInitialized) {
			controller = GetComponent<EnemyController> ();
			agent = GetComponent<UnityEngine.AI.NavMeshAgent> ();
			// The animator on the assigned model object wins; otherwise the first Animator found
			// on this object or its children is used.
			if (modelOfAnimator != null) {
				animator = modelOfAnimator.GetComponent<Animator> ();
			} else {
				animator = GetComponentInChildren<Animator>();
			}
			pivots = animator.GetComponent<HeldObjectPivots>();
			combat = GetComponent<EnemyCombat>();
			stats = GetComponent<EnemyStats>();

			if (hasAlternateIdleLookAnim) {
				animator.SetBool("altLook", true);
			}

			// SetupEquipment reads controller and the spawner level, so it must come after
			// controller is fetched above.
			SetupEquipment();

			helplessnessCounter = 0;


			hasBeenInitialized = true;
		}
	}

	protected virtual void Update() {
		// The potion prop is shown while potions remain and hidden at zero or fewer; it is skipped
		// entirely when null.
		if (potion != null) {
			if (stats.currentPotions <= 0) {
				potion.gameObject.SetActive(false);
			} else if (stats.currentPotions > 0) {
				potion.gameObject.SetActive(true);
			}
		}

		UpdateDamageFlash();

		float speedPercent = controller.CurrentSpeed() / agent.speed; // Current speed determined by nav mesh agent. Quicker path = slower speed
		animator.speed = stats.isSlowed > 0 ? stats.speedMultiplier : 1f;
		// Example: CurrentSpeed 1.75 with agent.speed 3.5 gives 0.5 while running, but walking
		// feeds half that, 0.25.
		if (controller.isRunning) {
			animator.SetFloat("speedPercent", speedPercent, locomotionAnimationSmoothTime, Time.deltaTime);
		} else {
			animator.SetFloat("speedPercent", speedPercent / 2, locomotionAnimationSmoothTime, Time.deltaTime);
		}

		// Stance layers blend only for enemies flagged with a combat stance, and the holster layer
		// only for weapons that need unholstering.
		if (enemyHasCombatStance) {
			CalculateCombatStance();
		}
		if (controller.meleeAttacks == EnemyController.MeleeAttacks.Melee_NeedsUnholster) {
			CalculateHolsterStance();
		}
	}

	/// <summary>
	/// Melee state is set first, then the bow and spellbook show only for their matching ranged
	/// type and are hidden otherwise, then the level accessories, and finally the attack-only
	/// objects return to their idle state.
	/// </summary>
	void SetupEquipment() {
		if (controller.meleeAttacks == EnemyController.MeleeAttacks.Melee_NeedsUnholster) {
			WeaponAway();
		} else {
			WeaponOut();
		}

		bool isBow = false, isSpell = false;
		if (controller.rangedAttacks == EnemyController.RangedAttacks.Ranged_Bow) {
			isBow = true;
		} else if (controller.rangedAttacks == EnemyController.RangedAttacks.Ranged_Spell) {
			isSpell = true;
		}

		ToggleEquipLevel(rangedWpn, isBow);
		ToggleEquipLevel(spellBook, isSpell);

		ToggleAccessories();

		ToggleAttackObjects(false);
    }

	void ToggleAccessories() {
		// Only the current level's accessory array stays active; for any other level value nothing
		// is changed.
		switch (controller.mySpawner.EffectiveLevel()) {
			case EnemyController.CombatantLevel.Level_1:
				ToggleArray(level2_items, false);
				ToggleArray(level3_items, false);
				ToggleArray(level1_items, true);
				break;
			case EnemyController.CombatantLevel.Level_2:
				ToggleArray(level1_items, false);
				ToggleArray(level3_items, false);
				ToggleArray(level2_items, true);
				break;
			case EnemyController.CombatantLevel.Level_3:
				ToggleArray(level1_items, false);
				ToggleArray(level2_items, false);
				ToggleArray(level3_items, true);
				break;
			default: break;
		}
	}

	/// <summary>
	/// The two arrays always end in opposite states: true shows onWhenAttacking and hides
	/// offWhenAttacking.
	/// </summary>
	public void ToggleAttackObjects(bool isActive) {
		if (onWhenAttacking != null) {
			foreach(GameObject objs in onWhenAttacking) {
				objs.SetActive(isActive);
			}
		}
		if (offWhenAttacking != null) {
			foreach(GameObject objs in offWhenAttacking) {
				objs.SetActive(!isActive);
			}
		}
	}

	void ToggleArray(GameObject[] array, bool isActive) {
		// Null arrays and null entries are skipped, so empty inspector slots are allowed.
		if (array == null) return;
		foreach (GameObject obj in array) {
			if (obj != null) {
				obj.SetActive(isActive);
			}
		}
	}

	#region Weapons && Misc gfx
	/// <summary>
	/// Index 0 serves level 1 and is also the fallback: entries 0 to 2 are first switched off, then
	/// the entry for the effective level receives isActive.
	/// </summary>
	void ToggleEquipLevel(GameObject[] arrayToToggle, bool isActive) {
		if (arrayToToggle == null) return;
		if (arrayToToggle.Length < 1) return;
		bool gfxChanged = false;
		//Executes regardless to prevent DW from going 1/3, etc.
		if (arrayToToggle[0] != null) arrayToToggle[0].SetActive(false);
		if (arrayToToggle.Length >= 2 && arrayToToggle[1] != null) arrayToToggle[1].SetActive(false);
		if (arrayToToggle.Length >= 3 && arrayToToggle[2] != null) arrayToToggle[2].SetActive(false);

		switch (controller.mySpawner.EffectiveLevel()) {
			case EnemyController.CombatantLevel.Level_2:
				if (arrayToToggle.Length >= 2 && arrayToToggle[1] != null) {
					arrayToToggle[1].SetActive(isActive);
					gfxChanged = true;
				}
				break;
			case EnemyController.CombatantLevel.Level_3:
				if (arrayToToggle.Length >= 3 && arrayToToggle[2] != null) {
					arrayToToggle[2].SetActive(isActive);
					gfxChanged = true;
				}
				break;
			default: break;
		}
		// When the level has no usable entry, index 0 gets the state. Example: a two-item array at
		// Level_3 has no index 2, so gfxChanged stays false and index 0 is set.
		if (!gfxChanged) {
			arrayToToggle[0].SetActive(isActive);
		}
	}
	#endregion

	#region SpellCasting
	/// <summary>
	/// Spell types map to slots as Missile to 2, Heal to 0 and Buff to 1; any other type leaves the
	/// array untouched.
	/// </summary>
	public void ActivateSpellEffect(EnemyCombat.SpellType spell, GameObject[] array) {
		switch (spell) {
			case EnemyCombat.SpellType.Missile:
				ToggleSpellEffect(array, 2);
				break;
			case EnemyCombat.SpellType.Heal:
				ToggleSpellEffect(array, 0);
				break;
			case EnemyCombat.SpellType.Buff:
				ToggleSpellEffect(array, 1);
				break;
			default: break;
		}
	}

	/// <summary>
	/// Enables only the chosen slot, disables every other slot, and restarts the chosen slot's
	/// SpellEffect if it has one.
	/// </summary>
	void ToggleSpellEffect(GameObject[] array, int arrayNum) {
		for (int i = 0; i < array.Length; i++) {
			if (i == arrayNum) {
				array[i].SetActive(true);
				if (array[i].GetComponent<SpellEffect>() != null) {
					array[i].GetComponent<SpellEffect>().StartEffect();
				}
			} else {
				array[i].SetActive(false);
			}
		}
	}

	public void DeactivateAllArray(GameObject[] array) {
		if (array == null) return;
		if (array.Length < 1) return;
		for (int i = 0; i < array.Length; i++) {
			array[i].SetActive(false);
		}
	}

	/// <summary>
	/// Turning on activates the object before Play; turning off stops the particles before
	/// deactivating the object.
	/// </summary>
	public void ActivateBuffFX(bool isActive) {
		if (constantBuffFX == null) return;

		if (isActive) {
			constantBuffFX.gameObject.SetActive(true);
			constantBuffFX.Play();
		} else {
			constantBuffFX.Stop();
			constantBuffFX.gameObject.SetActive(false);
		}
	}
	#endregion

	#region Combat Stance
	/// <summary>
	/// Weights move at 1 per second, so a full swap between the combat and passive layers takes
	/// about a second (about 0.0167 per frame at 60 fps); dying snaps them instead.
	/// </summary>
	void CalculateCombatStance() {
		//Full combat stance rather than half
		if (controller.myStats.enemyIsDying) {
			//When the enemy is dying, we want instant combat stance
			//So we don't blend between the standard directional death and the aggro teches death.
			combatLayerWeight = 1; passiveLayerWeight = 0;
		} else if (controller.ReturnInCombat() == EnemyController.CombatModes.InCombat) {
			combatLayerWeight += Time.deltaTime;
			passiveLayerWeight -= Time.deltaTime;
		} else {
			combatLayerWeight -= Time.deltaTime;
			passiveLayerWeight += Time.deltaTime;
		}

		combatLayerWeight = Mathf.Clamp(combatLayerWeight, 0f, 1f);
		passiveLayerWeight = Mathf.Clamp(passiveLayerWeight, 0f, 1f);

		animator.SetLayerWeight(0, combatLayerWeight);
		animator.SetLayerWeight(2, passiveLayerWeight);
	}
	#endregion

	#region Holster
	/// <summary>
	/// The holster layer rises at 5 per second, reaching full weight in about 0.2 s, and falls at
	/// the same rate afterward. The timer counts every weighted frame, fade-outs included, and
	/// resets only after passing 3, which clears isHolstering even if HolsterComplete has not
	/// arrived.
	/// </summary>
	void CalculateHolsterStance() {

		if (controller.myStats.enemyIsDying) {
			//For dying enemies we want an instant cutoff, since they're not going to need their weapon next frame
			holsterLayerWeight = 0; isHolstering = false;
		} else if (isHolstering) {
			holsterLayerWeight += Time.deltaTime * 5f;
		} else if (holsterLayerWeight > 0) {
			holsterLayerWeight -= Time.deltaTime * 5f;
		}

		holsterLayerWeight = Mathf.Clamp(holsterLayerWeight, 0f, 1f);

		if (holsterLayerWeight > 0) {
			holsterStopTimer += Time.deltaTime;
		}
		if (holsterStopTimer > 3f) {
			isHolstering = false;
			holsterStopTimer = 0f;
		}

		animator.SetLayerWeight(3, holsterLayerWeight);
	}

	internal void CombatHolster() {
	}

	internal void CombatHolsterComplete() {
	}

	/// <summary>
	/// Shows the holstered model for the current level and hides the drawn model and its extras.
	/// </summary>
	internal void WeaponAway() {
		controller.AIDebugMessage("Enemy Weapon AWAY");
		animator.SetBool("weaponOut", false);
		weaponIsOut = false;
		ToggleEquipLevel(meleeWpnsOut, false);
		ToggleEquipLevel(meleeWpnsHolstered, true);

		ToggleMeleeExtraGfx(false);
	}

	internal void WeaponOut() {
		controller.AIDebugMessage("Enemy Weapon OUT");
		animator.SetBool("weaponOut", true);
		weaponIsOut = true;
		// Enemies with no melee attack keep their melee models unchanged; only the animator flag
		// and the extras change.
		if (controller.meleeAttacks != EnemyController.MeleeAttacks.Melee_None) {
			ToggleEquipLevel(meleeWpnsOut, true);
			ToggleEquipLevel(meleeWpnsHolstered, false);
		}

		ToggleMeleeExtraGfx(true);
	}

	void ToggleMeleeExtraGfx(bool isActive) {
		if (meleeWpnsOutExtra == null || meleeWpnsOutExtra.Length == 0) return;

		foreach (GameObject obj in meleeWpnsOutExtra) {
			obj.SetActive(isActive);
		}
	}

	/// <summary>
	/// Undoes the SetHelpless(true) made by ActivateHolsterAnim.
	/// </summary>
	internal void HolsterComplete() {
		SetHelpless(false);
		controller.AIDebugMessage("Enemy Holster Complete.");
		isHolstering = false;
	}

	/// <summary>
	/// For weapons that need unholstering, the flag is restored only when weaponIsOut says drawn
	/// but the animator bool is false; every other melee type forces it true.
	/// </summary>
	public void AttackWeaponOutCheck() {
		if (controller.meleeAttacks == EnemyController.MeleeAttacks.Melee_NeedsUnholster) {
			if (weaponIsOut && !animator.GetBool("weaponOut")) {
				animator.SetBool("weaponOut", true);
			}
		} else {
			animator.SetBool("weaponOut", true);
		}
	}

	internal void ActivateHolsterAnim() {
		// The early return keeps one holster from raising the helplessness count twice.
		if (isHolstering) return;
		SetHelpless(true);
		controller.AIDebugMessage("Activating Holster Anim.");

		animator.SetTrigger("activateHolster");
		isHolstering = true;
	}
	#endregion

	/// <summary>
	/// Restarts Locomotion at time 0 on all layers (-1), clears the hostility and idle-look flags,
	/// hides the spell effects and rebuilds the equipment; helplessnessCounter is left unchanged.
	/// </summary>
	public void ResetAnimations() {
		if (animator == null) {
			Debug.LogError("[ENEMY NULL]: " + gameObject.name + " is ResettingAnimations() but animator is null");
			return;
		}
		animator.Play("Locomotion", -1, 0f);
		animator.SetBool("enemyIsHostile", false);
		animator.SetBool("idleLook", false);

		DeactivateAllArray(spellCastFX);
		DeactivateAllArray(spellBuffFX);
		isHolstering = false;

		SetupEquipment();
	}

	#region Setup Combat Animations
	public void OnReadySpell(EnemyCombat.SpellType spellType) {
		if (controller.myStats.enemyIsDying)
			return;

		animator.SetTrigger("spellStart");
		// Records the spell type and aiming state on combat before lighting the matching cast
		// effect.
		combat.currentSpellType = spellType;
		combat.isAimingRanged = true;

		switch (spellType) {
			case EnemyCombat.SpellType.Missile:
				ActivateSpellEffect(EnemyCombat.SpellType.Missile, spellCastFX);
				break;
			case EnemyCombat.SpellType.Heal:
				ActivateSpellEffect(EnemyCombat.SpellType.Heal, spellCastFX);
				break;
			case EnemyCombat.SpellType.Buff:
				ActivateSpellEffect(EnemyCombat.SpellType.Buff, spellCastFX);
				break;
			default: break;
		}
	}

	public void ActivateBuffEffect(EnemyCombat.SpellType spellType) {
		if (controller.myStats.enemyIsDying)
			return;

		switch (spellType) {
			case EnemyCombat.SpellType.Heal:
				ActivateSpellEffect(EnemyCombat.SpellType.Heal, spellBuffFX);
				break;
			case EnemyCombat.SpellType.Buff:
				ActivateSpellEffect(EnemyCombat.SpellType.Buff, spellBuffFX);
				break;
			default: break;
		}
	}

	public void OnReadyBow() {
		if (controller.myStats.enemyIsDying)
			return;

		animator.SetTrigger("rangedStart");
		combat.isAimingRanged = true;
	}
	public void OnCancelRanged() {
		if (controller.myStats.enemyIsDying)
			return;

		animator.SetTrigger("cancelRanged");
		combat.isAimingRanged = false;
	}

	public void OnFireSpell() {
		if (controller.myStats.enemyIsDying)
			return;

		// Both the trigger and a direct Play of the fire state are issued, and aiming ends at
		// once.
		animator.SetTrigger("rangedFire");
		animator.Play("SpellFire1");
		combat.isAimingRanged = false;
	}

	public void OnFireBow() {
		if (controller.myStats.enemyIsDying)
			return;

		animator.SetTrigger("rangedFire");
		animator.Play("RangedFire");
		combat.isAimingRanged = false;
	}

	public void OnAttack() {
		if (!controller.myStats.enemyIsDying) {
			// Blocking enemies use a separate attack trigger.
			if (combat.isBlocking) {
				animator.SetTrigger("blockingAttack");
			} else {
				animator.SetTrigger("attack");
			}
		}
	}

	public void OnDrinkPotion() {
		if (!controller.myStats.enemyIsDying)
			animator.SetTrigger("drink");
	}

	public void OnAttackTwo() {
		if (!controller.myStats.enemyIsDying)
			animator.SetTrigger("attack2");
	}

	public void OnAttackStrong() {
		if (!controller.myStats.enemyIsDying)
			animator.SetTrigger("attackStrong");
	}

	public void OnAttackTaunt() {
		if (!controller.myStats.enemyIsDying)
			animator.SetTrigger("taunt");
	}

	public void OnDamage() {
		if (controller.myStats.enemyIsDying)
			return;

		animator.SetTrigger("takeDamage");
		// Layer 1 is fully weighted at once; DamageTimer zeroes it after onDamageFadeTimer seconds
		// unless the enemy is dying.
		animator.SetLayerWeight(1, 1f);

		if (controller.IsBlocking() && blockEffect != null) {
			blockEffect.Play();
		}

		StartCoroutine(DamageTimer());

		damageFlashStrength = 1;

		controller.myAudio.EnemyAudioDamage();
	}

	IEnumerator DamageTimer() {
		yield return new WaitForSeconds(onDamageFadeTimer);
		if (!controller.myStats.enemyIsDying) {
			animator.SetLayerWeight(1, 0f);
		}
	}

	void UpdateDamageFlash() {
		if (damageFlashStrength > 0) {
			// Example: with a decay time of 0.4 at 60 fps, strength drops about 0.042 per frame,
			// so the first frame lerps about 0.72 (0.958 × 0.75) toward the flash color. Once
			// strength crosses 0 the base colors are restored once, and the outer check then skips
			// all further work.
			damageFlashStrength -= Time.deltaTime / damageFlashDecayTime;
			if (damageFlashStrength > 0) {
				for (int i = 0; i < enemyRenderers.Length; i++) {
					enemyRenderers[i].material.color = Color.Lerp(baseTexColors[i], damageFlashColor, damageFlashStrength * damageFlashIntensity);
				}
			} else {
				for (int i = 0; i < enemyRenderers.Length; i++) {
					enemyRenderers[i].material.color = baseTexColors[i];
				}
			}
		}
	}

	internal void ActivateParry() {
		if (controller.myStats.enemyIsDying) {
			return;
		}

		// Plays Parry on the base layer, halts movement, cancels the current action and aiming,
		// and plays the damage sound.
		SetHelpless(true);
		animator.Play("Parry", 0);
		controller.Stop();
		controller.combat.isPerformingAction = false;
		combat.isAimingRanged = false;
		controller.myAudio.EnemyAudioDamage();
	}

	internal void Stagger() {
		if (controller.myStats.enemyIsDying) return;

		// Example: staggering during a parry (counter 1, state Parry) keeps the counter at 1,
		// while staggering during a stagger raises it to 2.
		if (helplessnessCounter == 0 || animator.GetCurrentAnimatorStateInfo(0).IsName("Stagger")) {
			// don't "stack" helplessness but restart the stagger animation if we take a hit while already helpless
			SetHelpless(true);
		}

		// Normalized time 0 restarts the clip even if it is already playing.
		animator.Play("Stagger", 0, 0);
		controller.Stop();
		controller.combat.isPerformingAction = false;
		combat.isAimingRanged = false;
	}

	public void SetBlocking(bool value) {
		animator.SetBool("blocking", value);
	}

	/// <summary>
	/// Unlike Parry and Stagger, this has no dying check.
	/// </summary>
	public void GuardBreak() {
		controller.Stop();
		controller.combat.isPerformingAction = false;
		combat.isAimingRanged = false;
		SetHelpless(true);
		animator.Play("GuardBreak", 0);
	}
	#endregion

	public bool IsHelpless() {
		return helplessnessCounter > 0;
	}

	/// <summary>
	/// The floor at 0 stops extra false calls from building a negative balance that would cancel a
	/// later true. Example: true, true, false leaves 1, so the enemy is still helpless.
	/// </summary>
	public void SetHelpless(bool v) {
		Debug.Log(string.Format("{0} becomes {1} helpless", controller.gameObject.name, v));
		helplessnessCounter += (v ? 1 : -1);
		helplessnessCounter = Mathf.Max(helplessnessCounter, 0);
	}

	#region Death
	/// <summary>
	/// Chooses between two death states with equal odds, then hides the weapon and spellbook
	/// models; accessories and extras are left as they are.
	/// </summary>
	public void OnDeath() {
		if (Random.value < 0.5f) {
			animator.Play("DeathLong");
		} else {
			animator.Play("Death");
		}

		DeactivateAllArray(meleeWpnsOut);
		DeactivateAllArray(meleeWpnsHolstered);
		DeactivateAllArray(rangedWpn);
		DeactivateAllArray(spellBook);
	}
	#endregion

	#region Idle
	public void OnIdleEnter(float lookTimer) {
		// StopAllCoroutines cancels every coroutine on this component, including a pending
		// DamageTimer, which is why layer 1 is zeroed directly below. A lookTimer of 0 or less
		// starts no timer and leaves idleLook unchanged.
		StopAllCoroutines();
		if (lookTimer > 0) {
			StartCoroutine(IdleAnimationTimer(lookTimer));
		}
		animator.SetLayerWeight(1, 0f);
	}

	IEnumerator IdleAnimationTimer(float lookTimer) {
		// idleLook is cleared at once and set true after lookTimer seconds.
		animator.SetBool("idleLook", false);
		yield return new WaitForSeconds(lookTimer);
		animator.SetBool("idleLook", true);
	}
	#endregion
}
