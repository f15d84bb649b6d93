/*
 * Drives a guard figure's Animator from the player's position and turns a head bone toward the
 * player. Update rechecks only every recheckPeriod seconds: within openDistance it sets Open and
 * plays the fold-out sound, beyond it reverses that, and it sets Front by which side of the
 * forward axis the player is on. LateUpdate runs after animation, so the head rotation it writes
 * overrides the animated pose.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SFXPool))]
public class DoorGuard : MonoBehaviour
{
    [Header("  ~☼~  distance checking")]
    public float openDistance = 30;
    public float recheckPeriod = 1.1f;

    [Header("  ~☻~  head tracking")]
    public Transform headtrackRoot;
    public float headtrackSpeed = 4;
    [Tooltip("you can turn this on and off within an animation")]
    public bool HeadtrackingEnabled = true;

    //audio
    [Header("  ~☻~  audio")]
    public AudioClip sfxFoldOut;
    public AudioClip sfxFoldIn;
    public AudioClip sfxChangeSides;
    public float volFoldOut = .5f;
    public float volFoldIn = .5f;
    public float volChangeSides = .5f;

    //priv
    private Animator anim;
    private int animKey_open;
    private int animKey_front;
    private SFXPool sfx;
    private float f;
    private bool isUnfolded;
    private bool isFront;
    private bool headTrackSleeping;

    private void Awake()
    {
        anim = GetComponent<Animator>();

        sfx = GetComponent<SFXPool>();

        animKey_open = Animator.StringToHash("Open");
        animKey_front = Animator.StringToHash("Front");

        // Matches the animator to the starting false values of isUnfolded and isFront, so the
        // first check fires any needed transition.
        anim.SetBool(animKey_open, false);
        anim.SetBool(animKey_front, false);
    }


    private void Update()
    {
        f += Time.deltaTime;

        // f accumulates scaled time, so checks pause with the game; with recheckPeriod 1.1 a state
        // change can lag by up to 1.1 seconds.
        if (f > recheckPeriod)
        {
            f = 0;

            // Comparing squared lengths below avoids a square root: with openDistance 30 the
            // threshold is 900.
            Vector3 toPlayer = PlayerMove.instance.transform.position - transform.position;

            //unfold
            if (toPlayer.sqrMagnitude < openDistance * openDistance)
            {
                if (!isUnfolded)
                {
                    sfx.Play(sfxFoldOut, volFoldOut);
                    anim.SetBool(animKey_open, true);
                    isUnfolded = true;
                }
            }
            else
            {
                if (isUnfolded)
                {
                    sfx.Play(sfxFoldIn, volFoldIn);
                    anim.SetBool(animKey_open, false);
                    isUnfolded = false;
                }
            }
            //switch side
            if (Vector3.Angle(toPlayer, transform.forward) < 90)
            {
                // Under 90 degrees the player is in the front half-space; the flag and animator
                // change even while folded, but the side-change sound plays only while unfolded.
                if (!isFront)
                {
                    isFront = true;
                    anim.SetBool(animKey_front, true);
                    if (isUnfolded)
                    {
                        sfx.Play(sfxChangeSides, volChangeSides);
                    }
                }
            }
            else
            {
                if (isFront)
                {
                    isFront = false;
                    anim.SetBool(animKey_front, false);
                    if (isUnfolded)
                    {
                        sfx.Play(sfxChangeSides, volChangeSides);
                    }
                }
            }
        }
    }


    void LateUpdate()
    {
        if (headtrackRoot != null)
        {
            Quaternion trackTo;
            if (HeadtrackingEnabled)
            {
                headTrackSleeping = false;
                trackTo = Quaternion.LookRotation(PlayerMove.instance.transform.position - headtrackRoot.position, Vector3.up);
            }
            else
            {
                // With tracking off, the head eases back toward its parent's rotation; once the
                // angle check drops under .05 degrees it is snapped and put to sleep, and later
                // frames return early until tracking is enabled again.
                if (headTrackSleeping)
                {
                    return;
                }
                else
                {
                    trackTo = headtrackRoot.parent.rotation;
                    if (Quaternion.Angle(headtrackRoot.localRotation, trackTo) < .05f)
                    {
                        headtrackRoot.localRotation = trackTo;
                        headTrackSleeping = true;
                    }
                }
            }
            // Lerp by deltaTime times headtrackSpeed closes a fixed fraction of the gap each
            // frame, e.g. speed 4 at 60 fps moves about 6.7% of the remaining angle.
            headtrackRoot.rotation = Quaternion.Lerp(headtrackRoot.rotation, trackTo, Time.deltaTime * headtrackSpeed);
        }

    }
}
