/*
 * Turns a list of objects on for near and off for distant, skipping a null array and any null
 * entries; DisablePropControl drives it for its child components.
 */
using UnityEngine;

public class DisableProp : MonoBehaviour
{
	public GameObject[] propsToDisable;

	public void ActivateNear()
	{
		SetArray(propsToDisable, isActive: true);
	}

	public void ActivateDistant()
	{
		SetArray(propsToDisable, isActive: false);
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
