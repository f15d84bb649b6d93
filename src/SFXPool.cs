using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays one-shot sounds from this object, each on a free 3D AudioSource added here as needed, so
/// sounds overlap instead of cutting each other off. A missing clip plays nothing.
/// </summary>
public class SFXPool : MonoBehaviour
{
    public float maxDistance = 25f;
    public AudioMixerGroup audioMixerGroup;

    private List<AudioSource> sources = new List<AudioSource>();

    public void Play(AudioClip clip, float vol)
    {
        PlayClip(clip, vol, 1f);
    }

    public void Play(AudioClip[] clips, float vol)
    {
        Play(clips, vol, 1f, 1f);
    }

    /// <summary>
    /// Plays one clip picked at random, at a random pitch between minPitch and maxPitch.
    /// </summary>
    public void Play(AudioClip[] clips, float vol, float minPitch, float maxPitch)
    {
        if (clips.Length == 0)
            return;
        PlayClip(clips[Random.Range(0, clips.Length)], vol, Random.Range(minPitch, maxPitch));
    }

    private void PlayClip(AudioClip clip, float vol, float pitch)
    {
        if (clip == null)
            return;
        AudioSource source = GetFreeSource();
        source.clip = clip;
        source.volume = vol;
        source.pitch = pitch;
        source.Play();
    }

    private AudioSource GetFreeSource()
    {
        foreach (AudioSource s in sources)
        {
            if (!s.isPlaying)
                return s;
        }
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.spatialBlend = 1f;
        source.maxDistance = maxDistance;
        source.outputAudioMixerGroup = audioMixerGroup;
        sources.Add(source);
        return source;
    }
}
