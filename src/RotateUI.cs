/*
 * Spins the object one degree around its local Y axis every frame.
 */
using UnityEngine;


public class RotateUI : MonoBehaviour
{
    private void Update()
    {
        gameObject.transform.Rotate(0f, 1f, 0f);
    }
}
