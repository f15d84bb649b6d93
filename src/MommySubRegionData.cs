using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// One music layer on top of a region's base layer (a sub-region or the combat layer). Overrides
/// left at 0 use the region's defaults; a null mixer group uses the region's base group.
/// </summary>
[System.Serializable]
public class MommySubRegionData
{
    [Tooltip("how this layer mixes with the base layer and the other layers")]
    public MommySubBlendMode blendType;
    [Tooltip("audioClip of this layer")]
    public AudioClip clip;
    [Tooltip("OPTIONAL night-time-only audioClip of this layer")]
    public AudioClip clipNight;
    [Tooltip("volume of this layer; 0 uses the region's sub-region default")]
    public float volumeOverride;
    [Tooltip("fade-in time; 0 uses the region's sub-region default")]
    public float fadeInTimeOverride;
    [Tooltip("fade-out time; 0 uses the region's sub-region default")]
    public float fadeOutTimeOverride;
    [Tooltip("day/night blend time; 0 uses the region's day/night fade time")]
    public float dayNightFadeTimeOverride;
    [Tooltip("OPTIONAL AudioMixerGroup for this layer; empty uses the region's base group")]
    public AudioMixerGroup mixerGroupOverride;
}
