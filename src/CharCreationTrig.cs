/*
 * Calls StartCharCreation on the DelusionBooks singleton when a collider tagged Player enters this
 * trigger, and again when it leaves.
 */
using UnityEngine;

public class CharCreationTrig : MonoBehaviour {
    private void OnTriggerEnter(Collider other) 
    {
        if (other.tag == "Player") {
            MonoSingleton<DelusionBooks>.Instance.StartCharCreation();
        }
    }

    private void OnTriggerExit(Collider other) 
    {
        if (other.tag == "Player") {
            MonoSingleton<DelusionBooks>.Instance.StartCharCreation();
        }

    }
}
