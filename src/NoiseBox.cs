/*
 * Runs a box driven by two saved facts. When factToSave is true the box is finished and the
 * afterUse objects show; otherwise, until turnOnFact is true it also shows afterUse and listens
 * for fact changes, and once started it shows beforeUse and fires the RING trigger at random 3 to
 * 5 second intervals until Done is called.
 */
using UnityEngine;

public class NoiseBox : MonoBehaviour
{
    public GameObject[] beforeUse;
    public GameObject[] afterUse;
    public string factToSave;
    public string turnOnFact;
    public Animator anim;

    public void Update()
    {
        if (isStarted && !isDone)
        {
            // f starts at 0, so the first ring fires on the first started frame.
            f -= Time.deltaTime;
            if (f < 0)
            {
                anim.SetTrigger("RING");
                f = UnityEngine.Random.Range(3f, 5f);
            }
        }
    }

    private void Start()
    {
        bool _isDone;
        MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factToSave, out _isDone);
        isDone = _isDone;
        if (isDone)
        {
            SetActivation(true);
        }
        else
        {
            bool _isStarted;
            MonoSingleton<DelusionSave>.Instance.Facts.GetFact(turnOnFact, out _isStarted);
            isStarted = _isStarted;

            if (!isStarted)
            {
                MonoSingleton<DelusionSave>.Instance.OnFactChange += Callback_FactIsTrue;
                SetActivation(true);
            }
            else
            {
                SetActivation(false);
            }
        }
    }

    public void Done()
    {
        // Shows afterUse and saves the finish fact; ringing stops because Update checks isDone.
        Debug.Log("NoiseBox Set To Done: " + name);
        SetActivation(true);
        isDone = true;
        MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factToSave, true);
    }

    void SetActivation(bool b)
    {
        foreach (var item in beforeUse)
        {
            if (item != null)
            {
                item.SetActive(!b);
            }
        }
        foreach (var item in afterUse)
        {
            if (item != null)
            {
                item.SetActive(b);
            }
        }
    }

    public void Callback_FactIsTrue()
    {
        // The handler unsubscribes in either case: after Done it leaves at the next fact change,
        // otherwise once turnOnFact is true it starts the ringing.
        if (isDone)
        {
            MonoSingleton<DelusionSave>.Instance.OnFactChange -= Callback_FactIsTrue;
        }
        else
        {
            bool isItTrue;
            MonoSingleton<DelusionSave>.Instance.Facts.GetFact(turnOnFact, out isItTrue);
            if (isItTrue)
            {
                isStarted = true;
                SetActivation(false);
                MonoSingleton<DelusionSave>.Instance.OnFactChange -= Callback_FactIsTrue;
            }
        }
    }

    float f;
    bool isDone;
    bool isStarted;
}
