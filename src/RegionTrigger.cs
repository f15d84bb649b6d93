/*
 * Switches a master region or sub-region on and off from a per-physics-step presence flag. Other
 * code sets the flag through BeInside; FixedUpdate turns the region on when the flag is set and
 * loading is allowed, turns it off on the first step the flag is missing, and clears the flag
 * every step. Turning on applies the region's skybox, color filter and fog and registers it with
 * the region manager, while turning off unregisters it. Death spawn points are filled in once per
 * stay, on the first step the player is grounded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem;
using Steamworks;
using UnityEngine.Rendering.PostProcessing;

public class RegionTrigger : MonoBehaviour
{
	public enum RegionType
	{
		MasterRegion,
		SubRegion
	}

	public RegionType thisRegionType;
	public DreadMasterRegions thisMasterRegion;
	public DreadSubRegions thisSubRegion;
	[Header("Spawn Points To Activate.")]
	public DeathRespawnPoint[] deathSpawnPoints;
	private bool areYouInsideMe;
	private bool areYouGrounded;

	private bool spawnPointsSet;
	private bool amITurnedOn;

	[Header("Skybox.")]
	public DelusionDayNight.SkyboxType regionSkybox;
	[Header("Overide Fog. Default fog set in DelusionDayNight.")]
	public bool overridesFog;
	public FogSettings newFogSettings;
	[Header("Overide Color Filter in the PostProcess stack.")]
	public bool enableColorFilter;
	public ColorParameter newColorFilter;

	//UPDATE

	public void BeInside(){
		areYouInsideMe = true;
		// Grounded state is sampled together with presence, so spawn points wait until the player
		// is both inside and grounded in the same step.
		areYouGrounded = MonoSingleton<DelusionPlayerActions>.Instance.isGrounded;
	}
	
	private void OnDestroy()
	{
		if(!Application.isPlaying)
		{
			return;
		}

		if(MonoSingleton<DelusionManager>.Instance != null)
		{
			if(MonoSingleton<DelusionManager>.Instance.CurrentGameState != DelusionManager.GameState.RUNNING)
			{
				return; //skip this code when the scene is changing;
			}
		}

		//adding this here because some states (map) don't detect the entering other trigger before detecting this one exiting
		if(amITurnedOn)
		{
			ExitMe();
		}

	}

	private void FixedUpdate()
	{
		if (amITurnedOn)
		{
			if(!areYouInsideMe){
					ExitMe();
			}
			else{

				if (areYouGrounded && !spawnPointsSet){
					spawnPointsSet = true;
					SetSpawnPoints(true);
				}
			}
		}
		else{
			
			// Master regions ask the loader about this specific region, while sub-regions use the
			// parameterless check.
			if (thisRegionType == RegionType.MasterRegion
			&& areYouInsideMe 
			&& MonoSingleton<RegionSceneManager>.Instance.IsLoadingAllowed(thisMasterRegion)){
				EnterMe();
			} 
			else if (thisRegionType == RegionType.SubRegion
			&& areYouInsideMe 
			&& MonoSingleton<RegionSceneManager>.Instance.IsLoadingAllowed()){
				EnterMe();
			}
		}

		// Cleared every step, so the region stays on only if BeInside is called again before the
		// next FixedUpdate.
		areYouInsideMe = false;
	}

	void LateUpdate()
	{

	}

	//FUNCTIONS
	private void EnterMe()
	{
		amITurnedOn = true;
		RegionEntered();
	}

	private void ExitMe()
	{
		amITurnedOn = false;
		RegionLeft();
	}

	private void RegionEntered()
	{
		ChangeSceneEffects();

		if (thisRegionType == RegionType.MasterRegion)
		{
			MonoSingleton<DelusionRegions>.Instance.RegisterMasterRegion(thisMasterRegion);
		}
		else if (thisRegionType == RegionType.SubRegion)
		{
			MonoSingleton<DelusionRegions>.Instance.ChangeSubRegion(thisSubRegion);
		}

	}

	private void ChangeSceneEffects()
	{
		MonoSingleton<DelusionDayNight>.instance.SkyboxChange(regionSkybox);

		// Each entry sets every effect: a filter or fog not overridden here is disabled or reset
		// to the defaults rather than kept from the previous region.
		if(enableColorFilter){
			MonoSingleton<DelusionDayNight>.Instance.ColorFilter_Change(newColorFilter);
		}
		else{
			MonoSingleton<DelusionDayNight>.Instance.ColorFilter_Disable();
		}

		if(overridesFog){
			MonoSingleton<DelusionDayNight>.instance.DefaultFogSettings_Change(newFogSettings);
			MonoSingleton<DelusionNote>.Instance.DebugAndConsole("[CHANGING FOG SETTINGS:]" + newFogSettings.fogColor.ToString());
		}
		else{
			MonoSingleton<DelusionDayNight>.instance.DefaultFogSettings_Reset();
		}
	}

	private void RegionLeft()
	{
		// Lets the next stay fill spawn points again.
		spawnPointsSet = false;

		if (thisRegionType == RegionType.MasterRegion)
		{
			MonoSingleton<DelusionRegions>.Instance.UnregisterMasterRegion(thisMasterRegion);
		}
		else if (thisRegionType == RegionType.SubRegion)
		{
			MonoSingleton<DelusionRegions>.Instance.LeaveSubRegion(thisSubRegion);
		}
	}

	//DEATH RESPAWN
	private void SetSpawnPoints(bool isActive)
	{
		// isActive is not read here: FillSpawnInfo switches the points on when they belong to the
		// region the player is in now.
		bool isMaster = thisRegionType == RegionType.MasterRegion;
		int thisRegion = isMaster ? (int)thisMasterRegion : (int)thisSubRegion;
		MonoSingleton<DelusionRegions>.Instance.FillSpawnInfo(deathSpawnPoints, isMaster, thisRegion);
	}

}
