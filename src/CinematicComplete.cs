/*
 * When the animator state exits, this ends the boot cinematic through DelusionCinematics. The
 * StartupLogos case and the default make the same call, so cinematicType does not change what
 * happens.
 */
using UnityEngine;

public class CinematicComplete : StateMachineBehaviour
{
    public enum CinematicType
    {
        DefaultCinematic,
        StartupLogos
    };

    public CinematicType cinematicType;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (cinematicType)
        {
            case CinematicType.StartupLogos:
                DelusionCinematics.Instance.EndBootCinematic();
                break;
            default:
                DelusionCinematics.Instance.EndBootCinematic();
                break;
        }
    }
}
