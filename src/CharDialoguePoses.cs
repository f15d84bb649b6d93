/*
 * Lets other code move a character's animator into one of three poses, each with its own parameter
 * name and its own choice of trigger or bool. AdvanceToPose picks the name and type for the pose
 * number, and AnimationTrigger applies them to charAnim. If charAnim is left unassigned, Start
 * fills it from this object's Animator.
 */
using UnityEngine;

public class CharDialoguePoses : MonoBehaviour
{
    public Animator charAnim;
    public enum TriggerOrBool { Trigger, Bool };

    public TriggerOrBool trigType1;
    public TriggerOrBool trigType2;
    public TriggerOrBool trigType3;

    [Header("Pose 1 data")]
    public string pose1String = "pose1";
    [Header("Pose 2 data")]
    public string pose2String = "pose2";
    [Header("Pose 3 data")]
    public string pose3String = "pose3";

    private void Start()
    {
        if (charAnim == null)
        {
            charAnim = GetComponent<Animator>();
        }
    }

    public void AdvanceToPose(int poseInt, bool isTrue)
    {
        switch (poseInt)
        {
            case 2:
                AnimationTrigger(pose2String, trigType2, isTrue);
                break;
            case 3:
                AnimationTrigger(pose3String, trigType3, isTrue);
                break;
            // Any number other than 2 or 3, including 0 or a negative value, falls back to pose 1.
            default:
                AnimationTrigger(pose1String, trigType1, isTrue);
                break;
        }
    }

    void AnimationTrigger(string trigString, TriggerOrBool isTrigger, bool isTrue)
    {
        // For a trigger, isTrue is ignored; for a bool, it becomes the bool's value.
        if (isTrigger == TriggerOrBool.Trigger)
        {
            charAnim.SetTrigger(trigString);
        }
        else
        {
            if (isTrue == true)
            {
                charAnim.SetBool(trigString, true);
            }
            else if (isTrue == false)
            {
                charAnim.SetBool(trigString, false);
            }
        }
    }
}
