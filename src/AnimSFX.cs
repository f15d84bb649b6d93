/*
 * Animation events call ANIM_PLAY_SFX, which hands these clips, the volume and the pitch bounds to
 * the inherited Play.
 */
using UnityEngine;

public class AnimSFX : SFXPool
{
    [Header("~~ ANIM EVENT PARAMS ~~")]
    public AudioClip[] sfx;
    public float minPitch = 0.98f;
    public float maxPitch = 1.02f;
    public float vol = 0.75f;

    void ANIM_PLAY_SFX()
    {
        Play(sfx, vol, minPitch, maxPitch);
    }
}
