using UnityEngine;

/// <summary>
/// A pull lever. The pull animation's LeverAnimComplete behaviour reports the end of the pull; the
/// lever then springs back unless staysDown, in which case ResetLever raises it.
/// </summary>
public class DelusionLever : MonoBehaviour
{
    public Animator leverAnim;
    public AudioSource leverAudio;
    public bool staysDown;

    public void PullLever()
    {
        leverAnim.SetBool("LeverPulled", true);
        leverAudio.Play();
    }

    public void ResetLever()
    {
        leverAnim.SetBool("LeverPulled", false);
    }

    public void LeverPullAnimComplete()
    {
        if (!staysDown)
        {
            ResetLever();
        }
    }
}
