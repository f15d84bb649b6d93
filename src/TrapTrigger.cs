/*
 * Passes the player's entry into this box trigger to the assigned Trap, which decides whether it
 * actually fires.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TrapTrigger : MonoBehaviour
{
    public BoxCollider col;
    public Trap trapScript;

    private void Start()
    {
        col = GetComponent<BoxCollider>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player")) {
            TriggerTrapScript();
        }
    }

    private void TriggerTrapScript()
    {
        // If trapScript is unassigned, entering the trigger does nothing.
        if (trapScript != null)
        {
            trapScript.TriggerTrap();
        }
    }

}
