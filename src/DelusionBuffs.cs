/*
 * Applies and removes timed buffs and item effects on the player and keeps the on-screen cooldown
 * icons in step with them. All buff state lives in the DelusionStats singleton's characterStats:
 * allBuffs holds timed buffs, simpleBuffs holds string flags for equipped items, and the
 * individual stats take buff entries and StatModifiers. AddBuff and RemoveBuff are the only paths
 * that change allBuffs, and both route special effects through CaluclateAbilities with isActive
 * true or false. Update counts buff timers down each frame and expires them. A coroutine started
 * in Init refreshes the icons and steps the Drunk level down every 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelusionBuffs : MonoSingleton<DelusionBuffs>
{
	/// <summary>
	/// Parent objects of the HUD and journal icon rows; both are switched on whenever at least one
	/// buff is shown.
	/// </summary>
	public GameObject cooldownParent;
	public GameObject cooldownParentJournal;
	[Header("Assignments")]
	public GameObject[] cooldownPrefabs = new GameObject[10];
	public GameObject[] cooldownPrefabsJournal = new GameObject[10];
	[Header("Buff List")]
	public Dictionary<string, GameObject> cooldownPrefabDict = new Dictionary<string, GameObject>();
	[Header("Ability Assignments")]
	public BuffsDatabase buffData = new BuffsDatabase();
	/// <summary>
	/// Holds the buff found by the last CheckIfBuffPresent call, or null when that call found no
	/// match.
	/// </summary>
	public Buff checkBuffResult;

	#region Base Scripts
	/// <summary>
	/// Hides every icon before the first refresh, then starts the 0.2 second refresh loop that runs
	/// for as long as the component stays enabled.
	/// </summary>
	public override void Init()
	{
		base.Init();
		DisableAllButtons();
		StartCoroutine(PeriodicCheckBuffs());
	}

	/// <summary>
	/// Rebuilds buffs from the reload list and hides all icons; the next refresh tick shows them
	/// again if any buffs remain.
	/// </summary>
	public void Restart()
	{
		ResetAllBuffs();
		DisableAllButtons();
	}

	/// <summary>
	/// Every element of both arrays must be assigned, because a null slot would throw here.
	/// </summary>
	private void DisableAllButtons()
	{
		foreach (GameObject cooldown in cooldownPrefabs)
		{
			cooldown.SetActive(false);
		}
		foreach (GameObject cooldownJournal in cooldownPrefabsJournal)
		{
			cooldownJournal.SetActive(false);
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Cancels any Invoke-scheduled calls on this behaviour so none fire after the singleton is
		// gone.
		CancelInvoke();
	}

	/// <summary>
	/// Leaves buffs untouched when the loaded scene is "DelusionMenu" and rebuilds them for any
	/// other scene.
	/// </summary>
	public void RestartStates(string sceneName)
	{
		if (sceneName != "DelusionMenu")
		{
			ResetAllBuffs();
		}
	}
	#endregion

	#region Buff Lists
	/// <summary>
	/// Scans the whole list without stopping early, so if several buffs share the name,
	/// checkBuffResult ends up holding the last one.
	/// </summary>
	public bool CheckIfBuffPresent(string buffNameToCheck)
	{
		bool buffExists = false;
		checkBuffResult = null;
		foreach (Buff buff in MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs)
		{
			if (buff.buffName == buffNameToCheck)
			{
				buffExists = true;
				checkBuffResult = buff;
			}
		}
		return buffExists;
	}

	/// <summary>
	/// Returns the last buff in allBuffs whose name matches, or null when none does.
	/// </summary>
	public Buff GetBuff(string buffName)
	{
		Buff buff = null;
		foreach (Buff allBuff in MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs)
		{
			if (allBuff.buffName == buffName)
			{
				buff = allBuff;
			}
		}
		return buff;
	}

	/// <summary>
	/// Item effects are tracked as plain ID strings in simpleBuffs, so this is a membership test on
	/// that collection.
	/// </summary>
	public bool CheckItemBuffs(string itemIDtoCheck)
	{
		if (MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Contains(itemIDtoCheck))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears the live buffs, rebuilds the stat list, and strips buff entries from every stat. Only
	/// after that are the stored buffsToReload re-applied through AddBuff, so they land on clean
	/// stats.
	/// </summary>
	public void ResetAllBuffs()
	{
		// Remove all current buffs.
		if (MonoSingleton<DelusionStats>.Instance != null)
		{
			MonoSingleton<DelusionStats>.Instance.characterStats.ClearBuffs();
		}

		Debug.Log("removingBuffs");
		// The stat list is rebuilt before the loop so that every stat, including any newly listed
		// one, has its buffs removed.
		MonoSingleton<DelusionStats>.Instance.characterStats.RebuildStatList();
		for (int i = 0; i < MonoSingleton<DelusionStats>.Instance.characterStats.allStatsList.Count; i++)
		{
			MonoSingleton<DelusionStats>.Instance.characterStats.allStatsList[i].RemoveAllBuffs();
		}

		Debug.Log("AddingBuffs");
		// Add in all buffs.
		for (int i = 0; i < MonoSingleton<DelusionStats>.Instance.characterStats.buffsToReload.Count; i++)
		{
			AddBuff(MonoSingleton<DelusionStats>.Instance.characterStats.buffsToReload[i]);
		}

		// Empty the buffs to reload list
		MonoSingleton<DelusionStats>.Instance.characterStats.buffsToReload.Clear();
	}
	#endregion

	#region Update Buffs
	/// <summary>
	/// Only buffs with a finite timer count down.
	/// </summary>
	void Update()
	{
		// Countdown Buffs
		if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count > 0)
		{
			// Walks backwards because RemoveBuff deletes from allBuffs. When index i is removed,
			// the lower indices still to be visited keep their positions.
			for (int i = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count - 1; i >= 0; i--)
			{
				if (!MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].infiniteTimer)
				{
					MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].buffCountdown -= Time.deltaTime;

					// While a region is loading or unloading, timers keep falling but nothing
					// expires. A buff whose countdown went below zero in that time is removed on
					// the first frame after loading ends.
					if (!MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading() && MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].buffCountdown <= 0)
					{
						RemoveBuff(MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i]);
					}
				}
			}
		}
	}

	IEnumerator PeriodicCheckBuffs()
	{
		// The enabled check runs once per 0.2 second wait, so disabling the component ends the
		// loop after the current wait.
		while (enabled)
		{
			yield return new WaitForSeconds(0.2f);
			UpdateCooldownIcons();
			PeriodicCheckDrunk();
		}
	}

	private void UpdateCooldownIcons()
	{
		// With no buffs, every icon is hidden and the parents are left as they are.
		if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count < 1)
		{
			foreach (GameObject cooldown in cooldownPrefabs)
			{
				cooldown.SetActive(false);
			}

			foreach (GameObject cooldownJournal in cooldownPrefabsJournal)
			{
				cooldownJournal.SetActive(false);
			}

			return;
		}

		// Get the amount to update.
		int updateAmt = 0;
		// Caps the shown count at the slot count. For example, 12 buffs with 10 slots show the
		// first 10, while 3 buffs fill slots 0 to 2.
		if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count > cooldownPrefabs.Length)
		{
			updateAmt = cooldownPrefabs.Length;
		}
		else
		{
			updateAmt = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count;
		}

		if (updateAmt > 0)
		{
			cooldownParent.SetActive(true);
			cooldownParentJournal.SetActive(true);
		}

		// Update the displayed cooldowns
		int activeCount = 0;
		for (int i = 0; i < updateAmt; i++)
		{
			Buff buffRef = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i];
			if (buffRef == null)
			{
				// A null entry stops filling. The slots from that index on are then hidden by the
				// loop below.
				break;
			}

			CalculateBuffIcons(cooldownPrefabs, i, buffRef);
			CalculateBuffIcons(cooldownPrefabsJournal, i, buffRef);
			activeCount += 1;
		}

		// Disable empty cooldown icons.
		for (int i = activeCount; i < cooldownPrefabs.Length; i++)
		{
			cooldownPrefabs[i].SetActive(false);
			cooldownPrefabsJournal[i].SetActive(false);
		}
	}

	/// <summary>
	/// Turns on slot number of the given array and hands the buff's name, full duration, remaining
	/// time and sprite to its BuffCooldownIcon for drawing.
	/// </summary>
	private void CalculateBuffIcons(GameObject[] array, int number, Buff buff)
    {
		array[number].SetActive(true);
		BuffCooldownIcon buffIconRef = array[number].transform.GetComponent<BuffCooldownIcon>();
		Sprite newBuffSprite = MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite(buff.buffSpriteID);
		buffIconRef.UpdateIcon(buff.buffName, buff.buffMaxCountdown, buff.buffCountdown, newBuffSprite);
	}

	/// <summary>
	/// Every buff named "Drunk" is passed to the step-down check, once per refresh tick.
	/// </summary>
	private void PeriodicCheckDrunk()
	{
		if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count > 0)
		{
			for (int i = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count - 1; i >= 0; i--)
			{
				if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i].buffName == "Drunk")
				{
					PeriodicCheckDrunk(MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs[i]);
				}
			}
		}
	}
	#endregion

	#region Create Buffs
	/// <summary>
	/// Returns the localized text for the buff's title or description key, or an empty string when
	/// the database has no key for that buff ID.
	/// </summary>
	public string GetBuffContextText(string buffID, bool isTitle)
	{
		string buffContext = buffData.BuffContextTextRef(buffID, isTitle);
		if (!string.IsNullOrEmpty(buffContext))
		{
			return MonoSingleton<DelusionTextFiles>.Instance.GetText(buffContext);
		}
		return "";
	}

	public bool CreateBuff()
	{
		return false;
	}

	/// <summary>
	/// For a non-stacking buff, a same-instance or same-name match is replaced if its timer is
	/// finite and kept if it is infinite. Either way the call returns true without adding again.
	/// </summary>
	public bool AddBuff(Buff buffToAdd)
	{
		if (MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Count > 0 && !buffToAdd.canStack)
		{
			foreach (Buff activeBuff in MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs)
			{
				if (activeBuff == buffToAdd || activeBuff.buffName == buffToAdd.buffName)
				{
					if (!activeBuff.infiniteTimer)
					{
						// The old buff is removed first, which undoes its ability and stat
						// effects, before the recursive call adds the new one. If removal fails,
						// the new buff is not added.
						if (RemoveBuff(activeBuff))
						{
							AddBuff(buffToAdd);
						}
						Debug.Log("Replaced old buff with new buff.");
					}
					else
					{
						Debug.Log("Infinite version of buff already exists.");
					}
					// Returning here, right after the recursive call, also ends the foreach over
					// allBuffs, which RemoveBuff and AddBuff have just changed.
					return true;
				}
			}
		}

		bool returnBool = false;

		// The result stays false only for abilities that CaluclateAbilities does not handle. Every
		// listed stat type below sets it to true, so the error branch is reached only when both
		// the ability and the stat type are unhandled.
		returnBool = CaluclateAbilities(buffToAdd.abilityBuff, true, buffToAdd.buffValue);

		switch (buffToAdd.statType)
		{
			case SkillType.None:
				returnBool = true;
				break;
			case SkillType.Health:
				MonoSingleton<DelusionStats>.Instance.characterStats.maxHealth.AddBuff(buffToAdd);
				returnBool = true;
				break;
			case SkillType.Agility:
				MonoSingleton<DelusionStats>.Instance.characterStats.agility.AddBuff(buffToAdd);
				returnBool = true;
				break;
			case SkillType.Regen:
				MonoSingleton<DelusionStats>.Instance.characterStats.regen.AddBuff(buffToAdd);
				returnBool = true;
				break;
			case SkillType.Casting:
				MonoSingleton<DelusionStats>.Instance.characterStats.casting.AddBuff(buffToAdd);
				returnBool = true;
				break;
			case SkillType.Damage:
				MonoSingleton<DelusionStats>.Instance.characterStats.damage.AddBuff(buffToAdd);
				returnBool = true;
				break;
			case SkillType.Lockpick:
				MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.AddBuff(buffToAdd);
				returnBool = true;
				break;
			case SkillType.Charm:
				MonoSingleton<DelusionStats>.Instance.characterStats.charm.AddBuff(buffToAdd);
				returnBool = true;
				break;
			case SkillType.Lore:
				MonoSingleton<DelusionStats>.Instance.characterStats.lore.AddBuff(buffToAdd);
				returnBool = true;
				break;
			case SkillType.Barter:
				MonoSingleton<DelusionStats>.Instance.characterStats.barter.AddBuff(buffToAdd);
				returnBool = true;
				break;
			case SkillType.Defence:
				MonoSingleton<DelusionStats>.Instance.characterStats.defence.AddBuff(buffToAdd);
				returnBool = true;
				break;
		}

		if (returnBool)
		{
			MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Add(buffToAdd);
			// Trimming after each add keeps the list's capacity equal to its count.
			MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.TrimExcess();
		}
		else
		{
			Debug.LogError("Couldn't add " + buffToAdd + " to Buffs - incorrect minor stat type.");
		}

		return returnBool;
	}

	/// <summary>
	/// Removes every buff with an infinite timer, walking backwards for the same reason as Update.
	/// </summary>
	public void RemoveAllInfiniteBuffs()
	{
		List<Buff> tempList = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs;
		for (int i = tempList.Count - 1; i >= 0; i--)
		{
			if (tempList[i].infiniteTimer)
			{
				RemoveBuff(tempList[i]);
			}
		}
	}

	/// <summary>
	/// Removes only buffs flagged as dispellable; the others stay active.
	/// </summary>
	public void DispellAllBuffs()
	{
		List<Buff> tempList = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs;
		for (int i = tempList.Count - 1; i >= 0; i--)
		{
			if (tempList[i].canBeDispelled)
			{
				RemoveBuff(tempList[i]);
			}
		}
	}

	/// <summary>
	/// Removes every buff with this name, so stacked copies all go.
	/// </summary>
	public void RemoveBuffByName(string buffName)
    {
		List<Buff> tempList = MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs;
		for (int i = tempList.Count - 1; i >= 0; i--)
		{
			if (tempList[i].buffName == buffName)
			{
				RemoveBuff(tempList[i]);
			}
		}
	}

	/// <summary>
	/// Undoes the buff's ability and stat effects, then drops it from allBuffs and has
	/// DelusionEquipment recalculate spell slots.
	/// </summary>
	private bool RemoveBuff(Buff singleBuff)
	{
		bool returnBool = false;

		returnBool = CaluclateAbilities(singleBuff.abilityBuff, false, singleBuff.buffValue);

		// Any ability other than None marks the removal as handled, even if CaluclateAbilities did
		// not recognise it.
		switch (singleBuff.abilityBuff)
		{
			case Buff.AbilityBuff.None:
				break;
			case Buff.AbilityBuff.RevealTruth:
				// Reveal Truth is switched off here as well as inside CaluclateAbilities. The
				// second call has the same result, since both only clear the effect when no truth
				// item is active.
				RevealTruthLogic(false, true);
				returnBool = true;
				break;
			default:
				returnBool = true;
				break;
		}

		switch (singleBuff.statType)
		{
			case SkillType.None:
				returnBool = true;
				break;
			case SkillType.Health:
				MonoSingleton<DelusionStats>.Instance.characterStats.maxHealth.RemoveBuff(singleBuff);
				returnBool = true;
				break;
			case SkillType.Agility:
				MonoSingleton<DelusionStats>.Instance.characterStats.agility.RemoveBuff(singleBuff);
				returnBool = true;
				break;
			case SkillType.Regen:
				MonoSingleton<DelusionStats>.Instance.characterStats.regen.RemoveBuff(singleBuff);
				returnBool = true;
				break;
			case SkillType.Casting:
				MonoSingleton<DelusionStats>.Instance.characterStats.casting.RemoveBuff(singleBuff);
				returnBool = true;
				break;
			case SkillType.Damage:
				MonoSingleton<DelusionStats>.Instance.characterStats.damage.RemoveBuff(singleBuff);
				returnBool = true;
				break;
			case SkillType.Lockpick:
				MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.RemoveBuff(singleBuff);
				returnBool = true;
				break;
			case SkillType.Charm:
				MonoSingleton<DelusionStats>.Instance.characterStats.charm.RemoveBuff(singleBuff);
				returnBool = true;
				break;
			case SkillType.Lore:
				MonoSingleton<DelusionStats>.Instance.characterStats.lore.RemoveBuff(singleBuff);
				returnBool = true;
				break;
			case SkillType.Barter:
				MonoSingleton<DelusionStats>.Instance.characterStats.barter.RemoveBuff(singleBuff);
				returnBool = true;
				break;
			case SkillType.Defence:
				MonoSingleton<DelusionStats>.Instance.characterStats.defence.RemoveBuff(singleBuff);
				returnBool = true;
				break;
			// An unknown stat type keeps the result from the ability steps. A buff with ability
			// None and an unknown stat type therefore stays in allBuffs.
			default:
				Debug.LogError("SKILL NOT FOUND");
				break;
		}

		if (returnBool)
		{
			MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.Remove(singleBuff);
			MonoSingleton<DelusionStats>.Instance.characterStats.allBuffs.TrimExcess();
			MonoSingleton<DelusionEquipment>.instance.CalculateSpellSlots();
		}
		else
		{
			Debug.LogError("Couldn't remove " + singleBuff + " from Buffs - incorrect minor stat type.");
		}

		return returnBool;
	}

	// Special Ability Calculations
	public bool CaluclateAbilities(Buff.AbilityBuff buffAbility, bool isActive, int abilityValue)
	{
		switch (buffAbility)
		{
			case Buff.AbilityBuff.Regen:
				RegenLogic(isActive, abilityValue);
				return true;
			case Buff.AbilityBuff.RegenPotion:
				RegenPotionLogic(isActive, abilityValue);
				return true;
			case Buff.AbilityBuff.Fade:
				return true;
			case Buff.AbilityBuff.Poison:
				PoisonLogic(isActive, abilityValue);
				return true;
			case Buff.AbilityBuff.Fatigue:
				FatigueLogic(isActive);
				return true;
			case Buff.AbilityBuff.Curse:
				CurseLogic(isActive);
				return true;
			case Buff.AbilityBuff.Luck:
				LuckLogic(isActive);
				return true;
			case Buff.AbilityBuff.RevealTruth:
				RevealTruthLogic(isActive, true);
				return true;
			case Buff.AbilityBuff.Drunk:
				DrunkLogic(isActive, abilityValue);
				return true;
			case Buff.AbilityBuff.Agility_SpeedOnly:
				AgilityLogic(isActive);
				return true;
			default:
				break;
		}
		return false;
	}

	private void RegenLogic(bool isActive, int buffValue)
	{
		if (isActive)
		{
			// The clamp keeps an active regen value between 1 and 9999, so 0 can only mean
			// inactive. A buffValue of 0 still turns regen on at 1.
			MonoSingleton<DelusionStats>.Instance.playerIsRegen = Mathf.Clamp(buffValue, 1, 9999);
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.playerIsRegen = 0;
		}
	}

	private void RegenPotionLogic(bool isActive, int buffValue)
	{
		if (isActive)
		{
			MonoSingleton<DelusionStats>.Instance.regenPotion = true;
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.regenPotion = false;
		}
	}

	/// <summary>
	/// Uses the same encoding as regen: a buffValue of 0 poisons at 1, and 0 is written only on
	/// removal.
	/// </summary>
	private void PoisonLogic(bool isActive, int buffValue)
	{
		if (isActive)
		{
			MonoSingleton<DelusionStats>.Instance.playerIsPoisoned = Mathf.Clamp(buffValue, 1, 9999);
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.playerIsPoisoned = 0;
		}
	}

	private void FatigueLogic(bool isActive)
	{
		if (isActive)
		{
			MonoSingleton<DelusionStats>.Instance.playerIsFatigued = true;
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.playerIsFatigued = false;
		}

		// The stamina threshold is set to half only when the fatigue flag ends up true. Clearing
		// fatigue does not reset it here.
		if (MonoSingleton<DelusionStats>.Instance.playerIsFatigued)
		{
			MonoSingleton<DelusionStats>.Instance.SetThresholdToHalfStam();
		}

		Debug.Log("[FARIGUE]:" + MonoSingleton<DelusionStats>.Instance.playerIsFatigued);
	}

	private void CurseLogic(bool isActive)
	{
		if (isActive)
		{
			MonoSingleton<DelusionStats>.Instance.playerIsCursed = true;
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.playerIsCursed = false;
		}
		// The threshold is re-applied only when the player is also fatigued; the curse flag alone
		// does not trigger it.
		if (MonoSingleton<DelusionStats>.Instance.playerIsFatigued)
		{
			MonoSingleton<DelusionStats>.Instance.SetThresholdToHalfStam();
		}
	}

	private void AgilityLogic(bool isActive)
	{
		if (isActive)
		{
			MonoSingleton<DelusionStats>.Instance.playerIsAgility = true;
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.playerIsAgility = false;
		}
	}

	private void LuckLogic(bool isActive)
	{
		if (isActive)
		{
			MonoSingleton<DelusionStats>.Instance.playerIsLucky = true;
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.playerIsLucky = false;
		}
		if (MonoSingleton<DelusionStats>.Instance.playerIsFatigued)
		{
			MonoSingleton<DelusionStats>.Instance.SetThresholdToHalfStam();
		}
	}

	/// <summary>
	/// Reveal Truth has two sources: the buff (isBuff true) and the equipped truth item. Each
	/// source only clears the effect when the other is not active, so taking one away keeps vision
	/// on while the other remains.
	/// </summary>
	public void RevealTruthLogic(bool isActive, bool isBuff)
	{
		if (isBuff == true)
		{
			if (isActive)
			{
				AddRevealTruth();
			}
			else // Is removed
			{
				// playerManaDrain_Truth is set while the truth item is worn, so an expiring buff
				// leaves the item's effect on.
				if (!MonoSingleton<DelusionStats>.Instance.playerManaDrain_Truth)
				{
					RemoveRevealTruth();
				}
			}
		}
		else // Is Item 
		{
			if (isActive)
			{
				AddRevealTruth();
			}
			else
			{
				// Unequipping the item leaves the effect on while a buff named "Reveal Truth" is
				// still active.
				if (!CheckIfBuffPresent("Reveal Truth"))
				{
					RemoveRevealTruth();
				}
			}
		}
	}

	private void AddRevealTruth()
	{
		TruthVisualEffect.active = true;
	}

	private void RemoveRevealTruth()
	{
		Debug.Log("removingTruth");
		TruthVisualEffect.active = false;
	}

	#region Drunk Logic
	private void DrunkLogic(bool isActive, int amount)
	{
		if (isActive)
		{
			AddDrunk(amount);
		}
		else
		{
			RemoveDrunk();
		}
	}

	private void AddDrunk(int amount)
	{
		// The filter level and note use the amount clamped to 1–4, while the stat modifiers use
		// the raw amount. For example, an amount of 6 shows level 4 and gives ±8 to stats.
		int displayingAmount = Mathf.Clamp(amount, 1, 4);
		MonoSingleton<DelusionSettings>.Instance.DrunkFilters(displayingAmount);
		UpdateDrunkAbilityBuffs(amount);
		switch (displayingAmount)
		{
			case 1:
				MonoSingleton<DelusionNote>.Instance.StartSimpleNote("winePoor", "NOTE_DRUNK_1");
				break;
			case 2:
				MonoSingleton<DelusionNote>.Instance.StartSimpleNote("winePoor", "NOTE_DRUNK_2");
				break;
			case 3:
				MonoSingleton<DelusionNote>.Instance.StartSimpleNote("winePoor", "NOTE_DRUNK_3");
				// Reaching level 3 also fires the drunk achievement and its fact.
				MonoSingleton<DelusionManager>.Instance.TriggerSteamAchievement_AndFact("39_DRUNK", "DrunkAchievement");
				break;
			case 4:
				MonoSingleton<DelusionNote>.Instance.StartSimpleNote("winePoor", "NOTE_DRUNK_4");
				break;
		}
		// Stores the shown level as a save fact; removal sets it back to 0.
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerIsDrunk", displayingAmount);
	}

	/// <summary>
	/// Applies drunk modifiers as ±2 per level, clamped to 0–4. For example, level 3 gives +6 to
	/// damage, regen and charm and −6 to agility, defence and lockpick.
	/// </summary>
	private void UpdateDrunkAbilityBuffs(int amount)
	{
		int boostValue = Mathf.Clamp(amount, 0, 4) * 2;
		int debuffValue = -boostValue;
		StatModifier boostMod = new StatModifier(boostValue, StatModifier.StatModType.Drunk, this, StatModifier.StatModScaling.Constant);
		StatModifier debuffMod = new StatModifier(debuffValue, StatModifier.StatModType.Drunk, this, StatModifier.StatModScaling.Constant);
		// Earlier Drunk modifiers are stripped before adding, so each level change replaces the
		// old values instead of adding to them.
		RemoveDrunkStatMods();
		MonoSingleton<DelusionStats>.Instance.characterStats.damage.AddModifier(boostMod);
		MonoSingleton<DelusionStats>.Instance.characterStats.regen.AddModifier(boostMod);
		MonoSingleton<DelusionStats>.Instance.characterStats.charm.AddModifier(boostMod);
		MonoSingleton<DelusionStats>.Instance.characterStats.agility.AddModifier(debuffMod);
		MonoSingleton<DelusionStats>.Instance.characterStats.defence.AddModifier(debuffMod);
		MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.AddModifier(debuffMod);
	}

	private void RemoveDrunk()
	{
		MonoSingleton<DelusionSettings>.Instance.DrunkFilters(0);
		RemoveDrunkStatMods();
		MonoSingleton<DelusionSave>.Instance.Facts.SetFact("PlayerIsDrunk", 0);
		// The sober note is checked after a delay. When AddBuff replaces a Drunk buff, the removal
		// and the re-add happen before the check, so no sober note appears.
		StartCoroutine(CheckDrunkNote());
	}

	/// <summary>
	/// Clears Drunk-type modifiers from lore as well, although UpdateDrunkAbilityBuffs does not add
	/// any there.
	/// </summary>
	private void RemoveDrunkStatMods()
	{
		MonoSingleton<DelusionStats>.Instance.characterStats.damage.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
		MonoSingleton<DelusionStats>.Instance.characterStats.charm.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
		MonoSingleton<DelusionStats>.Instance.characterStats.regen.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
		MonoSingleton<DelusionStats>.Instance.characterStats.agility.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
		MonoSingleton<DelusionStats>.Instance.characterStats.defence.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
		MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
		MonoSingleton<DelusionStats>.Instance.characterStats.lore.RemoveAllModsOfType(StatModifier.StatModType.Drunk);
	}

	IEnumerator CheckDrunkNote()
	{
		// Yielding an integer in a Unity coroutine waits one frame; the value itself does not set
		// the delay.
		yield return 2;
		if (!CheckIfBuffPresent("Drunk"))
		{
			MonoSingleton<DelusionNote>.Instance.StartSimpleNote("winePoor", "NOTE_DRUNK_0");
		}
	}

	/// <summary>
	/// Lowers the drunk level as the buff's timer runs down: level 4 drops to 3 below 20 seconds,
	/// level 3 or more drops to 2 below 12, and level 2 or more drops to 1 below 6. Only one step
	/// is taken per call.
	/// </summary>
	private void PeriodicCheckDrunk(Buff drunkBuff)
	{
		Debug.Log("PeriodicCheckDrunk. ");
		if (ReduceDrunk(drunkBuff, 20, 4, 3))
		{
			return;
		}
		// Because only one step is taken per call, a level-4 buff with 5 seconds left drops to 3,
		// then 2, then 1 over three ticks, 0.2 seconds apart.
		if (ReduceDrunk(drunkBuff, 12, 3, 2))
		{
			return;
		}
		ReduceDrunk(drunkBuff, 6, 2, 1);
	}

	private bool ReduceDrunk(Buff drunkBuff, float countdownLimit, int currentDrunkLimit, int newDrunkAmt)
	{
		if (drunkBuff.buffCountdown < countdownLimit && drunkBuff.buffValue >= currentDrunkLimit)
		{
			// buffValue is overwritten, so if the buff is later removed and re-added, it comes
			// back at the reduced level.
			drunkBuff.buffValue = newDrunkAmt;
			MonoSingleton<DelusionSettings>.Instance.DrunkFilters(newDrunkAmt);
			UpdateDrunkAbilityBuffs(newDrunkAmt);
			return true;
		}
		return false;
	}

	IEnumerator DelayedAddDrunk()
	{
		yield return 0;
		buffData.ApplyDrunk();
	}

	#endregion
	#endregion

	#region Stat Modifier Item Effects
	/// <summary>
	/// Routes an equip or unequip by item ID to its handler; IDs not listed here have no effect.
	/// Most handlers only add or remove the ID in simpleBuffs for other systems to query with
	/// CheckItemBuffs.
	/// </summary>
	internal void ItemEquippedOrRemoved(string itemID, ItemRarity rarity, bool isEquipped)
	{
		switch (itemID) 
		{
			case "specs":
				LoreSpecs(itemID, isEquipped);
				break;
			case "superPick":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "lockbug":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "portalLocket":
				StaminaThresholdItem(itemID, isEquipped);
				break;
			case "gemGlove":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "familiar":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "vampiricAmulet":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "manaSyphon":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "accessoryWizardLeft":
				WizardLeft(itemID, isEquipped);
				break;
			case "accessoryWizardRight":
				WizardRight(itemID, isEquipped);
				break;
			case "guildMask":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "perfume":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "ringRejuvinate":
				HealthRejuvination(itemID, isEquipped);
				break;
			case "ringRejuvinateWeak":
				HealthRejuvination(itemID, isEquipped);
				break;
			case "ringStimulus":
				ManaRejuvination(itemID, isEquipped);
				break;
			case "ringFeather":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "ringBargain":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "ringSturdy":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "ringSpellcraft":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "ringStoneskin":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "ringPotion":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "goblinMask":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "cultistHood":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "spellTeleport":
				SpellTeleport(itemID, isEquipped);
				break;
			case "ringBloodSyphon":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "ringMindSyphon":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "paeguthParasite":
				TruthItem(itemID, isEquipped);
				break;
			case "unionCharm":
				StaminaCharm(itemID, isEquipped);
				break;
			case "summonAccessory":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "summonRing":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "ringPoisonResist":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "parryBuckler":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "speedShoes":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "clothesEntice":
				EnticeBuff(itemID, rarity, isEquipped);
				break;
			case "enticeRing":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "hypnoticBrooch":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "enticeAmp":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "gasMask":
				SimpleItemBuff(itemID, isEquipped);
				break;
			case "stealthCloak":
				SimpleItemBuff(itemID, isEquipped);
				break;
		}
	}

	private void EnticeBuff(string itemID, ItemRarity rarity, bool isEquipped)
	{
		// The key is the item ID followed by the rarity's enum name, so each rarity of this item
		// is tracked under its own flag.
		SimpleItemBuff(itemID + rarity, isEquipped);
	}

	private void StaminaThresholdItem(string itemID, bool isEquipped)
	{
		if (isEquipped)
		{
			MonoSingleton<DelusionStats>.Instance.stamThresholdBuff = true;
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.stamThresholdBuff = false;
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
		}
	}

	private void HealthRejuvination(string itemID, bool isEquipped)
	{
		if (isEquipped)
		{
			MonoSingleton<DelusionStats>.Instance.healthRegenerates = true;
			// The weak ring sets the regen factor to 0.333 and the full ring sets it to 1.
			// Unequipping clears only the flag and leaves the factor as it was.
			MonoSingleton<DelusionStats>.Instance.healthRegenFactor = (itemID == "ringRejuvinateWeak") ? 0.333f : 1;
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.healthRegenerates = false;
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
		}
	}

	private void ManaRejuvination(string itemID, bool isEquipped)
	{
		if (isEquipped)
		{
			MonoSingleton<DelusionStats>.Instance.manaRegenerates = true;
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.manaRegenerates = false;
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
		}
	}

	private void WizardLeft(string itemID, bool isEquipped)
	{
		if (isEquipped)
		{
			// Adds +33 casting on a linear scale and −40 damage as a constant. Both use the item
			// ID as the source, so the unequip branch removes exactly these modifiers.
			StatModifier spellcraftBoost = new StatModifier(33, StatModifier.StatModType.Equipment, itemID, StatModifier.StatModScaling.Linear);
			StatModifier damageReduction = new StatModifier(-Mathf.CeilToInt(40), StatModifier.StatModType.Equipment, itemID, StatModifier.StatModScaling.Constant);
			MonoSingleton<DelusionStats>.Instance.characterStats.casting.AddModifier(spellcraftBoost);
			MonoSingleton<DelusionStats>.Instance.characterStats.damage.AddModifier(damageReduction);
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.characterStats.casting.RemoveAllModifiersFromSource(itemID);
			MonoSingleton<DelusionStats>.Instance.characterStats.damage.RemoveAllModifiersFromSource(itemID);
		}
	}

	private void WizardRight(string itemID, bool isEquipped)
	{
		if (isEquipped)
		{
			// Same casting boost as the left accessory, but the −40 is applied to defence instead
			// of damage.
			StatModifier spellcraftBoost = new StatModifier(33, StatModifier.StatModType.Equipment, itemID, StatModifier.StatModScaling.Linear);
			StatModifier defenceReduction = new StatModifier(-Mathf.CeilToInt(40), StatModifier.StatModType.Equipment, itemID, StatModifier.StatModScaling.Constant);
			MonoSingleton<DelusionStats>.Instance.characterStats.casting.AddModifier(spellcraftBoost);
			MonoSingleton<DelusionStats>.Instance.characterStats.defence.AddModifier(defenceReduction);
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.characterStats.casting.RemoveAllModifiersFromSource(itemID);
			MonoSingleton<DelusionStats>.Instance.characterStats.defence.RemoveAllModifiersFromSource(itemID);
		}
	}
	private void LoreSpecs(string itemID, bool isEquipped)
	{
		// With no player, the method returns before either branch, so simpleBuffs is not updated
		// for this call.
		if (MonoSingleton<DelusionManager>.Instance.GetPlayer(true) == null)
		{
			return;
		}
	
		if (isEquipped)
		{
			// Sets the bit for the "LoreSpecs" layer in the player camera's culling mask so
			// objects on that layer become visible; for layer n this is bit 1 << n.
			MonoSingleton<DelusionManager>.Instance.GetPlayer(true).GetComponent<Camera>().cullingMask |= 1 << LayerMask.NameToLayer("LoreSpecs");
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
		}
		else
		{
			// Clears only that bit, leaving the camera's other layers as they were.
			MonoSingleton<DelusionManager>.Instance.GetPlayer(true).GetComponent<Camera>().cullingMask &= ~(1 << LayerMask.NameToLayer("LoreSpecs"));
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
		}
	}

	private void StaminaCharm(string itemID, bool isEquipped)
	{
		if (isEquipped)
		{
			MonoSingleton<DelusionStats>.Instance.playerManaDrain_Stamina = true;
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.playerManaDrain_Stamina = false;
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
		}
	}

	private void TruthItem(string itemID, bool isEquipped)
	{
		if (isEquipped)
		{
			// The drain flag is set before RevealTruthLogic is called. On unequip it is cleared
			// first, so an active Reveal Truth buff keeps the effect on.
			MonoSingleton<DelusionStats>.Instance.playerManaDrain_Truth = true;
			RevealTruthLogic(true, false);
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.playerManaDrain_Truth = false;
			RevealTruthLogic(false, false);
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
		}
	}

	private void SpellTeleport(string itemID, bool isEquipped)
	{
		if (isEquipped)
		{
			// Teleport is enabled on the player spell component and also recorded as an item flag.
			MonoSingleton<DelusionPlayerSpell>.Instance.teleportEquipped = true;
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
		}
		else
		{
			MonoSingleton<DelusionPlayerSpell>.Instance.teleportEquipped = false;
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
		}
	}

	private void SimpleItemBuff(string itemID, bool isEquipped)
	{
		if (isEquipped)
		{
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Add(itemID);
		}
		else
		{
			MonoSingleton<DelusionStats>.Instance.characterStats.simpleBuffs.Remove(itemID);
		}
	}

	#endregion

	/// <summary>
	/// Recomputes inventory boost modifiers from scratch. Existing ItemBoost modifiers are removed
	/// first, so repeated calls do not stack.
	/// </summary>
	internal void CheckAllBoostItems()
	{
		StatModifier genericBoost = new StatModifier(10, StatModifier.StatModType.ItemBoost, this, StatModifier.StatModScaling.Constant);
		MonoSingleton<DelusionStats>.Instance.RemoveItemBoostStatMods();
		List<ItemInstance> tempList = MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList;
		for (int i = 0; i < tempList.Count; i++)
		{
			// Each inventory entry with a boost ID makes its own AddModifier call with the same
			// +10 modifier, so two entries make two calls.
			CheckBoostItem(tempList[i].item.itemID, genericBoost);
		}
	}

	private void CheckBoostItem(string itemID, StatModifier mod)
	{
		switch (itemID)
		{
			case "spectralFinger":
				MonoSingleton<DelusionStats>.Instance.characterStats.lockpick.AddModifier(mod);
				break;
			case "loreBoost":
				MonoSingleton<DelusionStats>.Instance.characterStats.lore.AddModifier(mod);
				break;
			case "charmBoost":
				MonoSingleton<DelusionStats>.Instance.characterStats.charm.AddModifier(mod);
				break;
			case "barterBoost":
				MonoSingleton<DelusionStats>.Instance.characterStats.barter.AddModifier(mod);
				break;
			case "agilityBoost":
				MonoSingleton<DelusionStats>.Instance.characterStats.agility.AddModifier(mod);
				break;
			case "spellcastBoost":
				MonoSingleton<DelusionStats>.Instance.characterStats.casting.AddModifier(mod);
				break;
		}
	}

}
