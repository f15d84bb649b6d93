/*
 * Unity component whose public Activate method has an empty body.
 */
using UnityEngine;

public class SetCharWorldState : MonoBehaviour
{
    public void Activate() {
    }
}
