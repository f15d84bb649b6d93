/*
 * Defines, as an editor-created ScriptableObject asset, the music of one region: day and night
 * base clips, numbered sub-region layers, a combat layer, and the volumes and fade times that
 * MusicMommy uses when a layer leaves its overrides at zero.
 */
using UnityEngine;
using UnityEngine.Audio;


[CreateAssetMenu(fileName = "New MusicMommy Region", menuName = "ScriptableObjects/MusicRegion", order = 1)]
public class MusicMommyRegionData : ScriptableObject
{
    [Tooltip("label for your convenience. Does nothing and can be left blank")]
    public string regionLabel;
    [Tooltip("audioClip of the base layer for this region")]
    public AudioClip baseClip;
    [Tooltip("OPTIONAL night-time-only audioClip of the base layer for this region")]
    public AudioClip baseClipNight;
    [Tooltip("AudioMixerSnapshot to use when in this region. Can be overridden by subregions, but this is the default for subregions with no override")]
    public AudioMixerSnapshot baseMixerSnapshot;
    [Tooltip("AudioMixerGroup to use when in this region. Can be overridden by subregions, but this is the default for subregions with no override")]
    public AudioMixerGroup baseMixerGroup;

    [Header("    ♥  Sub-Region Layers  ♥")]
    [Tooltip("sub-region layers are accessed by their index number within this array")]
    public MommySubRegionData[] subRegionLayers;

    [Header("    ♥  Combat Layer  ♥")]
    public MommySubRegionData combatLayer;

    [Header("    ♥  Region Base-Layer  ♥")]
    [Tooltip("volume of the base layer for this region")]
    public float baseVolume = 0.7f;
    [Tooltip("how many seconds to blend between day and night versions (only if a baseClipNight has been assigned)\nThis is also used as the default day/night fade time for sub-regions which don't specify an override")]
    public float dayNightFadeTime = 6f;

    [Header("    ♥  Sub-Region Defaults  ♥")]
    [Tooltip("default volume for subregions, if their volumeOverride is left at 0")]
    public float subRDefaultVolume = 0.7f;
    [Tooltip("default fade-in time for subregions, if their fade-in time is left at 0")]
    public float subRDefaultFadeInTime = 3f;
    [Tooltip("default fade-out time for subregions, if their fade-in time is left at 0")]
    public float subRDefaultFadeOutTime = 3f;
}
