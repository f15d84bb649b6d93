/*
 * A bridge that opens either when a save fact becomes true or through a direct UnlockBridge call
 * whose opened flag is saved. In fact mode the fact itself is the saved state, so CaptureState and
 * RestoreState do nothing. In the other mode CalculateBridge applies the saved flag after a load,
 * snapping the bridge open.
 */
using UnityEngine;

public class Gatebridge : MonoBehaviour, ISaveable
{
    [HideInInspector] public SaveData saveData = new SaveData();
    public Animator bridgeAnim;
    public AudioSource bridgeAudio;
    public GameObject blockingCLIP;
    [Tooltip("if true, this gatebridge will unlock by fact. if false, it will unlock the original way, using a transaction")]
    public bool useFact = false;
    public string factKey = "";

    private void OnEnable()
    {
        if (useFact)
        {
            bool b = false;
            // An already true fact snaps the bridge open with the instant trigger, without sound.
            DelusionSave.Instance.Facts.GetFact(factKey, out b);

            if (b)
            {
                bridgeAnim.SetTrigger("instant");
                blockingCLIP.SetActive(false);
            }


            // Added on every enable and removed in OnDisable, keeping the pair balanced.
            DelusionSave.Instance.OnFactChange += Callback_FactIsTrue;
        }
    }

    private void OnDisable()
    {
        if (useFact && Application.isPlaying)
        {
            if (DelusionSave.Instance != null)
                DelusionSave.Instance.OnFactChange -= Callback_FactIsTrue;
        }
    }

    public void Callback_FactIsTrue()
    {
        // set this for any FactChange, because why not?
        bool b = false;
        // Rechecks the fact on every fact change, so UnlockBridge may run again on later changes
        // while the fact stays true.
        DelusionSave.Instance.Facts.GetFact(factKey, out b);

        if (b)
        {
            UnlockBridge();
        }
    }

    public void UnlockBridge()
    {
        // Only transaction mode records the opening in saveData.
        if (!useFact)
            saveData.ToggleActivate(true);

        bridgeAnim.SetBool("open", true);
        bridgeAudio.Play();
        blockingCLIP.SetActive(false);
    }

    public void CalculateBridge()
    {
        if (useFact)
            return;

        if (saveData.IsActive())
        {
            bridgeAnim.SetTrigger("instant");
            blockingCLIP.SetActive(false);
        }
    }

    object ISaveable.CaptureState()
    {
        // if we're triggering OnFactChange
        if (useFact)
            return null;

        if (saveData == null)
            return null;

        if (!saveData.CheckDefaultChanged())
            return null;

        return saveData;
    }

    void ISaveable.RestoreState(object state)
    {
        if (useFact)
            return;

        if (state is SaveData)
            saveData = (SaveData)state;

        CalculateBridge();
    }
}
