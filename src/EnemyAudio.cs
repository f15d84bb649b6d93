/*
 * Plays enemy sound effects by picking a random clip from inspector arrays through one AudioSource
 * found in Awake. A second, optional looping source is switched on or off when the object is
 * enabled and through ToggleConstantAudio, depending on the ConstantAudio mode. Melee attack and
 * damage sounds choose between metal and flesh clip sets based on material settings, falling back
 * to the other set when one is empty.
 */
using UnityEngine;

public class EnemyAudio : MonoBehaviour {

	[Header("Audio")]
	AudioSource enemyAudio;
	public AudioSource constantEnemyAudio;
	public ConstantAudio constantAudio;
	public enum ConstantAudio { NoConstantAudio, PlaysWhenMoving, PlaysAllTheTime }
	public AudioAttackType meleeWeaponMaterial;
	public AudioAttackType armourMaterial;
	public enum AudioAttackType { Metal, Flesh }

	[Header("Melee Attack Clips")]
	public AudioClip[] audioAttack_Blade;
	public AudioClip[] audioStrongAttack_Blade;
	public AudioClip[] audioAttack_Flesh;
	public AudioClip[] audioStrongAttack_Flesh;

	[Header("Armour")]
	public AudioClip[] audioDamage_Metal;
	public AudioClip[] audioDamage_Flesh;

	[Header("General")]
	public AudioClip[] audioAlert;
	public AudioClip[] audioDie;
	public AudioClip[] audioTaunt;
	public AudioClip[] audioDrink;
	public AudioClip[] audioSummon;

	[Header("Ranged")]
	public AudioClip[] audioBowStart;
	public AudioClip[] audioBowFire;
	public AudioClip[] audioSpellStart;
	public AudioClip[] audioSpellFire;

	void Awake() {
		if (enemyAudio == null) {
			enemyAudio = GetComponent<AudioSource>();
		}
	}

	void Start () {
	
	}

	void OnEnable() {
		// PlaysWhenMoving is left untouched here and is handled only by calls with
		// triggeredByMovement true.
		if (constantAudio == ConstantAudio.PlaysAllTheTime) {
			ToggleConstantAudio(true, false);
		} else if (constantAudio == ConstantAudio.NoConstantAudio) {
			ToggleConstantAudio(false, false);
		}

		if (enemyAudio != null) enemyAudio.enabled = true;
	}

	public void ToggleConstantAudio(bool isActive, bool triggeredByMovement) {
		if (constantEnemyAudio == null) {
			return;
		}

		// Movement-triggered calls act only in PlaysWhenMoving mode, while other calls act in any
		// mode. Example: PlaysAllTheTime with triggeredByMovement true does nothing.
		if (constantAudio == ConstantAudio.PlaysWhenMoving && triggeredByMovement) {
			ToggleConstantAudioLogic(isActive);
		} else if (!triggeredByMovement) {
			ToggleConstantAudioLogic(isActive);
		}
	}

	void ToggleConstantAudioLogic(bool isActive) {
		if (constantEnemyAudio == null) return;
		if (isActive) {
			constantEnemyAudio.gameObject.SetActive(true);
			constantEnemyAudio.enabled = true;
			constantEnemyAudio.Play();
		} else {
			// Turning off stops and disables the source but leaves its GameObject active; turning
			// on reactivates the object as well.
			constantEnemyAudio.Stop();
			constantEnemyAudio.enabled = false;
		}
	}

	bool CheckAudioExists(AudioClip[] clips) {
		if (clips == null) return false;
		if (clips.Length < 1) return false;
		return true;
	}

	public void EnemyAudioAlert() {
		PlayEnemyAudio(audioAlert);
	}

	public void EnemyAudioAttack() {
		SelectAlternateAudio(audioAttack_Blade, audioAttack_Flesh);
	}

	public void EnemyAudioStrongAttack() {
		SelectAlternateAudio(audioStrongAttack_Blade, audioStrongAttack_Flesh);
	}

	public void EnemyAudioDamage() {
		// Metal armour uses metal clips when there are any, otherwise flesh clips if present, else
		// falls back to the metal array, which plays nothing when empty.
		if (armourMaterial == AudioAttackType.Metal && CheckAudioExists(audioDamage_Metal)) {
			PlayEnemyAudio(audioDamage_Metal);
		} else if (CheckAudioExists(audioDamage_Flesh)) {
			PlayEnemyAudio(audioDamage_Flesh);
		} else {
			PlayEnemyAudio(audioDamage_Metal);
		}
	}

	/// <summary>
	/// Uses the same fallback order for attacks, based on meleeWeaponMaterial, with the blade
	/// arrays serving as the metal set.
	/// </summary>
	void SelectAlternateAudio(AudioClip[] metalAudioClips, AudioClip[] fleshAudioClips) {
		if (meleeWeaponMaterial == AudioAttackType.Metal && CheckAudioExists(metalAudioClips)) {
			PlayEnemyAudio(metalAudioClips);
		} else {
			if (CheckAudioExists(fleshAudioClips)) {
				PlayEnemyAudio(fleshAudioClips);
			} else {
				PlayEnemyAudio(metalAudioClips);
			}
		}
	}

	public void EnemyAudioDie() {
		PlayEnemyAudio(audioDie);
	}

	public void EnemyAudioBow(bool isStart) {
		if (isStart) {
			PlayEnemyAudio(audioBowStart);
		} else {
			PlayEnemyAudio(audioBowFire);
		}
	}

	public void EnemyAudioSpell(bool isStart) {
		if (isStart) {
			PlayEnemyAudio(audioSpellStart);
		} else {
			PlayEnemyAudio(audioSpellFire);
		}
	}

	public void EnemyAudioDrink() {
		PlayEnemyAudio(audioDrink);
	}

	public void EnemyAudioSummon() {
		PlayEnemyAudio(audioSummon);
	}

	public void EnemyAudioTaunt() {
		PlayEnemyAudio(audioTaunt);
	}

	void PlayEnemyAudio(AudioClip[] clips) {
		if (clips == null) {
			return;
		}
		if(clips.Length < 1) {
			return;
		}
		// The int overload of Random.Range excludes its upper bound, so the index stays within
		// 0..Length-1; PlayOneShot lets clips overlap on the shared source.
		int selectClip = Random.Range(0, clips.Length);
		enemyAudio.PlayOneShot(clips[selectClip]);
	}
}
