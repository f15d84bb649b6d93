/*
 * Shows one of four snow intensities, chosen from the saved fact CWK_SnowLevel whenever this
 * object is enabled or DelusionDayNight raises CWKSnowChanged. Level 0 turns everything off and
 * level 1 shows only the light particles. Levels 2 and 3 switch the snow controllers on together
 * with the mid or heavy particles.
 */
using UnityEngine;

public class TundraSnow : MonoBehaviour
{

	public DisableSnowControl[] snowControllers;

	public ParticleSystem[] lightSnow;
	public ParticleSystem[] midSnow;
	public ParticleSystem[] heavySnow;
	
	public enum SnowLevel
	{
		snow0, snow1, snow2, snow3
	}
	

	private void Start()
	{
		DelusionDayNight.Instance.CWKSnowChanged += CheckSnowLevel;
	}
	

	private void OnDestroy()
	{
		if (!Application.isPlaying) { return; }
		
		// Instance returns null while the singleton is being destroyed, hence this check.
		if (DelusionDayNight.Instance != null)
		{
			DelusionDayNight.Instance.CWKSnowChanged -= CheckSnowLevel;
		}
	}


	private void OnEnable()
	{
		CheckSnowLevel();
	}

	void CheckSnowLevel()
	{
		DelusionSave.Instance.Facts.GetFact("CWK_SnowLevel", out int snowFactValue);
		
		// Fact values 1 to 3 pick that level; any other value gives snow0.
		TundraSnow.SnowLevel snowLevel = snowFactValue switch
		{
			1 => TundraSnow.SnowLevel.snow1,
			2 => TundraSnow.SnowLevel.snow2,
			3 => TundraSnow.SnowLevel.snow3,
			_ => TundraSnow.SnowLevel.snow0
		};

		ChangeSnowLevel(snowLevel);
	}
	
	/// <summary>
	/// Triggers also call this directly, setting the level without changing the fact.
	/// </summary>
	public void ChangeSnowLevel(SnowLevel newLevel)
	{
		switch (newLevel)
		{
			case SnowLevel.snow0: SnowZero(); return;
			case SnowLevel.snow1: SnowOne(); return;
			case SnowLevel.snow2: SnowTwo(); return;
			case SnowLevel.snow3: SnowThree(); return;
		}
	}

	void ToggleSnowControllers(bool isActive)
	{
		foreach (DisableSnowControl snowSetter in snowControllers)
		{
			snowSetter.EnsureCorrectChildren();
			snowSetter.ToggleSnow(isActive);
		}
	}

	void ToggleSnowParticles(ParticleSystem[] snowParticles, bool isActive)
	{
		// Null or empty groups are skipped, so a tier can be left unassigned in the inspector.
		if (snowParticles == null || snowParticles.Length < 1)
		{
			return;
		}

		if (isActive)
		{
			foreach (ParticleSystem snowSystem in snowParticles)
			{
				snowSystem.gameObject.SetActive(true);
				snowSystem.Play();
			}
		}
		else
		{
			foreach (ParticleSystem snowSystem in snowParticles)
			{
				snowSystem.Stop();
				snowSystem.gameObject.SetActive(false);
			}
		}
	}

	void SnowZero()
	{
		ToggleSnowControllers(false);
		ToggleSnowParticles(lightSnow, false);
		ToggleSnowParticles(midSnow, false);
		ToggleSnowParticles(heavySnow, false);
	}

	void SnowOne()
	{
		ToggleSnowControllers(false);
		ToggleSnowParticles(lightSnow, true);
		ToggleSnowParticles(midSnow, false);
		ToggleSnowParticles(heavySnow, false);
	}

	void SnowTwo()
	{
		ToggleSnowControllers(true);
		ToggleSnowParticles(lightSnow, false);
		ToggleSnowParticles(midSnow, true);
		ToggleSnowParticles(heavySnow, false);
	}

	void SnowThree()
	{
		ToggleSnowControllers(true);
		ToggleSnowParticles(lightSnow, false);
		ToggleSnowParticles(midSnow, false);
		ToggleSnowParticles(heavySnow, true);
	}
}
