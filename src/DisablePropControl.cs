/*
 * Shows or hides props based on the player's current master region and sub region, or forces them
 * on during a world cinematic. Start subscribes to region changes and evaluates once. Each change
 * runs the master check and then the sub check; each may return early, and whichever one acts last
 * decides between near and distant. Near enables props and child DisableProp components, and hides
 * antiprops only after loading settles. Distant shows antiprops at once.
 */
using System.Collections;
using UnityEngine;

public class DisablePropControl : MonoBehaviour
{
	public bool getsPropsFromChildren;

	public DisableProp[] disableProps;

	[Tooltip("these object enable in the region, disable outside it")]
	public GameObject[] props;

	[Tooltip("these object enable OUTSIDE the region, disable INSIDE it. Use this for imposters or other low LOD stand-ins")]
	public GameObject[] antiprops;

	public DreadMasterRegions thisMasterRegion;

	[Tooltip("sub region will override masterRegion, if not NONE:")]
	public DreadSubRegions thisSubRegion;

	[Tooltip("If true, the Props will enable when the player is in the None Subregion, even if this sub region is something else.")]
	public bool allowNoneSubregion;

	public bool allowNoneAndMaster;

	public DreadSubRegions[] extraSubRegions;

	public bool activeDuringCutscene;

	private void Start()
	{
		MonoSingleton<DelusionRegions>.Instance.OnAnyRegionChange += AnyRegionChange;
		if (getsPropsFromChildren)
		{
			// Children are collected before the first evaluation so they receive the initial state
			// too.
			GetPropChildren();
		}
		AnyRegionChange();
	}

	private void OnDestroy()
	{
		if (MonoSingleton<DelusionRegions>.Instance != null)
		{
			MonoSingleton<DelusionRegions>.Instance.OnAnyRegionChange -= AnyRegionChange;
		}
	}

	private void AnyRegionChange()
	{
		// Order matters: with a sub region set and allowNoneAndMaster false, only the sub check
		// acts. With sub None, a master set and allowNoneSubregion false, only the master check
		// acts. When both act, the sub result wins.
		MasterRegionChange();
		SubRegionChange();
	}

	private bool CinemaCheck()
	{
		// With activeDuringCutscene, a world cinematic forces near and skips the region checks.
		if (activeDuringCutscene && MonoSingleton<DelusionCinematics>.Instance.cinemaState == DelusionCinematics.CinemaState.WorldCinematic)
		{
			ActivateNear();
			return true;
		}
		return false;
	}

	private void MasterRegionChange()
	{
		if (CinemaCheck())
		{
			return;
		}
		if (thisSubRegion != DreadSubRegions.None && !allowNoneAndMaster)
		{
			return;
		}
		if (MonoSingleton<DelusionRegions>.Instance.currentMasterRegion == thisMasterRegion)
		{
			ActivateNear();
		}
		else
		{
			ActivateDistant();
		}
	}

	private bool CheckSubRegion(DreadSubRegions sub)
	{
		// Fails outright when no master region is current and there are no extra sub regions, even
		// if sub matches thisSubRegion.
		if (MonoSingleton<DelusionRegions>.Instance.currentMasterRegion == DreadMasterRegions.None && extraSubRegions.Length == 0)
		{
			return false;
		}
		// With allowNoneAndMaster, the master region must also match before any sub region counts.
		if (allowNoneAndMaster && MonoSingleton<DelusionRegions>.Instance.currentMasterRegion != thisMasterRegion)
		{
			return false;
		}
		if (sub == thisSubRegion)
		{
			return true;
		}
		for (int i = 0; i < extraSubRegions.Length; i++)
		{
			if (sub == extraSubRegions[i])
			{
				return true;
			}
		}
		return false;
	}

	private void SubRegionChange()
	{
		if (CinemaCheck())
		{
			return;
		}
		if (thisSubRegion == DreadSubRegions.None && thisMasterRegion != DreadMasterRegions.None && !allowNoneSubregion)
		{
			return;
		}
		if (CheckSubRegion(MonoSingleton<DelusionRegions>.Instance.currentSubRegion))
		{
			ActivateNear();
		}
		else
		{
			ActivateDistant();
		}
	}

	/// <summary>
	/// Hides the props when the player is outside every sub region and this component targets a
	/// specific sub region.
	/// </summary>
	private void DisableSubRegionFailsafe()
	{
		if (!MonoSingleton<DelusionRegions>.Instance.playerInSubRegion && thisSubRegion != DreadSubRegions.None)
		{
			ActivateDistant();
		}
	}

	private void ActivateNear()
	{
		SetArray(props, true);
		SetPropScript(isNear: true);
		if (antiprops.Length != 0)
		{
			StartCoroutine(DelayedDisableLODs());
		}
	}

	private void ActivateDistant()
	{
		SetArray(props, false);
		SetArray(antiprops, true);
		SetPropScript(isNear: false);
	}

	private IEnumerator DelayedDisableLODs()
	{
		// Waits one frame, then for as long as region scenes are loading or unloading.
		yield return null;
		yield return new WaitWhile(MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading);
		// The region is checked again because the player may have moved during the wait. If they
		// have left, the antiprops stay visible.
		if ((thisSubRegion != DreadSubRegions.None || allowNoneSubregion) && thisSubRegion == MonoSingleton<DelusionRegions>.Instance.currentSubRegion)
		{
			DisableLODs();
		}
		else if (thisSubRegion == DreadSubRegions.None && !allowNoneSubregion && thisMasterRegion == MonoSingleton<DelusionRegions>.Instance.currentMasterRegion)
		{
			DisableLODs();
		}
	}

	private void DisableLODs()
	{
		SetArray(antiprops, false);
	}

	private void SetPropScript(bool isNear)
	{
		if (disableProps != null)
		{
			if (isNear)
			{
				foreach (DisableProp disableProp in disableProps)
				{
					disableProp.ActivateNear();
				}
				return;
			}
			foreach (DisableProp disableProp in disableProps)
			{
				disableProp.ActivateDistant();
			}
		}
	}

	private void SetArray(GameObject[] array, bool isActive)
	{
		if (array == null)
		{
			return;
		}
		foreach (GameObject gameObject in array)
		{
			if (gameObject != null)
			{
				gameObject.SetActive(isActive);
			}
		}
	}

	public void GetPropChildren()
	{
		// Replaces any inspector-assigned list with the DisableProp components under this object,
		// this object's own included.
		disableProps = GetComponentsInChildren<DisableProp>();
	}
}
