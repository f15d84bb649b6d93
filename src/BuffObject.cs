/*
 * Grants a timed skill buff through DelusionBuffs when the player uses the object, while an
 * animation plays and two object sets swap visibility. PlayerUse is ignored while isAnimating is
 * set. The flag is cleared only when the animator calls AnimationComplete, which also restores the
 * objects.
 */
using UnityEngine;

public class BuffObject : UsableBase {
    [Header("Buff Stats")]
    public SkillType skillType;
    public int skillBuffAmt = 10;
    public float skullBuffTimer = 600;
    bool isAnimating;

    [Header("Super Buff (doubles buff values)")]
    public bool boostBuff;
    public string boostOnFactTrue;

    [Header("Game Assets")]
    public Animator buffObjAnim;
    public GameObject[] onDuringAnim;
    public GameObject[] offDuringAnim;
    public AudioSource audioSource;

    public override void OnStart() {
        base.OnStart();
    }

    public override void PlayerUse() {
        base.PlayerUse();
        // Blocks repeat use until AnimationComplete clears isAnimating; a direct call to
        // ActivateObject skips this check.
        if(!isAnimating)
            ActivateObject();
    }
    public override void ActivateObject() {
        base.ActivateObject();
        StartAnim();
        CalculateBuff();
    }

    void StartAnim() {
        ToggleArraysRoot(true);
        if(buffObjAnim != null)
            buffObjAnim.SetTrigger("active");
        audioSource.Play();
        isAnimating = true;
    }

    void CalculateBuff() {
        bool _superBoostFact = boostBuff;
        // The fact can only raise the buff. A boostBuff that is already true stays true, and a
        // missing or false fact leaves it unchanged.
        if(DelusionSave.Instance.Facts.GetFact(boostOnFactTrue, out bool _factValue)) {
            if(_factValue) {
                _superBoostFact = true;
            }
        }

        if(_superBoostFact) {
            // Boosted: the amount doubles and the duration triples, so the defaults of 10 and 600
            // become 20 for 1800.
            ApplyBuff(2, 3);
        } else {
            ApplyBuff(1, 1);
        }
    }

    void ApplyBuff(float amtMultiplier, float timeMultiplier) {
        float _amt = skillBuffAmt * amtMultiplier;
        float _dur = skullBuffTimer * timeMultiplier;            //in case we want to make the buff amt/time larger with items or charm
        DelusionBuffs.Instance.buffData.AddGenericSkillBuff(skillType, (int)_amt, _dur, true);
    }

    //called from buffObjAnim
    public void AnimationComplete() {
        EndAnim();
    }

    void EndAnim() {
        ToggleArraysRoot(false);
        isAnimating = false;
    }

    void ToggleArraysRoot(bool animPlaying) {
        ToggleGameObjects(onDuringAnim, animPlaying);
        ToggleGameObjects(offDuringAnim, !animPlaying);
    }

    void ToggleGameObjects(GameObject[] array, bool isOn) {
        // Every element must be assigned, because each one is switched without a null check.
        foreach(GameObject go in array)
            go.SetActive(isOn);
    }
}
