/*
 * Forwards a snow on/off toggle to every DisableSnow component below this object. The list is
 * collected at most once, in Start or earlier through EnsureCorrectChildren. A ToggleSnow call
 * before that uses whatever array was assigned in the inspector.
 */
using UnityEngine;

public class DisableSnowControl : MonoBehaviour
{
	public DisableSnow[] snowChildren;

	private bool initialized;

	private void Start()
	{
		EnsureCorrectChildren();
	}

	public void EnsureCorrectChildren()
	{
		// The flag makes repeat calls no-ops, so DisableSnow components added later are not picked
		// up.
		if (!initialized)
		{
			GetDistantChildren();
			initialized = true;
		}
	}

	private void OnDestroy()
	{
	}

	public void ToggleSnow(bool isActive)
	{
		if (isActive)
		{
			ActivateSnow();
		}
		else
		{
			DisableSnow();
		}
	}

	private void DisableSnow()
	{
		if (snowChildren != null)
		{
			foreach (DisableSnow disableSnow in snowChildren)
			{
				disableSnow.DisableSnowGfx();
			}
		}
	}

	private void ActivateSnow()
	{
		if (snowChildren != null)
		{
			foreach (DisableSnow disableSnow in snowChildren)
			{
				disableSnow.ActivateSnowGfx();
			}
		}
	}

	private void GetDistantChildren()
	{
		snowChildren = GetComponentsInChildren<DisableSnow>();
	}
}
