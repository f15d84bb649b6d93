/*
 * Base for effects that EPZone drives during a fade: it reads the two times to set its rates and
 * calls these no-op hooks with progress from 0 at fully in to 1 at fully out.
 */
using UnityEngine;

public class EPTransition : MonoBehaviour
{
    [Tooltip("time to open the barrier in seconds")]
    public float fadeInTime = .8f;

    [Tooltip("time to close the barrier in seconds")]
    public float fadeOutTime = 1.4f;

    public virtual void Init()
    {

    }

    public virtual void UpdateValue(float progress)
    {

    }

    public virtual void StartTransition()
    {

    }

    public virtual void CompleteFadeIn()
    {

    }

    public virtual void CompleteFadeOut()
    {

    }
}
