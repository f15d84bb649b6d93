/*
 * Reacts to the object tagged Player entering or leaving this trigger. It flips the Animator's
 * playerClose flag and, depending on typeOfAudio, loops the attached AudioSource while the player
 * is inside, fires one-shot clips on enter and exit through an SFXPool added in Awake, or does
 * both. On exit it also clears the player's save-point flag when isSavePoint is set.
 */
using UnityEngine;

public class PlayerCloseAnim : MonoBehaviour 
{

    public bool isSavePoint;
	public Animator anim;
    public AudioSource objAudio;
    public AudioClip audioToPlayOnEnter;
    public AudioClip audioToPlayOnExit;
    //The above two are for PlayOnEnterExit audio.

    [Tooltip("if you assign to this it will randomize which one each time it plays. If left empty, will fallback to audioToPlayOnEnter")]
    public AudioClip[] audiosToRandomlyPlayOnEnter;
    [Tooltip("if you assign to this it will randomize which one each time it plays. If left empty, will fallback to audioToPlayOnExit")]
    public AudioClip[] audiosToRandomlyPlayOnExit;
    SFXPool sfxPool;
    public enum TypeOfAudio
    {
        PlayAudioSource_WhenClose,
        PlayOneShot_OnEnterExit,
        Both
    }

    public TypeOfAudio typeOfAudio;

    private void Awake()
    {
        // The pool is created only for the two modes that play one-shots, and PlayAudio touches
        // sfxPool only in those modes. It takes objAudio's mixer group when one is assigned, so
        // one-shots are routed the same way.
        if (typeOfAudio != TypeOfAudio.PlayAudioSource_WhenClose)
        {
            sfxPool = gameObject.AddComponent(typeof(SFXPool)) as SFXPool;
            sfxPool.maxDistance = 25f;
            if (objAudio != null)
            {
                sfxPool.audioMixerGroup = objAudio.outputAudioMixerGroup;
            }
         
        }

    }

    void OnTriggerEnter(Collider other)
    {
        if(!other.CompareTag("Player"))
        {
            return;
        }

        anim.SetBool("playerClose", true);
        // Without objAudio no sound plays at all, even in the one-shot modes, because PlayAudio is
        // reached only through this check.
        if(objAudio != null)
        {
            PlayAudio(true);

        }

    }

    void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        anim.SetBool("playerClose", false);
        if (objAudio != null)
        {
            PlayAudio(false);
        }
        // Only exit clears isAtSavePoint; nothing here sets it on enter.
        if(isSavePoint)
        {
            MonoSingleton<DelusionPlayerActions>.Instance.isAtSavePoint = false;
        }
    }

    void PlayAudio(bool isActive)
    {
        objAudio.enabled = true;
        // In PlayAudioSource_WhenClose and Both, the AudioSource plays on enter and stops on exit.
        if(typeOfAudio != TypeOfAudio.PlayOneShot_OnEnterExit && isActive)
        {
            objAudio.Play();

        }
        else if (typeOfAudio != TypeOfAudio.PlayOneShot_OnEnterExit && !isActive)
        {
            objAudio.Stop();

        }
        if (typeOfAudio == TypeOfAudio.PlayOneShot_OnEnterExit || typeOfAudio == TypeOfAudio.Both)
        {
            if (isActive)
            {
                // A non-empty array takes priority over the single clip. Enter clips pass 0.9 and
                // exit clips pass 0.6 as the second argument to sfxPool.Play.
                if(audiosToRandomlyPlayOnEnter.Length > 0)
                {
                    sfxPool.Play(audiosToRandomlyPlayOnEnter, 0.9f);
                }
                else if(audioToPlayOnEnter != null)
                {
                    sfxPool.Play(audioToPlayOnEnter, 0.9f);
                }
            }
            else
            {
                if (audiosToRandomlyPlayOnExit.Length > 0)
                {
                    sfxPool.Play(audiosToRandomlyPlayOnExit, 0.6f);
                }
                else if (audioToPlayOnExit != null)
                {
                    sfxPool.Play(audioToPlayOnExit, 0.6f);
                }
            }
        }
    }
}
