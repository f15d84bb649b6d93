/*
 * On player use, forces the linked TundraSnow to this trigger's level.
 */
using UnityEngine;

public class TundraSnowTrigger : MonoBehaviour
{
    public TundraSnow.SnowLevel snowLevel;
    public TundraSnow snowScript;

    public void PlayerUse()
    {
        snowScript.ChangeSnowLevel(snowLevel);
    }
}
