/*
 * Keeps a growing set of looping AudioSources on this GameObject, each wrapped in a
 * MusicMommyAudioPoolSource that this component advances every frame. Sources are looked up by the
 * clip they are playing, so starting a clip that a live source already plays reuses that source
 * instead of stacking a copy. Finished sources are recycled, not destroyed. One source is tracked
 * as the base; SetBase swaps it with a fade, and synced layers start at its playback time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MusicMommyAudioPool : MonoBehaviour
{
    /// <summary>
    /// Entries are added but never removed; the list grows to the largest number of clips playing
    /// at once.
    /// </summary>
    List<MusicMommyAudioPoolSource> srcs;

    /// <summary>
    /// May refer to a source whose fade-out has finished; SetBase and GetBaseLayerOffset check isOn
    /// before trusting it.
    /// </summary>
    MusicMommyAudioPoolSource baseSource;


    public void SetBase( AudioClip clip, float vol, float fadeTime, float fadeInDelay, AudioMixerGroup mixerGroup, bool sync = false )
    {
        if(baseSource != null && !baseSource.isOn)
            baseSource = null;

        if(baseSource != null && clip == baseSource.asrc.clip )
            return;

        // With no live base, nothing is fading out, so the gap delay is dropped and the new clip
        // fades in at once.
        if(baseSource == null || !baseSource.isOn)
            fadeInDelay = 0f;
        
        MusicMommyAudioPoolSource newSource = null;

        var i = GetSourceWithClip( clip );
        // A source already playing this clip fades back in from its current level, with no delay.
        if(i >= 0)
        {
            newSource = srcs[i];
            newSource.FadeIn( fadeTime );
        }
        else
        {
            newSource = GetSourceFromPool();
            // Unsynced base clips start 0.01 s in; synced ones start at the old base's time.
            newSource.PlayWDelay(clip, sync ? GetBaseLayerOffset() : 0.01f, vol, fadeTime, mixerGroup, fadeInDelay );
        }

        if(baseSource != null)
            baseSource.FadeOut( fadeTime );

        baseSource = newSource;
    }


    public void KillBase( float fadeTime )
    {
        if(baseSource != null)
            baseSource.FadeOut( fadeTime );

        baseSource = null;
    }


    public void StartSound( AudioClip clip, bool sync, float vol, float fadeInTime, AudioMixerGroup mixerGroup )
    {
        var i = GetSourceWithClip( clip );
        if(i >= 0)
        {
            srcs[i].FadeIn( fadeInTime );
        }
        else
        {
            var s = GetSourceFromPool();
            s.Play(clip, sync ? GetBaseLayerOffset() : 0f, vol, fadeInTime, mixerGroup );
        }
    }


    public void EndSound( AudioClip clip, float fadeOutTime )
    {
        var i = GetSourceWithClip( clip );
        if(i >= 0)
        {
            srcs[i].FadeOut( fadeOutTime );
        }
    }

    public void CrossFade( AudioClip clipIn, AudioClip clipOut, float fadeTime, float mVol, AudioMixerGroup mGroup )
    {
        var inIndex = GetSourceWithClip( clipIn );
        var outIndex = GetSourceWithClip( clipOut );

        var tmpTime = 0f;
        var tmpBase = false;

        if(outIndex >= 0)
        {
            var ss = srcs[outIndex];

            // The incoming clip starts at the outgoing one's playback position, or at 0 when no
            // outgoing source exists.
            tmpTime = ss.asrc.time;
            if(ss == baseSource) tmpBase = true;

            ss.FadeOut( fadeTime );
        }

        MusicMommyAudioPoolSource si;
        if(inIndex >= 0)
        {
            si = srcs[inIndex];
            si.FadeIn( fadeTime );
        }
        else
        {
            si = GetSourceFromPool();
            si.Play(clipIn, tmpTime, mVol, fadeTime, mGroup );
        }

        // If the outgoing clip was the base, the incoming source becomes the base.
        if(tmpBase) baseSource = si;
    }


    public void SetMute( AudioClip clip, float fadeTime, bool muteOn )
    {
        var i = GetSourceWithClip( clip );

        // Muting a clip that isn't playing does nothing.
        if(i < 0)
            return;

        srcs[i].SetMute( muteOn, fadeTime );        
    }



    void Awake()
    {
        srcs = new List<MusicMommyAudioPoolSource>();
    }


    void Update()
    {
        var count = srcs.Count;

        for(int i=0; i<count; i++)
        {
            // Sources are plain objects, not components, so they only advance when ticked here.
            srcs[i].Update();
        }
    }

    int GetSourceWithClip( AudioClip clipToMatch )
    {
        var count = srcs.Count;

        for(int i=0; i<count; i++)
        {
            if(srcs[i].isOn && srcs[i].asrc != null && srcs[i].asrc.clip == clipToMatch)
            {
                return i;
            }
        }

        // Any negative value means not found; callers test for i >= 0.
        return -999;
    }

    MusicMommyAudioPoolSource GetSourceFromPool()
    {
        var count = srcs.Count;

        for(int i=0; i<count; i++)
        {
            // The first stopped source is reused with whatever clip it last held; Play overwrites
            // it.
            if(!srcs[i].isOn)
            {
                return srcs[i];
            }
        }

        // else, only reachable if no sources were inactive and/or none existed
        return AddNewSource();
    }


    float GetBaseLayerOffset()
    {
        if(baseSource == null || !baseSource.isOn)
            return 0f;

        return baseSource.asrc.time;
    }


    #region ~~~~~~~~~ UTLITY ~~~~~~~~~~

    MusicMommyAudioPoolSource AddNewSource()
    {
        // Added as a 2D source (spatialBlend 0) that keeps playing while the AudioListener is
        // paused.
        var newSrc = new MusicMommyAudioPoolSource( gameObject.AddComponent<AudioSource>(), true, 0f, this );
        srcs.Add( newSrc );

        return newSrc;
    }

    void DumpAll( float fadeTime )
    {
        var count = srcs.Count;
        // Fades out every source, the base included, without clearing baseSource.
        for(int i=0; i<count; i++)
        {
            srcs[i].FadeOut( fadeTime );
        }
    }

    void DumpAllExcept( float fadeTime, int exception )
    {
        var count = srcs.Count;
        for(int i=0; i<count; i++)
        {
            // exception is an index into srcs; that one source keeps its current state.
            if(i != exception)
                srcs[i].FadeOut( fadeTime );
        }
    }

    #endregion // utility
}
