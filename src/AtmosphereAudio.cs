/*
 * Plays looping 2D ambience that crossfades as the player moves through trigger zones.
 * AtmosphereAudio is a scene singleton holding a growing pool of AtmosphereSource wrappers, each
 * owning one AudioSource on its GameObject, and it ticks them every frame. Entering a zone makes
 * its type current, and leaving restores the most recently entered zone the player is still
 * inside. A switch reuses a source already on that type, else an idle one, else a new one, and
 * fades all the others out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Settings for one atmosphere; entries are looked up by casting AtmosphereType to an index, so the
/// database order must follow the enum values.
/// </summary>
[System.Serializable]
public class AtmosphereStyle
{
    public AudioClip clip;
    [Tooltip("audioSource volume scalar, 0-1")]
    public float vol;
    [Tooltip("reverb volume scalar, 0-1. Note: this is not a dry/wet; the reverb is added to the dry")]
    public float reverbVol;
    [Tooltip("reverb decay in seconds")]
    public float reverbDecay;
}

/// <summary>
/// Fade state for one AudioSource: f goes between 0 and 1 at fadeRate per unscaled second, so a
/// full fade takes 2 seconds and keeps running while game time is paused.
/// </summary>
public class AtmosphereSource
{
    public bool isOn;
    public AtmosphereType atype;

    public AudioSource asrc;

    public AtmosphereAudio daddy;

    public AtmosphereSource(AudioSource audioSrc)
    {
        asrc = audioSrc;
        asrc.ignoreListenerPause = true;
        asrc.spatialBlend = 0;
        asrc.loop = true;
        asrc.playOnAwake = false;

        // Needs the singleton, so sources can only be built after AtmosphereAudio.Awake has run.
        daddy = AtmosphereAudio.instance;

        asrc.outputAudioMixerGroup = daddy.mixerGroup;

        isOn = false;
        f = 0;
        asrc.volume = 0;
        fadingIn = false;
    }

    public void StartAtmosphere(AtmosphereType type, AtmosphereStyle s)
    {
        atype = type;
        // masterVolume is applied once here, so later changes reach only sources started
        // afterwards.
        maxVol = s.vol * daddy.masterVolume;
        asrc.clip = s.clip;
        asrc.Play();
        f = 0;
        UpdateVolume();
        isOn = true;
        fadingIn = true;
    }

    public void FadeIn()
    {
        // f can overshoot 1 by one frame's step; clamping makes a reversed fade start from the
        // audible value instead of spending frames above 1.
        f = Mathf.Clamp01(f);
        fadingIn = true;
    }

    public void FadeOut()
    {
        f = Mathf.Clamp01(f);
        fadingIn = false;
    }

    public void Update()
    {
        if (!isOn)
        {
            return;
        }

        if (fadingIn)
        {
            if (f < 1)
            {
                f += Time.unscaledDeltaTime * fadeRate;
                UpdateVolume();
                return;
            }
        }
        else
        {
            f -= Time.unscaledDeltaTime * fadeRate;
            UpdateVolume();
            // Reaching zero stops playback and frees the source for SetZone's idle search.
            if (f <= 0)
            {
                asrc.Stop();
                isOn = false;
            }
        }

    }

    void UpdateVolume()
    {
        asrc.volume = Mathf.Clamp01(f) * maxVol;
    }

    float f;
    float maxVol;
    bool fadingIn;

    const float fadeRate = .5f;
}

public class AtmosphereAudio : MonoBehaviour
{
    public AtmosphereStyle[] atmosphereDatabase;

    [Tooltip("AudioMixerGroup group which envnt audio routes out of")]
    public AudioMixerGroup mixerGroup;
    [Tooltip("AudioMixer with attached reverb effect. Used only to adjust reverb settings")]
    public AudioMixer mixer;
    public float masterVolume = 1;

    //private
    List<AtmosphereSource> srcs = new List<AtmosphereSource>();

    AtmosphereType currentType;

    float reverbMixCurrent = -80;
    float reverbMixTarget = -80;
    float reverbSmoothVel;
    const float reverbSmoothTime = 1;

    /// <summary>
    /// Stack of zones the player is inside; duplicates are kept, so overlapping triggers of one
    /// type each need their own exit.
    /// </summary>
    List<AtmosphereType> triggersImInside;

    public static AtmosphereAudio instance;

    private void Awake()
    {
        instance = this;
        triggersImInside = new List<AtmosphereType>();
    }

    private void Update()
    {
        for (int i = 0; i < srcs.Count; i++)
        {
            srcs[i].Update();
        }
        if (!Mathf.Approximately(reverbMixCurrent, reverbMixTarget))
        {
            SmoothReverb();
        }
    }

    public void EnterZone(AtmosphereType type)
    {
        triggersImInside.Add(type);
        SetZone(type);
    }

    void SetZone(AtmosphereType type)
    {
        int iCount = srcs.Count;
        currentType = type;
        int i = 0;
        while (i < iCount)
        {
            // A source still fading out of this type is turned back up instead of restarted; this
            // path leaves the reverb settings untouched.
            if (srcs[i].atype == type && srcs[i].isOn)
            {
                srcs[i].FadeIn();
                FadeOut(i);
                return;
            }
            i++;
        }
        i = 0;
        while (i < iCount)
        {
            if (!srcs[i].isOn)
            {
                SetAtmosphere(type, i);
                return;
            }
            i++;
        }
        AddNewSource();
        i = srcs.Count - 1;
        SetAtmosphere(type, i);
    }

    public void ExitZone(AtmosphereType type)
    {
        // Remove drops the first matching entry; the last remaining entry becomes current, and
        // with none left the playing sources are left as they are.
        if (!triggersImInside.Remove(type))
        {
            Debug.LogError("AtmosphereAudio: player just exited a trigger area, but none of the triggers they're in match the one they left. Curious.");
            return;
        }
        int iCount = triggersImInside.Count;
        if (iCount > 0)
        {
            SetZone(triggersImInside[iCount - 1]);
            return;
        }
    }

    void SetAtmosphere(AtmosphereType channel, int aSrcIndex)
    {
        AtmosphereStyle aClip = atmosphereDatabase[(int)channel];
        srcs[aSrcIndex].StartAtmosphere(channel, aClip);
        FadeOut(aSrcIndex);

        SetReverb(aClip.reverbVol, aClip.reverbDecay);
    }

    void AddNewSource()
    {
        AudioSource newsrc = gameObject.AddComponent<AudioSource>();
        srcs.Add(new AtmosphereSource(newsrc));
    }

    void FadeOut(int exception)
    {
        for (int i = 0; i < srcs.Count; i++)
        {
            if (i != exception)
            {
                srcs[i].FadeOut();
            }
        }
    }


    #region reverb

    void SmoothReverb()
    {
        // SmoothDamp on unscaled time eases toward the target over about one second; Lerp clamps
        // its input, so any current value at or below 0 gives -80.
        reverbMixCurrent = Mathf.SmoothDamp(reverbMixCurrent, reverbMixTarget, ref reverbSmoothVel, reverbSmoothTime, Mathf.Infinity, Time.unscaledDeltaTime);
        if (mixer)
        {
            mixer.SetFloat("Reverb_Wet", Mathf.Lerp(-80, 0, reverbMixCurrent));
        }
    }

    void SetReverb(float vol, float decay)
    {

    }
    #endregion
}
