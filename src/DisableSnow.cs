/*
 * Swaps between snow and regular object sets, one shown and the other hidden. A null array is
 * skipped, but every entry must be non-null.
 */
using UnityEngine;

public class DisableSnow : MonoBehaviour
{
	public GameObject[] regularGraphics;

	public GameObject[] snowGraphics;

	public void ActivateSnowGfx()
	{
		SetArray(snowGraphics, isActive: true);
		SetArray(regularGraphics, isActive: false);
	}

	public void DisableSnowGfx()
	{
		SetArray(snowGraphics, isActive: false);
		SetArray(regularGraphics, isActive: true);
	}

	private void SetArray(GameObject[] array, bool isActive)
	{
		if (array == null)
		{
			return;
		}
		foreach (GameObject gameObject in array)
		{
			gameObject.SetActive(isActive);
		}
	}
}
