/*
 * Periodically flashes a light, plays a sound and shows graphics, then turns them all off after a
 * fixed duration. OnEnable forces the off state and schedules repeating strikes. Each strike runs
 * a coroutine that turns the effect on, waits lightningDuration, then turns it off. isStriking
 * stops strikes from overlapping and tells OnDisable whether the fog needs restoring.
 */
using System.Collections;
using UnityEngine;

public class CloudLightning : MonoBehaviour
{
	[Header("Assignments")]
	public AudioSource lightningAudio;

	public Light lightningLight;

	public GameObject[] lightningGraphics;

	[Header("Lightning Timer")]
	public float lightningTimer = 60f;

	public float timerRandomisation = 30f;

	public float lightningDuration = 0.66f;

	public bool pitchVariation = true;

	private bool isStriking;

	private void OnEnable()
	{
		// Starts dark without touching the fog, since no strike has changed it yet.
		LightningOff(resetFog: false);
		SetupTimer();
	}

	private void OnDisable()
	{
		// Stops the repeating schedule; a flash caught mid-strike is ended here so the light and
		// fog don't stay in their lightning state.
		CancelInvoke();
		if (isStriking)
		{
			LightningOff(resetFog: true);
		}
	}

	private void SetupTimer()
	{
		// The first delay is random in [0, timerRandomisation] and is added to the repeat rate, so
		// with the defaults 60 and 30 a first delay of 12 gives strikes at 12, 84 and 156 seconds.
		float firstDelay = Random.Range(0f, timerRandomisation);
		float repeatRate = lightningTimer + firstDelay;
		InvokeRepeating("LightningStrike", firstDelay, repeatRate);
	}

	private void LightningStrike()
	{
		if (!isStriking)
		{
			StartCoroutine(LightningStrikeLogic());
		}
	}

	private IEnumerator LightningStrikeLogic()
	{
		LightningOn();
		yield return new WaitForSeconds(lightningDuration);
		LightningOff(resetFog: true);
	}

	private void LightningOn()
	{
		if (!isStriking)
		{
			Debug.Log("[LIGHTNING ON] " + base.gameObject.name);
			isStriking = true;
			if (pitchVariation)
			{
				// A new pitch between 0.75 and 1.25 is picked for each strike.
				float pitch = Random.Range(0.75f, 1.25f);
				lightningAudio.pitch = pitch;
			}
			lightningAudio.Play();
			lightningLight.enabled = true;
			MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(lightningGraphics, toggle: true);
			MonoSingleton<DelusionDayNight>.instance.LightningFog();
		}
	}

	private void LightningOff(bool resetFog)
	{
		Debug.Log("[LIGHTNING OFF] " + base.gameObject.name);
		isStriking = false;
		lightningLight.enabled = false;
		MonoSingleton<DelusionManager>.Instance.ToggleObjectArray(lightningGraphics, toggle: false);
		if (resetFog)
		{
			MonoSingleton<DelusionDayNight>.instance.LightningFog_End();
		}
	}
}
