/*
 * Keeps something sealed behind a charm check keyed by factKey. While the fact is false the device
 * stays sealed and unfolds as the player comes near. Using it starts a charm challenge only if the
 * player's charm skill reaches charmRequired. ActivateObject then sets the fact, unseals the
 * device and clears its tag. With recheckFactOnStartOnly off, a fact-change subscription unseals
 * it as soon as the fact becomes true elsewhere.
 */
using UnityEngine;

[RequireComponent(typeof(SFXPool))]
public class CharmTrigger : UsableBase {
    [Header("  ~☻☼☻~  Info")]
    [Tooltip("key to save/ load from. Doors unlock by checking the identical key")]
    public string factKey;
    [Tooltip("if true, will only check the fact on load.\nOnly needs to be disabled if there is some separate way to set this fact (e.g. an alternate way to open the door)")]
    public bool recheckFactOnStartOnly = true;
    [Tooltip("point to focus the camera on when using.")]
    public Transform lookTarget;

    [Header("  ~♥♥♥~  STATS")]
    [Tooltip("Charm stat must be >= this to succeed.\nNote: values over 50 are not possible without charm-enhancing gear.")]
    public int charmRequired = 25;

    [Header("  ~★☆★~  VFX")]
    [Tooltip("when the player is at least this close, the device will visually unfold\nChecks distance ~once per second, so should be a little extra large to compensate for this.")]
    public float unfoldDistance = 15;

    [Header("  ~♪♫♪~  SFX")]
    public AudioClip sfxFoldOut;
    public float volFoldOut = 0.5f;
    public AudioClip sfxFoldIn;
    public float volFoldIn = 0.5f;
    public AudioClip sfxSuccess;
    public float volSuccess = 0.5f;


    Animator anim;
    SFXPool sfx;
    bool isSealed, isUnfolded;
    float distCheckTimer, unfoldDistSqr;
    const float distCheckRate = 0.8f;

    public override void OnStart() {
        base.OnStart();
        anim = GetComponent<Animator>();
        sfx = GetComponent<SFXPool>();
        // Squared once so that CheckDist can compare sqrMagnitude without a square root; the
        // default of 15 gives 225.
        unfoldDistSqr = unfoldDistance * unfoldDistance;
        // The first check lands between 0.8 and 1.6 seconds, so many of these devices don't all
        // check on the same frame.
        distCheckTimer = distCheckRate + distCheckRate * Random.value;         // add a little jitter

        //check fact
        DelusionSave.Instance.Facts.GetFact(factKey, out bool factIsTrue);
        if(factIsTrue) {
            isSealed = false;
            anim.SetBool("canOpen", false);
            gameObject.tag = "Untagged";
        } else {
            isSealed = true;
            anim.SetBool("canOpen", true);
            // Only a sealed device with rechecking enabled subscribes, and the handler
            // unsubscribes itself once the fact reads true.
            if(!recheckFactOnStartOnly) {
                DelusionSave.Instance.OnFactChange += Callback_FactIsTrue;
            }
        }
    }

    public void OnDestroy() {
        if(!recheckFactOnStartOnly && DelusionSave.instance != null) {
            DelusionSave.Instance.OnFactChange -= Callback_FactIsTrue;
        }
    }
    public void Callback_FactIsTrue() {
        DelusionSave.Instance.Facts.GetFact(factKey, out bool t);
        if(t) {
            isSealed = false;
            anim.SetBool("canOpen", false);
            gameObject.tag = "Untagged";
            DelusionSave.Instance.OnFactChange -= Callback_FactIsTrue;
        }
    }

    public override void PlayerUse() {
        base.PlayerUse();
        // Already open: use does nothing, so there is no note and no challenge.
        if(!isSealed)
            return;
        if(CheckStats())
            StartChallenge();
        else {
            // The failure note joins two localized pieces around the required number, separated by
            // spaces; for example, 25 appears between the first and second text.
            string noteText = DelusionTextFiles.Instance.GetText("NOTE_DOORMAN_FAIL1") + " " + charmRequired + " " + DelusionTextFiles.Instance.GetText("NOTE_DOORMAN_FAIL2");
            DelusionNote.Instance.StartNewNote(DelusionItemDatabase.Instance.ReturnSprite("IconPersona"), noteText, false);
        }
    }
    void StartChallenge() {
        // The forced look is applied only if the charm challenge actually started.
        if(DelusionPlayerActions.Instance.StartCharm(this)) {
            DelusionManager.Instance.PlayerForcedLook(lookTarget);
        }
    }
    bool CheckStats() {
        return (DelusionStats.Instance.GetCharmSkill() >= charmRequired) ? true : false;
    }

    public override void ActivateObject() {
        base.ActivateObject();
        // Releases the look set in StartChallenge before the fact is saved.
        DelusionManager.Instance.CancelPlayerForcedLook();
        DelusionSave.Instance.Facts.SetFact(factKey, true);
        isSealed = false;
        anim.SetBool("canOpen", false);
        gameObject.tag = "Untagged";
        sfx.Play(sfxSuccess, volSuccess);
    }

    private void Update() {
        // Distance checks stop once the device is unsealed, so it keeps its last folded or
        // unfolded state.
        if(isSealed) {
            distCheckTimer -= Time.deltaTime;
            if(distCheckTimer < 0) {
                distCheckTimer = distCheckRate;
                CheckDist();
            }
        }
    }
    void CheckDist() {
        // Squared comparison: with unfoldDistance 15, a player 14 units away gives 196, which is
        // below 225, so the device unfolds.
        if((transform.position - PlayerMove.instance.transform.position).sqrMagnitude < unfoldDistSqr) {
            // Sounds and animator changes fire only on transitions, not on every check.
            if(!isUnfolded) {
                sfx.Play(sfxFoldOut, volFoldOut);
                anim.SetBool("near", true);
                isUnfolded = true;
            }
        } else {
            if(isUnfolded) {
                sfx.Play(sfxFoldIn, volFoldIn);
                anim.SetBool("near", false);
                isUnfolded = false;
            }
        }
    }
}
