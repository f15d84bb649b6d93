/*
 * Turns this object each frame toward the target at its own height, so it only yaws.
 */
using UnityEngine;


public class LookAtScript : MonoBehaviour
{
    public Transform target;

    private void Update()
    {
        if (target == null) return;

        var targetPos = new Vector3(target.position.x, transform.position.y, target.position.z);
        transform.LookAt(targetPos);
    }
}
