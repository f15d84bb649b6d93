using UnityEngine;

/// <summary>
/// Use these objects to hold multiple audioClips, and randomize audio played from an AudioSource.
/// </summary>
[System.Serializable]
public class AudioClipBox
{
    /// <summary>
    /// clip is selected at random
    /// </summary>
    [Tooltip("clip is selected at random")]
    public AudioClip[] audioClips;
    /// <summary>
    ///  pitch multiplier
    /// </summary>
    [Tooltip("pitch multiplier")]
    public Vector2 pitchRange = Vector2.one;

    /// <summary>
    /// Does this audio clip come from a mixer we should route through
    /// </summary>
    [Tooltip("mixer group. Leave blank to use audioSource default")]
    public UnityEngine.Audio.AudioMixerGroup mixerGroup;

    /// <summary>
    /// volume 0-1
    /// </summary>
    [Tooltip("volume 0-1")]
    public Vector2 volumeRange = Vector2.one;
    
    /// <summary>
    /// start time in seconds
    /// </summary>
    [Tooltip("start time in seconds")]
    public Vector2 startTimeRange = Vector2.zero;
    
    /// <summary>
    /// Play My Audio!
    /// </summary>
    public void Play(AudioSource aSrc)
    {
        // A null array throws here; an empty array plays nothing and leaves the source untouched.
        if (audioClips.Length == 0) return;

        // Without a group, the source keeps whatever group it already had.
        if (mixerGroup) aSrc.outputAudioMixerGroup = mixerGroup;

        // Random.Range with floats is inclusive at both ends. Vector2.one leaves pitch and volume
        // unchanged.
        aSrc.pitch = Random.Range(pitchRange.x, pitchRange.y);
        aSrc.volume = Random.Range(volumeRange.x, volumeRange.y);
        // The integer Random.Range excludes its maximum, so every index stays valid.
        aSrc.clip = audioClips[Random.Range(0, audioClips.Length)];
        // Set after the clip, whose assignment resets the time. The start time must fall within
        // the chosen clip's length.
        aSrc.time = Random.Range(startTimeRange.x, startTimeRange.y);

        aSrc.Play();
    }
}
