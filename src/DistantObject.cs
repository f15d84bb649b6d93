/*
 * Shows near graphics and hides distant ones, or the reverse, skipping a null array and any null
 * entries.
 */
using UnityEngine;

public class DistantObject : MonoBehaviour
{
	public GameObject[] nearGraphics;

	public GameObject[] distantGraphics;

	public void ActivateNear()
	{
		SetArray(nearGraphics, isActive: true);
		SetArray(distantGraphics, isActive: false);
	}

	public void ActivateDistant()
	{
		SetArray(nearGraphics, isActive: false);
		SetArray(distantGraphics, isActive: true);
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
}
