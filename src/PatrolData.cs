/*
 * Serializable patrol settings holding a layer mask, a pause flag and two numeric defaults.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class PatrolData
{
    public int viewLayerMask;
    public bool patrolPaused;
    public float walkMultiplier = 2.0f;
    public float patrolPauseTime = 3.0f;
}
