using UnityEngine;

/// <summary>
/// Pushes one parameter order to a group of animators every time the object starts or is
/// re-enabled.
/// </summary>
public class AnimSetParamsOnStart : MonoBehaviour
{
    /// <summary>
    /// This is a very useful script for giving one animator order to a group of additional animators. Useful for turning on fire fx 
    /// when a torch object is turned on, then fx are individually handled by a separet animator
    /// </summary>
    /// 
    public Animator[] animatorsToSet;
    public enum BoolOrTrigger { Bool, Trigger, Int}
    public BoolOrTrigger boolOrTrigger;
    public string animParamName;
    public int intToSet;

    [Header("This will set an additional bool to true if not empty")]
    public string additionalBoolName;

    private void Awake()
    {
        // Falls back to this object's own Animator only when the array is empty; if there is none
        // the array stays empty and nothing is set.
        if (animatorsToSet.Length == 0)
        {
            Animator anim = GetComponent<Animator>();

            if (anim)
            {
                animatorsToSet = new Animator[] { anim };
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Start and OnEnable both fire on first activation, so the parameter is set twice then; a
        // trigger is queued twice.
        TriggerAnim();
    }

    private void OnEnable()
    {
        TriggerAnim();
    }

    void TriggerAnim()
    {
        // A null array is skipped here, but Awake reads Length first, so a null array would
        // already fail there.
        if (animatorsToSet == null)
        {
            return;
        }

        if (boolOrTrigger == BoolOrTrigger.Bool)
        {
            foreach (Animator animator in animatorsToSet)
            {
                animator.SetBool(animParamName, true);
            }
        }
        else if (boolOrTrigger == BoolOrTrigger.Int)
        {
            foreach (Animator animator in animatorsToSet)
            {
                animator.SetInteger(animParamName, intToSet);
            }
        }
        else if (boolOrTrigger == BoolOrTrigger.Trigger)
        {

            foreach (Animator animator in animatorsToSet)
            {
                animator.SetTrigger(animParamName);
            }
        }

        // The extra bool is set after the main parameter for every mode, and only when the name is
        // not empty.
        if (!string.IsNullOrEmpty(additionalBoolName))
        {
            foreach (Animator animator in animatorsToSet)
            {
                animator.SetBool(additionalBoolName, true);
            }
        }
    }
}
