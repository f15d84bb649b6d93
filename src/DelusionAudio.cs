/*
 * Plays the game's sounds from clips assigned in the inspector. One-shot sounds go through a pool
 * of AudioSource components on this GameObject, and a spell-cast source is started and stopped on
 * request. Voice-over uses its own source, which follows DelusionManager game-state changes
 * subscribed in Start: it pauses on PAUSED, resumes when leaving PAUSED, and stops on PREGAME or
 * SCENE_SWITCH. A pooled source is reused once it has stopped playing, and a new one is added only
 * when all existing ones are busy.
 */
using System.Collections.Generic;
using UnityEngine;

//MARK: Delusion Audio
public class DelusionAudio : MonoSingleton<DelusionAudio>
{
    /// <summary>
    /// Kept out of the pool so a new voice line can cut off the previous one and pausing affects
    /// voice-over alone.
    /// </summary>
    public AudioSource voiceOverAudio;

    [Header("Looping Audio Sources")]
    public AudioSource spellCast;

    [Header("Player Audio Clips")]
    public AudioClipBox jump;
    public AudioClipBox sprint;

    public AudioClipBox spellTeleport;
    public AudioClipBox spellFire;
    public AudioClipBox spellLightning;
    public AudioClipBox spellFireHit;
    public AudioClipBox spellCrit;
    
    [Header("Menu Audio Clips")]
    public AudioClipBox gameStart;
    public AudioClipBox menuBack;
    public AudioClipBox menuClick;
    public AudioClipBox menuSelect;
    public AudioClipBox journalOpen;
    public AudioClipBox journalClose;
    public AudioClipBox stainGlassButtons;
    public AudioClipBox speechOpen;
    public AudioClipBox speechSkip;
    public AudioClipBox speechNext;
    public AudioClipBox speechExit;
    public AudioClipBox speechChoice;
    public AudioClipBox speechScroll;
    public AudioClipBox invScroll;
    public AudioClipBox contextUpdate;
    public AudioClipBox equipSlot;
    public AudioClipBox equipSelect;
    public AudioClipBox itemSwitch;
    public AudioClipBox spellSwitch;
    public AudioClipBox itemSelect;
    
    [Header("Inventory Audio Clips")] 
    public AudioClipBox inventory;
    public AudioClipBox itemClose;
    public AudioClipBox pageBack;
    public AudioClipBox pageTurn;
    public AudioClipBox cancelSpell;
    /// <summary>
    /// A plain AudioClip rather than an AudioClipBox, matching the PlayAudio(AudioClip) overload.
    /// </summary>
    public AudioClip magicShieldBlock;
    public AudioClipBox lockpickStart;
    public AudioClipBox lockpickSucceed;
    public AudioClipBox lockpickFail;
    
    [Header("Item Audio Clips")]
    public AudioClipBox coinJingle;
    public AudioClipBox potionDrink;
    public AudioClipBox unlock;
    public AudioClipBox locked;
    public AudioClipBox glimmerGet;
    public AudioClipBox delusionGet;

    [Header("Weapon Audio Clips")]
    public AudioClipBox outOfBreath;
    public AudioClipBox weaponSwitch;
    public AudioClipBox weaponSlash;
    public AudioClipBox weaponSlash_Instant;
    public AudioClipBox weaponParry;
    public AudioClipBox weaponClash;
    public AudioClipBox weaponDraw;
    public AudioClipBox bowDraw;
    public AudioClipBox bowFire;
    public AudioClipBox cwkTransform;
    public AudioClipBox cwkGunFire;
    public AudioClipBox bluntFleshHits;
    public AudioClipBox swordFleshHits;
    public AudioClipBox etherealHits;
    
    [Header("Other Clips")]
    public AudioClipBox boneCrunch;
    public AudioClipBox earthQuake;

    [Header("Voiceover")]
    public AudioClipBox vo_GameStart;
    public AudioClipBox vo_Youth;
    public AudioClipBox vo_Career;
    public AudioClipBox vo_Downfall;

    
    
    /// <summary>
    /// Grows on demand and is never trimmed.
    /// </summary>
    private List<AudioSource> srcs = new List<AudioSource>();

    void Start()
    {
        DelusionManager.Instance.OnGameStateChanged.AddListener(GameStateChanged);
    }

    /// <summary>
    /// Leaving PAUSED always calls UnPause. Because the stop check comes after, a switch from
    /// PAUSED to SCENE_SWITCH first unpauses and then stops the voice-over.
    /// </summary>
    void GameStateChanged(DelusionManager.GameState currentGameState, DelusionManager.GameState previousGameState)
    {
        if(currentGameState == DelusionManager.GameState.PAUSED)
        {
            if (voiceOverAudio.isPlaying)
                voiceOverAudio.Pause();
        }
        else if (currentGameState != DelusionManager.GameState.PAUSED && previousGameState == DelusionManager.GameState.PAUSED)
            voiceOverAudio.UnPause();

        if (currentGameState == DelusionManager.GameState.PREGAME ||
            currentGameState == DelusionManager.GameState.SCENE_SWITCH)
        {
            voiceOverAudio.Stop();
        }
    }

    public void PlayAudio(AudioClip clip)
    {
        AudioSource src = GetFirstAvailableAudioSource();
        src.clip = clip;
        // A reused source keeps the volume from its last use, so it is reset here.
        src.volume = 1;
        src.Play();
    }

    public void PlayAudio(AudioClipBox clipBox)
    {
        clipBox.Play(GetFirstAvailableAudioSource());
    }

    public void PlayVoiceover(AudioClipBox clipBox)
    {
        // Stopping first ensures two voice lines never overlap on this source.
        voiceOverAudio.Stop();
        clipBox.Play(voiceOverAudio);
    }

    public void SpellCasting(bool start)
    {
        if (start)
            spellCast.Play();
        else
            spellCast.Stop();
    }

    /// <summary>
    /// A linear scan where the first idle source wins. For example, with three sources where the
    /// first two are playing, the third is returned; if all three are busy, a fourth is created.
    /// </summary>
    private AudioSource GetFirstAvailableAudioSource()
    {
        for (int i = 0; i < srcs.Count; i++)
        {
            if (!srcs[i].isPlaying)
                return srcs[i];
        }

        return AddNewAudioSource();
    }

    private AudioSource AddNewAudioSource()
    {
        AudioSource src = gameObject.AddComponent<AudioSource>();

        // A 2D, non-looping source with no Doppler shift that stays silent until Play is called.
        src.spatialBlend = 0;
        src.loop = false;
        src.playOnAwake = false;
        src.dopplerLevel = 0;
        
        srcs.Add(src);

        return src;
    }
}
