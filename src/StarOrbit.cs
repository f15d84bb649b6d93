/*
 * Drives a sky body and the scene lighting from the shared day/night clock. Each frame it reads
 * DelusionDayNight's starTimeSeconds, turns and tilts this object, scales the star, and sets the
 * main light's intensity and the ambient colour. Times below 720 seconds run from noon to midnight
 * and fall off; from 720 on they run from midnight back to noon and rise. The same clock value is
 * what the save system captures and restores.
 */
using UnityEngine;

public class StarOrbit : MonoBehaviour, ISaveable
{
	public GameObject starParent;
	public GameObject star;

	public Light mainLight;
	
	[Header("Values")]
	public float noonLight = 0.8f;
	public float nightLight = 0.4f;

	public float maxAmbient = 230;
	public float minAmbientRed = 45;
	public float minAmbientGreen = 65;
	public float minAmbientBlue = 110;
	
	private Transform defaultTransform;

	private float rotateAmount;


	private void Start()
	{
		if (starParent == null)
		{
			starParent = this.gameObject;
		}
		defaultTransform = starParent.transform;
	}

	/// <summary>
	/// Tells the clock manager whether a star is present while this component is enabled.
	/// </summary>
	private void OnEnable()
	{
		if (DelusionDayNight.Instance != null)
		{
			DelusionDayNight.Instance.starIsActive = true;
		}
	}

	private void OnDisable()
	{
		if (DelusionDayNight.Instance != null)
		{
			DelusionDayNight.Instance.starIsActive = false;
		}
	}
	
	private void Update()
	{
		RotateStar();
		SetStarScale();
		CalculateLight();
	}


	private void ResetRotation()
	{
		starParent.transform.SetPositionAndRotation(defaultTransform.position, defaultTransform.rotation);
	}

	private void RotateStar()
	{
		rotateAmount = 0;

		if (DelusionDayNight.Instance == null) { return; }
		
		// Yaw is seconds / 4 degrees: 360 seconds gives 90°, and 1440 seconds a full turn.
		rotateAmount = DelusionDayNight.Instance.starTimeSeconds / 4;
		this.transform.rotation = Quaternion.Euler(ReturnTilt(), rotateAmount, 0);
	}
	
	/// <summary>
	/// Tilt is 15 at 0 seconds, 0 at 360 and −15 at 720, then climbs back to 15 at 1440, moving one
	/// degree per 24 seconds.
	/// </summary>
	float ReturnTilt()
	{
		float tempTime = DelusionDayNight.Instance.starTimeSeconds;

		// Noon to Midnight -- Go from Positive 15 to Negative 15
		if (tempTime < 720)
		{
			float tempResult = 15;
			tempTime /= 24;
			return tempResult - tempTime;
		}
		
		// Midnight to Noon -- Go from Negative 15 to Positive 15
		tempTime -= 720;
		float tempResult2 = -15;
		tempTime /= 24;
		return tempResult2 + tempTime;
	}

	void CalculateLight()
	{
		float tempTime = DelusionDayNight.Instance.starTimeSeconds;
		float tempRed;
		float tempGreen;
		float tempBlue;
		
		// Noon to Midnight
		if (tempTime < 720)
		{
			mainLight.intensity = CalcDifferenceSubtract(noonLight, nightLight, tempTime);

			tempRed = CalcDifferenceSubtract(maxAmbient, minAmbientRed, tempTime);
			tempBlue = CalcDifferenceSubtract(maxAmbient, minAmbientBlue, tempTime);
			tempGreen = CalcDifferenceSubtract(maxAmbient, minAmbientGreen, tempTime);
		}
		// 720 seconds is midnight, count that from tempTime, then Midnight to Noon
		else
		{
			tempTime -= 720;
			
			mainLight.intensity = CalcDifferenceAdd(noonLight, nightLight, tempTime);
			
			tempRed = CalcDifferenceAdd(maxAmbient, minAmbientRed, tempTime);
			tempBlue = CalcDifferenceAdd(maxAmbient, minAmbientBlue, tempTime);
			tempGreen = CalcDifferenceAdd(maxAmbient, minAmbientGreen, tempTime);
		}
		
		// Ambient channels are computed on a 0–255 scale and divided down to the 0–1 range Color
		// uses.
		RenderSettings.ambientLight = new Color(tempRed / 255, tempGreen / 255, tempBlue / 255, 0);
	}


	float CalculateDifference(float maxValue, float minValue, float seconds)
	{
		float max_minDiff = maxValue - minValue;
		float segment = seconds / 720;
		return max_minDiff * segment;
	}


	// Essentially Fall from noon to midnight
	float CalcDifferenceSubtract(float maxValue, float minValue, float seconds)
	{
		float tempAmbient = maxValue - CalculateDifference(maxValue, minValue, seconds);
		return MultiplyValue(tempAmbient, maxValue, minValue);
	}

	// Essentially rise from midnight to noon
	float CalcDifferenceAdd(float maxValue, float minValue, float seconds)
	{
		float tempAmbient = minValue + CalculateDifference(maxValue, minValue, seconds);
		return MultiplyValue(tempAmbient, maxValue, minValue);
	}

	/// <summary>
	/// Scales by 1.5 and clamps into [min, max], so the value holds at max for much of each half.
	/// Example for intensity (0.8, 0.4): at 540 seconds, 0.8 − 0.3 = 0.5, and × 1.5 gives 0.75. At
	/// 720 it is 0.4 × 1.5 = 0.6, the lowest it reaches.
	/// </summary>
	float MultiplyValue(float value, float maxValue, float minValue)
	{
		// use 50% increase
		float tempResult = value * 0.5f;
		value += tempResult;
		return Mathf.Clamp(value, minValue, maxValue);
	}

	/// <summary>
	/// Scale goes from 3 at 0 seconds down to 1 at 720, then back up, changing one unit per 360
	/// seconds.
	/// </summary>
	void SetStarScale()
	{
		if (star == null) { return; }
		
		float tempTime1 = DelusionDayNight.Instance.starTimeSeconds;
		float tempScale = 0;

		// day
		if (tempTime1 < 720)
		{
			tempScale = 3; // max scale
			tempTime1 /= 360; // 360 seconds
			tempScale -= tempTime1;
			Mathf.Clamp(tempScale, 1, 3);
		}
		// night
		else
		{
			tempTime1 -= 720; // remove seconds
			tempScale = 1; // min scale
			tempTime1 /= 360; // divide to get proportion
			tempScale += tempTime1; // apply to min
			Mathf.Clamp(tempScale, 1, 3); // clamp
		}
		Vector3 newScaleV3 = new Vector3(tempScale, tempScale, tempScale);
		star.transform.localScale = newScaleV3;
	}
	
	public object CaptureState()
	{
		return DelusionDayNight.Instance.starTimeSeconds;
	}
	
	public void RestoreState(object state)
	{
		// The state must be a boxed float, as CaptureState returns; any other type makes the cast
		// throw.
		var secondLoad = (float) state;
		DelusionDayNight.Instance.SetSeconds(secondLoad);
	}
}
