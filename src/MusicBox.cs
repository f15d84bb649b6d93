/*
 * Runs a music box that unfolds when the player comes near, plays on request and spins its
 * cylinder while playing. The cylinder shows only once a saved fact is true; until then the box
 * listens for fact changes, and playing it for the first time sets the fact itself.
 */
using UnityEngine;
using System;

public class MusicBox : MonoBehaviour
{
    public string factKey;
    public GameObject cylinder;
    public Animator anim;
    public AudioSource music;
    public float unfoldDistance = 8;
    public float cylinderSpin = 80;

    float distCheckTimer;
    const float distCheckRate = .8f;
    bool isUnfolded;
    bool hasCyl;

    void Start()
    {
        // The first check lands between one and two periods in, spreading the boxes' checks across
        // frames.
        distCheckTimer = distCheckRate + distCheckRate * UnityEngine.Random.value;

        bool isItTrue;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factKey, out isItTrue);
        if (isItTrue)
        {
            hasCyl = true;
            cylinder.SetActive(true);
        }
        else
        {
            hasCyl = false;
            cylinder.SetActive(false);

            MonoSingleton<DelusionSave>.Instance.OnFactChange += Callback_FactIsTrue;
        }
    }

    private void OnDisable()
    {
        if (!hasCyl) MonoSingleton<DelusionSave>.Instance.OnFactChange -= Callback_FactIsTrue;
    }

    void Update()
    {
        // Distance checks pause while music plays, so the box stays open for the whole clip.
        if (music.isPlaying)
        {
            cylinder.transform.localRotation *= Quaternion.AngleAxis(cylinderSpin * Time.deltaTime, Vector3.up);
        }
        else
        {
            distCheckTimer -= Time.deltaTime;
            if (distCheckTimer < 0)
            {
                distCheckTimer = distCheckRate;
                CheckDist();
            }
        }
    }

    public void Callback_FactIsTrue()
    {
        bool isItTrue;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factKey, out isItTrue);
        if (isItTrue)
        {
            hasCyl = true;
            cylinder.SetActive(true);
            MonoSingleton<DelusionSave>.Instance.OnFactChange -= Callback_FactIsTrue;
        }
    }

    void CheckDist()
    {
        //unfold
        if ((transform.position - PlayerMove.instance.transform.position).sqrMagnitude < unfoldDistance * unfoldDistance)
        {
            if (!isUnfolded) SetOpen(true);
        }
        else
        {
            if (isUnfolded) SetOpen(false);
        }
    }

    public void PlayClip()
    {
        if (!music.isPlaying)
        {
            // Without the cylinder, playback waits .45 seconds, while the cylinder is shown and
            // the fact saved below.
            if (hasCyl) music.Play();
            else music.PlayDelayed(.45f);
        }
        if (!isUnfolded) SetOpen(true);
        if (!hasCyl)
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factKey, true);
            hasCyl = true;
            cylinder.SetActive(true);
        }
    }

    void SetOpen(bool isOpen)
    {
        anim.SetBool("OPEN", isOpen);
        isUnfolded = isOpen;
    }
}
