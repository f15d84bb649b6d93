/*
 * Sets up an idle NPC's Animator. OnEnable writes the stance and pose parameters. Start randomizes
 * playback speed and, for standing characters only, begins rolling a random look trigger. OnEnable
 * runs before Start, so CalculatePose fetches the Animator itself when none is assigned.
 */
using UnityEngine;

public class UnionNPCPoseDecider : MonoBehaviour {

    public enum UnionCharPose
    {
        Slouching,
        Shady,
        Proud
    }
    public UnionCharPose unionPose;

    public enum UnionCharStance
    {
        Standing,
        Sitting,
        Lying
    }
    public UnionCharStance unionStance;

    [Tooltip("This will override and skip straight to the pose num in the AnimationController.")]
    public int poseOverride; //this will override and skip straight to the number. 

    [Tooltip("The animation speed is randomized slightly so that you won't see multiple characters playing the same animation in sync with eachother")]
    public float minAnimSpeed = 0.95f, maxAnimSpeed =1.05f;
    public Animator charAnim;
    // Use this for initialization
    void Start()
    {
        if (charAnim == null)
        {
            charAnim = GetComponent<Animator>();
        }
        
        charAnim.speed = Random.Range(minAnimSpeed, maxAnimSpeed);

        if (unionStance == UnionCharStance.Standing)
         {
            // Same rolling as SimpleAnimLookRandomiser with fixed values: after 5 seconds, every 2
            // seconds, about a 20% chance per roll.
            InvokeRepeating("CalculateLook", 5f, 2f);
        }
        
    }

    void OnEnable()
    {
        CalculatePose();
    }
    void CalculateLook()
    {
        if (Random.Range(0f,1f) > 0.8f)
        {
            charAnim.SetTrigger("look");
        }
    }
    void CalculatePose()
    {
        if (charAnim == null)
        {
            charAnim = GetComponent<Animator>();
        }

        if(charAnim == null)
        {
            Debug.LogError("[Error] the UnionPoseDecider is missing its Animator reference at path: "+JalvatixTools.GetPathAsString(transform));
            return;
        }

        // Stance becomes two booleans: Standing gives isStanding true and isLying false, Lying
        // gives false and true, and Sitting gives both false.
        charAnim.SetBool("activated", true);
        if(unionStance == UnionCharStance.Standing)
        {
            charAnim.SetBool("isStanding", true);

        }
        else
        {
            charAnim.SetBool("isStanding", false);

        }

        if(unionStance == UnionCharStance.Lying)
        {
            charAnim.SetBool("isLying", true);
        }
        else
        {
            charAnim.SetBool("isLying", false);
        }

        // Any positive override wins and skips the enum mapping. Zero or a negative value falls
        // through, so an override can't select pose 0, which Slouching already maps to.
        if (poseOverride > 0)
        {
            charAnim.SetInteger("pose", poseOverride);
            return;
        }

          if (unionPose == UnionCharPose.Slouching)
        {
            charAnim.SetInteger("pose", 0);
        }
        else if (unionPose == UnionCharPose.Shady)
        {
            charAnim.SetInteger("pose", 1);
        }
        else if (unionPose == UnionCharPose.Proud)
        {
            charAnim.SetInteger("pose", 2);
        }


    }
}
