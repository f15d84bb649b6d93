/*
 * Forwards the player's entry into and exit from this trigger collider to the AtmosphereAudio
 * singleton as the configured atmosphere type, ignoring colliders not tagged Player.
 */
using UnityEngine;

public class AtmosphereAudioTrigger : MonoBehaviour
{
    public AtmosphereType sound;

    public void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        AtmosphereAudio.instance.EnterZone(sound);
    }

    public void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        AtmosphereAudio.instance.ExitZone(sound);
    }
}
