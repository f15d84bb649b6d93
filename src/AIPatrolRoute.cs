/*
 * Holds an Inspector-assigned array of waypoint transforms and has no behaviour.
 */
using UnityEngine;

public class AIPatrolRoute : MonoBehaviour
{
    public Transform[] waypoints;
}
