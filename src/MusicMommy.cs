/*
 * Chooses and layers background music from the game's region and day/night state, driving the
 * MusicMommyAudioPool on the same object. Update polls the DelusionDayNight and DelusionRegions
 * singletons each frame. A region change dumps all sub-region layers, and PickRegionFromDB hands
 * the matching region data to EnterRegion, which sets the pool's base clip. Sub-region triggers,
 * combat and night switches then start, stop or crossfade extra layers through PlaySub, KillSub
 * and NightXFadeSub. UpdateSoloingState mutes or unmutes the base and Add layers whenever a
 * solo-like layer starts or stops. The static instance is overwritten by each Awake, and pool
 * sources read their fade curve from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity adds the pool automatically, so the GetComponent call in Awake finds one.
/// </summary>
[RequireComponent(typeof(MusicMommyAudioPool))]
public class MusicMommy : MonoBehaviour
{
    [Header("    ♥  Global Settings  ♥")]
    [Tooltip("How many seconds an inter-region crossfade takes. (This is the same for all regions, since crossfading between two regions with variable rates will usually result in " )]
    public float regionFadeTime = 4f;
    [Tooltip("scale 0-to-1: How much of a gap to leave between the region areas.\n0=directly crossfade [old] to [new]\n1=fade [old] all the way out, then fade [new] in\n2=fade out [old], wait in silence for [regionFadeTime] seconds, then fade in [new] ")]
    public float regionFadeGapRatio = 0.5f;
    [Tooltip("Fade-in/out curve for all region and sub-region transitions")]
    public AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Header("    ♥  Data  ♥")]
    [Tooltip("Delusion Region has a an enum for the different regions. This array tells you which MusicMommyRegionData entry to use for each. :\n0=None\n1=Hallowshire\n2=Endless\n3=Clockwork\n4=Starting\n5=Underlands\n6=VelaShip\n7=MushroomIsle\n8=ObservatoryIsle\n9=DemoIsle\n10=WikkanIsle\n11=MinesHallow\n12=MinesEndless\n13=MinesClockwork\n14=PlayerHouse\n15=DungeonEmberian\n16=DungeonEndless\n17 = DungeonClockwork\n18 = DesertIsland\n19 = GodWarIsland\n20 = CreatureIsland\n21 = Cradle")]
    public MusicMommyRegionData[] regionDatabase;
    [Tooltip("Delusion Region has a an enum for the different nested regions. THEY ARE COMPLETELY UNRELATED TO MY MUSIC SUBREGION SYSTEM; THEY ARE TREATED AS REGIONS WITHIN MUSICMOMMY. This array tells you which regionDatabase entry to use for each:\n0=HallowTown\n1=EndlessTown\n2=ClockworkTown\n3=HallowCastle\n4=PaeguthRuins")]
    public MusicMommyRegionData[] regionNestedDatabase;
    [Tooltip("this region is used when in an airship, regardless of the region you're in")]
    public MusicMommyRegionData regionAirship;

    private MusicMommyAudioPool pool;
    /// <summary>
    /// Region data currently playing; null after EnterNullRegion, in which case SetCombat and
    /// SetNight only record their flags.
    /// </summary>
    private MusicMommyRegionData mommyData;

    private DelusionDayNight delusionDayNight;
    private DelusionRegions delusionRegions;

    /// <summary>
    /// Stays -1 until the first Update calls ChangeRegions; while negative, the sub-region entry
    /// points do nothing.
    /// </summary>
    private int currentRegion = -1;
    private int currentNestRegion = -1;

    /// <summary>
    /// Last master and sub values read from DelusionRegions, compared every frame to detect a
    /// change.
    /// </summary>
    private DreadMasterRegions delusionR_Master;
    private DreadSubRegions delusionR_Sub;

    /// <summary>
    /// Lets the first Update push the starting region even though nothing has changed yet.
    /// </summary>
    private bool firstFrame = true;

    private bool nightTime = false;
    private bool inCombat = false;
    private bool isInAirship = false;

    /// <summary>
    /// Distinct layer indices that are playing, rebuilt by SquishSubs from the triggers list below.
    /// </summary>
    private List<int> currentSubs;
    /// <summary>
    /// One entry per enter call, duplicates kept, so overlapping triggers for the same layer are
    /// counted.
    /// </summary>
    private List<int> currentSubTriggers;
    
    /// <summary>
    /// Pool sources read fadeCurve through this reference.
    /// </summary>
    public static MusicMommy instance;


    public void EnterAirship()
    {
        if(isInAirship)
            return;
        
        // Sub layers fade out at the region rate before the airship data replaces the region
        // music.
        DumpAllSubs(true);

        isInAirship = true;
        EnterRegion( regionAirship );
    }

    public void ExitAirship()
    {
        if(!isInAirship)
            return;
        
        DumpAllSubs(true);

        isInAirship = false;
        // Uses the indices that ChangeRegions kept updating while in the airship.
        PickRegionFromDB();
    }

    public void ChangeRegions( int rIndex, int rNestedIndex )
    {
        Debug.Log("[MUSIC MOMMY] -- Changed Master Region from "+currentRegion+" to "+ rIndex );

        // An identical pair returns early, so re-sent regions don't restart any fades.
        if( currentRegion == rIndex && currentNestRegion == rNestedIndex )
            return;

        DumpAllSubs(true);

        currentRegion = rIndex;
        currentNestRegion = rNestedIndex;

        // Indices are stored before this check so that ExitAirship later resumes the right region.
        if(isInAirship)
            return;

        PickRegionFromDB();
    }

    public void EnterSubRegion( int layerIndex )
    {
        if(currentRegion < 0) return; // disable MusicMommy when in level editor

        // Each call adds one trigger; the layer only starts on the first one.
        AddSub( layerIndex );
    }

    public void ExitSubRegion( int layerIndex )
    {
        if(currentRegion < 0) return; // disable MusicMommy when in level editor
        
        RemoveSub( layerIndex );
    }

    public void ForceExitSubRegion( int layerIndex )
    {
        if(currentRegion < 0) return; // disable MusicMommy when in level editor
        
        // Drops every trigger for the layer at once, unlike ExitSubRegion, which removes one.
        DumpSub( layerIndex, false );
    }

    public void SetCombat( bool b )
    {
        // return if we're in combat and want to enter combat mode, or not in combat and want to exit combat mode
        if( inCombat == b )
            return;

        // The flag is stored before the data check, so a later EnterRegion still starts the combat
        // layer.
        inCombat = b;

        if(currentRegion < 0 || mommyData == null) return; // disable MusicMommy when in level editor or in a region without data

        if( inCombat )
        {
            PlaySub( mommyData.combatLayer, false );
        }
        else
        {
            KillSub( mommyData.combatLayer, false );
        }
    }

    public void SetNight( bool isNight )
    {
        if(nightTime == isNight)
            return;

        nightTime = isNight;

        if(currentRegion < 0 || mommyData == null) return; // disable MusicMommy when in level editor or in a region without data

        // Only regions with a night base clip crossfade; otherwise the day clip keeps playing.
        // Going to night, the night clip is clipIn and the day clip clipOut.
        if(mommyData.baseClipNight)
            pool.CrossFade( isNight ? 
                mommyData.baseClipNight : mommyData.baseClip,
                isNight ?
                mommyData.baseClip : mommyData.baseClipNight,
                mommyData.dayNightFadeTime, mommyData.baseVolume, mommyData.baseMixerGroup );

        if(currentSubs.Count > 0)
        {
            for(int i=0; i<currentSubs.Count; i++)
            {
                var sr = mommyData.subRegionLayers[ currentSubs[i] ];
                NightXFadeSub( sr );
            }
        }

        // Runs only while combat is on and the combat layer has a night clip. Overrides at or
        // below 0.0001 count as unset and fall back to region values.
        if(inCombat && mommyData.combatLayer.clipNight)
        {
            var vol = mommyData.combatLayer.volumeOverride > 0.0001f ? 
                mommyData.combatLayer.volumeOverride : mommyData.subRDefaultVolume;
            
            var time = mommyData.combatLayer.dayNightFadeTimeOverride > 0.0001f ? 
                mommyData.combatLayer.dayNightFadeTimeOverride : mommyData.dayNightFadeTime;
            
            var mixGroup = mommyData.combatLayer.mixerGroupOverride ? 
                mommyData.combatLayer.mixerGroupOverride : mommyData.baseMixerGroup;

            pool.CrossFade( isNight ? 
                mommyData.combatLayer.clipNight : mommyData.combatLayer.clip,
                isNight ?
                mommyData.combatLayer.clip : mommyData.combatLayer.clipNight,
                time, vol, mixGroup );
        }
    }

    void Awake()
    {
        // Lists and pool are ready before any Update or public call arrives.
        currentSubs = new List<int>();
        currentSubTriggers = new List<int>();
        instance = this;

        pool = GetComponent<MusicMommyAudioPool>();
    }

    void Start()
    {
        delusionRegions = MonoSingleton<DelusionRegions>.instance;
    }

    void Update()
    {
        // Looked up again each frame until the singleton exists.
        if(!delusionDayNight)
            delusionDayNight = MonoSingleton<DelusionDayNight>.instance;

        if(delusionDayNight)
        {
            // SetNight is called only on a change; any day type other than Night counts as day.
            if(nightTime)
            {
                if(delusionDayNight.typeOfDay != TypeOfDay.Night)
                    SetNight(false);
            }
            else
            {
                if(delusionDayNight.typeOfDay == TypeOfDay.Night)
                    SetNight(true);
            }
        }

        if(!delusionRegions)
            delusionRegions = MonoSingleton<DelusionRegions>.instance;

        if(firstFrame)
        {
            if(delusionRegions)
            {
                delusionR_Master = delusionRegions.currentMasterRegion;
                delusionR_Sub = delusionRegions.currentSubRegion;

                // The sub-region value minus 1 is the nested index. A value of 1 becomes nested
                // entry 0, and a value of 0 becomes -1, which PickRegionFromDB treats as not
                // nested.
                ChangeRegions( (int)delusionR_Master, (int)delusionR_Sub - 1 );
            }
            else
            {
                delusionR_Master = DreadMasterRegions.None;
                delusionR_Sub = DreadSubRegions.None;

                // Without DelusionRegions, region 0 is used with no nested region.
                ChangeRegions( 0, -1 );
            }

            firstFrame = false;
            // Returns so the change check below doesn't also run this frame.
            return;
        }

        if( delusionRegions && ( delusionRegions.currentMasterRegion != delusionR_Master || delusionRegions.currentSubRegion != delusionR_Sub ) )
        {
            if(delusionRegions)
            {
                delusionR_Master = delusionRegions.currentMasterRegion;
                delusionR_Sub = delusionRegions.currentSubRegion;

                ChangeRegions( (int)delusionR_Master, (int)delusionR_Sub - 1 );
            }
        }
    }


    // -----------------------------------------------------------------------------
    // -------------------------------------------------- Base Region Management ---

    void PickRegionFromDB()
    {
        if( currentNestRegion >= 0 )  // Priority to nested region, if we're in one
        {
            // Example: nested index 2 with a two-entry regionNestedDatabase fails this test and
            // falls back to regionDatabase[currentRegion].
            if( regionNestedDatabase.Length > currentNestRegion
                && regionNestedDatabase[currentNestRegion] != null )
            {
                EnterRegion( regionNestedDatabase[currentNestRegion] );
            }
            else
            {
                if( currentRegion >= 0
                    && regionDatabase.Length > currentRegion
                    && regionDatabase[currentRegion] != null )
                {
                    EnterRegion( regionDatabase[currentRegion] );
                }
                else
                {
                    EnterNullRegion();
                }
            }
        }
        else // If we're not in a nested region, then regular region
        {
            if( currentRegion >= 0
                && regionDatabase.Length > currentRegion
                && regionDatabase[currentRegion] != null )
            {
                EnterRegion( regionDatabase[currentRegion] );
            }
            else
            {
                EnterNullRegion();
            }
        }
    }

    void EnterRegion( MusicMommyRegionData myMom )
    {
        // The same asset returns early, so moving between a nested region and a region that share
        // data keeps the music running.
        if(mommyData == myMom)
            return;

        mommyData = myMom;

        var clip = mommyData.baseClip;
        if(nightTime && mommyData.baseClipNight)
            clip = mommyData.baseClipNight;
        
        // When another base is still live, the new one waits regionFadeGapRatio × regionFadeTime
        // before fading in; the pool drops that wait when nothing is fading out.
        pool.SetBase( clip, mommyData.baseVolume, regionFadeTime, regionFadeGapRatio * regionFadeTime, mommyData.baseMixerGroup );

        if(inCombat)
        {
            // Starts the new region's combat layer at the region fade rate.
            PlaySub( mommyData.combatLayer, true );
        }
    }

    void EnterNullRegion()
    {
        // Only the base is faded here; sub layers have already been dumped by ChangeRegions before
        // this is reached.
        pool.KillBase( regionFadeTime );
        mommyData = null;
    }


    // -------------------------------------------------------------------------
    // -------------------------------------------------- Sub-Region Management ---

    void AddSub( int i )
    {
        // Example: entering layer 2 twice gives triggers [2,2]. The first exit leaves [2] and the
        // layer keeps playing; the second exit empties the list and fades it out.
        if( currentSubTriggers.Contains( i ) )
        {
            currentSubTriggers.Add(i);
            SquishSubs();
        }
        else
        {
            currentSubTriggers.Add(i);
            SquishSubs();
            FadeInSubRegion( i, false );
        }
    }

    void RemoveSub( int i )
    {
        Debug.Log("[MUSIC MOMMY] -- RemoveSub on # "+i);

        // Removes a single occurrence and returns false when there was none, so unmatched exits
        // are ignored.
        if( currentSubTriggers.Remove( i ) )
        {
            SquishSubs();

            // Checked after SquishSubs, so the fade-out happens only when no trigger for this
            // layer is left.
            if( !currentSubs.Contains( i ) )
                FadeOutSubRegion( i, false );
        }
    }

    void DumpSub( int i, bool fromBase )
    {
        Debug.Log("[MUSIC MOMMY] -- DumpSub on # "+i);

        // RemoveAll clears every duplicate trigger; the fade runs only if at least one existed.
        if(currentSubTriggers.RemoveAll( (int x) => x == i ) > 0)
        {
            SquishSubs();
            FadeOutSubRegion( i, fromBase );
        }
    }

    void DumpAllSubs( bool fromBase )
    {
        // Read before the lists are replaced, because the loop fades out the old entries.
        int count = currentSubs.Count;
        Debug.Log("[MUSIC MOMMY] -- DumpAllSubs. currently there are "+ count +" subs");

        if(count > 0)
        {
            for( int i=0; i<count; i++ )
            {
                FadeOutSubRegion( currentSubs[i], fromBase );
            }
        }

        currentSubTriggers = new List<int>();
        currentSubs = new List<int>();

        // The fades above worked out the solo state while the dumped layers were still listed.
        if(count > 0)
            UpdateSoloingState();
    }

    void FadeOutSubRegion( int i, bool fromBase )
    {
        Debug.Log("[MUSIC MOMMY] -- FadeOutSubRegion: "+i );
        
        // Only the upper bound is checked; indices come from EnterSubRegion callers.
        if( i < mommyData.subRegionLayers.Length )
        {
            var srData = mommyData.subRegionLayers[i];
            KillSub( srData, fromBase );
        }
        else
        {
            Debug.LogError( "MusicMommy tried to fade out sub-layer # "+i+" of "+ mommyData.name +" but that MommyRegionData only has "+ mommyData.subRegionLayers.Length +" sub-layers.");
        }
    }

    void FadeInSubRegion( int i, bool fromBase )
    {
        if( i < mommyData.subRegionLayers.Length )
        {
            var srData = mommyData.subRegionLayers[i];
            PlaySub( srData, fromBase );
        }
        else
        {
            Debug.LogError( "MusicMommy tried to fade in sub-layer # "+i+" of "+ mommyData.name +" but that MommyRegionData only has "+ mommyData.subRegionLayers.Length +" sub-layers.");
        }
    }

    void PlaySub( MommySubRegionData srData, bool fadeRateFromBase )
    {
        if( srData.blendType != MommySubBlendMode.Silence
            && srData.clip )
        {
            // Every mode except OverrideFromStart starts at the base layer's playback time, so
            // layers line up with the base.
            var startSync = srData.blendType != MommySubBlendMode.OverrideFromStart;
            var vol = srData.volumeOverride > 0.0001f ? 
                srData.volumeOverride : mommyData.subRDefaultVolume;
            // A region change uses regionFadeTime; otherwise the layer's own fade-in time, or the
            // region default when that is 0.
            var time = fadeRateFromBase ?
                regionFadeTime : srData.fadeInTimeOverride > 0.0001f ? 
                    srData.fadeInTimeOverride : mommyData.subRDefaultFadeInTime;
            var mixGroup = srData.mixerGroupOverride ? 
                srData.mixerGroupOverride : mommyData.baseMixerGroup;
            // Uses the night clip only if it is night and one is set; NightXFadeSub switches it
            // later.
            var clip = nightTime && srData.clipNight ? srData.clipNight : srData.clip;

            pool.StartSound( clip, startSync, vol, time, mixGroup );
        }

        // Relies on the enum ordering: every value from OverrideSync up counts as solo-like.
        if(srData.blendType >= MommySubBlendMode.OverrideSync)
            UpdateSoloingState();
    }

    void KillSub( MommySubRegionData srData, bool fadeRateFromBase )
    {
        if( srData.blendType == MommySubBlendMode.Silence || !srData.clip )
        {
            // Nothing is playing for this layer, but the solo state is still recomputed.
            UpdateSoloingState();
            return;
        }
        
        Debug.Log("[MUSIC MOMMY] -- KillSub "+ srData.clip.name);
        var time = fadeRateFromBase ?
                regionFadeTime : srData.fadeOutTimeOverride > 0.0001f ? 
                    srData.fadeOutTimeOverride : mommyData.subRDefaultFadeOutTime;

        // Both versions are ended because either one may be playing after day/night crossfades.
        pool.EndSound( srData.clip, time );

        if(srData.clipNight)
            pool.EndSound( srData.clipNight, time );

        if(srData.blendType >= MommySubBlendMode.OverrideSync)
            UpdateSoloingState();
    }

    void NightXFadeSub( MommySubRegionData srData )
    {
        if( !srData.clipNight || srData.blendType == MommySubBlendMode.Silence )
        {
            return;
        }
        
        var vol = srData.volumeOverride > 0.0001f ? 
                srData.volumeOverride : mommyData.subRDefaultVolume;

        // Day/night fade length falls back to the region's dayNightFadeTime when the override is
        // 0.
        var time = srData.dayNightFadeTimeOverride > 0.0001f ? 
            srData.dayNightFadeTimeOverride : mommyData.dayNightFadeTime;

        var mixGroup = srData.mixerGroupOverride ? 
            srData.mixerGroupOverride : mommyData.baseMixerGroup;

        // Clips are picked from the already updated nightTime, so the night clip fades in when
        // night begins.
        var clipIn = nightTime ? srData.clipNight : srData.clip;
        var clipOut = nightTime ? srData.clip : srData.clipNight;
        
        pool.CrossFade( clipIn, clipOut, time, vol, mixGroup );
    }

    void UpdateSoloingState()
    {
        // if any Solo-Like layers are present, then perform as exclusive-solo mode.

        bool soloModeOn = false;

        // The combat layer is not in currentSubs, so the mute passes below never change its own
        // mute state.
        int count = currentSubs.Count;

        // check combat layer, only while it plays
        // this is 0 when there is no combat layer
        if(inCombat && mommyData.combatLayer.blendType >= MommySubBlendMode.OverrideSync) 
        {
            soloModeOn = true;
        }
        else // don't check subs while combat plays solo
        {
            for(int i=0; i<count; i++)
            {
                if( mommyData.subRegionLayers[currentSubs[i]].blendType >= MommySubBlendMode.OverrideSync )
                {
                    soloModeOn = true;
                    break;
                }
            }
            
        }

        // if any sub is inorrect state, then solo-mode is enabled and we need to mute everything not solo-like.
        if(soloModeOn)
        {
            // mute base
            pool.SetMute( mommyData.baseClip, mommyData.subRDefaultFadeOutTime, true );
            if(mommyData.baseClipNight != null)
                pool.SetMute( mommyData.baseClipNight, mommyData.subRDefaultFadeOutTime, true );

            // mute/unmute subs
            for(int i=0; i<count; i++)
            {
                var srData = mommyData.subRegionLayers[currentSubs[i]];
                if(srData.blendType != MommySubBlendMode.Silence)
                {
                    // In solo mode Add layers are muted with the base; every other
                    // non-silent layer stays audible.
                    if( srData.blendType == MommySubBlendMode.Add )
                    {
                        // Same fallback as elsewhere, written as "< 0.0001" instead of "> 0.0001".
                        var time = srData.fadeOutTimeOverride < 0.0001f ? mommyData.subRDefaultFadeOutTime : srData.fadeOutTimeOverride;
                        pool.SetMute( srData.clip, time, true );
                        if(srData.clipNight != null)
                            pool.SetMute( srData.clipNight, time, true );
                    }
                    else
                    {
                        var time = srData.fadeOutTimeOverride < 0.0001f ? mommyData.subRDefaultFadeOutTime : srData.fadeOutTimeOverride;
                        pool.SetMute( srData.clip, time, false );
                        if(srData.clipNight != null)
                            pool.SetMute( srData.clipNight, time, false );
                    }
                }
            }
        }
        // if the subs are all in the right state, make sure we're unmuted on everything.
        else
        {
            // unmute base
            pool.SetMute( mommyData.baseClip, mommyData.subRDefaultFadeOutTime, false );
            if(mommyData.baseClipNight != null)
                pool.SetMute( mommyData.baseClipNight, mommyData.subRDefaultFadeOutTime, false );

            //unmute layers
            for(int i=0; i<count; i++)
            {
                var srData = mommyData.subRegionLayers[currentSubs[i]];
                if(srData.blendType != MommySubBlendMode.Silence)
                {
                    var time = srData.fadeOutTimeOverride < 0.0001f ? mommyData.subRDefaultFadeOutTime : srData.fadeOutTimeOverride;
                    pool.SetMute( srData.clip, time, false );
                    if(srData.clipNight != null)
                        pool.SetMute( srData.clipNight, time, false );
                }
            }
        }

    }


    void SquishSubs()
    {
        // Rebuilds the distinct list in first-trigger order: triggers [3,1,3] give subs [3,1].
        currentSubs = new List<int>();

        int c = currentSubTriggers.Count;

        for(int i=0;i<c;i++)
        {
            var index = currentSubTriggers[i];
            if(currentSubs.Contains(index))
                continue;

            currentSubs.Add(index);
        }
    }
}
