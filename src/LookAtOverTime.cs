/*
 * Unity component exposing a target transform and speed in the Inspector.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class LookAtOverTime : MonoBehaviour
{
    public Transform target;
    private float step;
    public float speed=1f;

}
