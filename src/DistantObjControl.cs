/*
 * Switches child DistantObject components between near and distant graphics based on the current
 * region. Start collects the children and subscribes to region changes, and OnEnable re-evaluates
 * each time the object is enabled. The master check acts only when no sub region is set. The sub
 * check compares the current sub region directly, and when both act, it runs last and wins.
 */
using UnityEngine;

public class DistantObjControl : MonoBehaviour
{
	public DistantObject[] distantChildren;

	public DreadMasterRegions thisMasterRegion;

	[Header("Sub region overrides master.")]
	public DreadSubRegions thisSubRegion;

	public bool allowNoneSubregion;

	private void Start()
	{
		GetDistantChildren();
		MonoSingleton<DelusionRegions>.Instance.OnAnyRegionChange += AnyRegionChange;
	}

	private void OnEnable()
	{
		// On first enable this runs before Start, so it uses the inspector-assigned children and
		// isn't yet subscribed.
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
		MasterRegionChange();
		SubRegionChange();
	}

	private void MasterRegionChange()
	{
		if (thisSubRegion != DreadSubRegions.None)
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

	private void SubRegionChange()
	{
		// With allowNoneSubregion, a component whose sub region is None is near only while the
		// current sub region is None. For example, a player in master A and sub X is first set
		// near by the master check, then distant by this one.
		if (thisSubRegion == DreadSubRegions.None && thisMasterRegion != DreadMasterRegions.None && !allowNoneSubregion)
		{
			return;
		}
		if (MonoSingleton<DelusionRegions>.Instance.currentSubRegion == thisSubRegion)
		{
			ActivateNear();
		}
		else
		{
			ActivateDistant();
		}
	}

	private void ActivateNear()
	{
		if (distantChildren != null)
		{
			foreach (DistantObject distantObject in distantChildren)
			{
				distantObject.ActivateNear();
			}
		}
	}

	private void ActivateDistant()
	{
		if (distantChildren != null)
		{
			foreach (DistantObject distantObject in distantChildren)
			{
				distantObject.ActivateDistant();
			}
		}
	}

	public void GetDistantChildren()
	{
		distantChildren = GetComponentsInChildren<DistantObject>();
	}
}
