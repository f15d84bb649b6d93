/*
 * Wraps one pooled AudioSource in a state machine (Off, Delay, FadeIn, Hold, FadeOut) that the
 * pool advances once per frame. Volume is maxVol times the shared fade curve at progress f times a
 * separate mute level mutedF, so muting and fading can overlap. Play or PlayWDelay starts a
 * source; FadeIn and FadeOut only redirect one that is already running. A finished fade-out stops
 * the source and sets isOn false, which makes it free for reuse.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
class MusicMommyAudioPoolSource
{
    /// <summary>
    /// Caps the fade progress per frame at 0.15, so a long frame hitch can't jump a fade forward.
    /// </summary>
    const float maximumFrameStep = 0.15f;

    public AudioSource  asrc;
    public bool         isOn;
    /// <summary>
    /// Fade progress: 0 is silent, 1 is full volume.
    /// </summary>
    float               f;
    public float        maxVol;
    /// <summary>
    /// Progress per second, the reciprocal of the fade time: 4 s gives 0.25.
    /// </summary>
    float               fadeRate;

    MusicMommyAudioPool daddy;

    MommySourceState    st8;
    /// <summary>
    /// Counted down in unscaled seconds.
    /// </summary>
    float               delayRemaining;

    bool                muted;
    /// <summary>
    /// Mute level: 1 is audible and 0 is muted; it moves toward its target at mutedFadeRate.
    /// </summary>
    float               mutedF;
    float               mutedFadeRate;

    public MusicMommyAudioPoolSource( AudioSource audioSrc, bool ignoreListenerPause, float spatialBlend, MusicMommyAudioPool myDad )
    {
        asrc = audioSrc;
        
        asrc.volume = 0f;
        asrc.ignoreListenerPause = ignoreListenerPause;
        asrc.spatialBlend = spatialBlend;
        asrc.loop = true;
        asrc.playOnAwake = false;

        daddy = myDad;
        delayRemaining = 0f;

        isOn = false;
        f = 0f;
        st8 = MommySourceState.Off;

        muted = false;
        mutedF = 1f;
        mutedFadeRate = 1f;
    }

    public void FadeIn( float fadeInTime )
    {
        switch(st8)
        {
            case MommySourceState.Off:
            {
                // Off means no clip is playing, so there is nothing to fade.
                Debug.LogError("Music Mommy tried to fade in an audio source that is currently off by calling MusicMommyAudioPoolSource.FadeIn, but this function is only for already-playing sources. Use MusicMommyAudioPoolSource.Play instead."); // anti-error: use Play()
                break;
            }
            case MommySourceState.Hold:
            {
                break; // you got it.
            }
            default:
            {
                // From FadeOut, this reverses the fade from the current f. From Delay, it skips
                // the rest of the wait.
                fadeRate = 1f / fadeInTime;                
                st8 = MommySourceState.FadeIn;

                break;
            }
        }
    }

    public void FadeOut( float fadeOutTime )
    {
        switch(st8)
        {
            case MommySourceState.Off:
            {
                return;
            }
            case MommySourceState.Delay:
            {
                // A delayed source is still at volume 0, so it stops at once.
                asrc.Stop();
                isOn = false;
                st8 = MommySourceState.Off;

                break; // you got it.
            }
            case MommySourceState.FadeOut:
            {
                // Keeps the faster of the running and requested rates.
                fadeRate = Mathf.Max(fadeRate, 1f / fadeOutTime);

                break; // close enough
            }
            default:
            {
                // The fade-out starts from the current f, so a half-faded-in source only has half
                // its fade left.
                fadeRate = 1f / fadeOutTime;
                st8 = MommySourceState.FadeOut;

                break;
            }
        }
    }

    public void Play( AudioClip clip, float offset, float vol, float fadeInTime, AudioMixerGroup mixerGroup )
    {
        // A negative delay selects the no-delay branch in PlayWDelay.
        PlayWDelay( clip, offset, vol, fadeInTime, mixerGroup, -999f );
    }

    public void PlayWDelay( AudioClip clip, float offset, float vol, float fadeInTime, AudioMixerGroup mixerGroup, float delay )
    {
        if( clip == null )
        {
            Debug.LogError("[MUSIC MOMMY] tried to PlayWDelay a null AudioClip.");
            return;
        }

        isOn = true;

        asrc.clip = clip;

        asrc.volume = 0f;
        f = 0f;

        asrc.outputAudioMixerGroup = mixerGroup;
        // Wraps the offset into the clip: an offset of 130 s on a 120 s clip starts at 10 s.
        asrc.time = Mathf.Repeat( offset, clip.length);
        maxVol = vol;

        fadeRate = 1f / fadeInTime;
        mutedFadeRate = 1f;
        muted = false;
        mutedF = 1f;

        if(delay > 0f)
        {
            delayRemaining = delay;
            st8 = MommySourceState.Delay;

        }
        else
        {
            st8 = MommySourceState.FadeIn;
        }

        // Playback starts even when delayed, at volume 0, so its position keeps running during the
        // wait.
        asrc.Play();
    }

    public void Update()
    {
        switch(st8)
        {
            case MommySourceState.Off:
                return;
            case MommySourceState.Hold:
            {
                // Hold has no fade curve to apply, so mute changes are written to the volume here.
                UpdateMute( true );
                return;
            }
            case MommySourceState.FadeIn:
            {
                // The mute level advances here; the volume line below applies it.
                UpdateMute( false );

                f += GetDeltaTime();
                if( f >= 1f )
                {
                    asrc.volume = maxVol * Mathf.Clamp01(mutedF);
                    st8 = MommySourceState.Hold;
                }
                else
                {
                    asrc.volume = MusicMommy.instance.fadeCurve.Evaluate(f) * maxVol * Mathf.Clamp01(mutedF);
                }

                return;
            }
            case MommySourceState.FadeOut:
            {
                UpdateMute( false );

                f -= GetDeltaTime();
                if( f <= 0f )
                {
                    asrc.Stop();
                    isOn = false;
                    st8 = MommySourceState.Off;
                }
				else
				{
	                asrc.volume = MusicMommy.instance.fadeCurve.Evaluate(f) * maxVol * Mathf.Clamp01(mutedF);
				}

                return;
            }
            case MommySourceState.Delay:
            {
                UpdateMute( false );

                // The delay uses the full unscaled step, not the capped fade step.
                delayRemaining -= Time.unscaledDeltaTime;

                if(delayRemaining <= 0f)
                {
                    f = 0f;
                    st8 = MommySourceState.FadeIn;
                }

                return;
            }
        }
    }

    private float GetDeltaTime()
    {
        // Example: rate 0.25 at 60 fps gives about 0.0042 per frame, so a 4 s fade takes about 240
        // frames.
        return Mathf.Min( Time.unscaledDeltaTime * fadeRate, maximumFrameStep );
    }

    private float GetMuteDeltaTime()
    {
        return Mathf.Min( Time.unscaledDeltaTime * mutedFadeRate, maximumFrameStep );
    }


    public void SetMute( bool muteOn, float fadeTime )
    {
        Debug.Log("Set Mute " + muteOn);
        // Only sets the target and rate; UpdateMute moves mutedF over later frames.
        mutedFadeRate = 1f / fadeTime;

        muted = muteOn;
    }


    private void UpdateMute( bool applyToSource )
    {
        if(muted)
        {
            if(mutedF > 0f)
            {
                // mutedF can pass 0 or 1 by up to one step, which is why every volume line uses
                // Clamp01.
                mutedF -= GetMuteDeltaTime();

                if(applyToSource)
                    asrc.volume = maxVol * Mathf.Clamp01(mutedF);
            }
        }
        else
        {
            if(mutedF < 1f)
            {
                mutedF += GetMuteDeltaTime();

                if(applyToSource)
                    asrc.volume = maxVol * Mathf.Clamp01(mutedF);
            }
        }
    }
}
