/*
 * Flashes the screen white and plays the teleport sound when a collider on the Invisible or
 * Illusion layer enters this trigger, then ignores further entries for ten seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IllusionDetection : MonoBehaviour
{
    private bool effectPaused;


    private void OnEnable()
    {
        // Disabling stops the pause coroutine midway, so the flag is reset here to keep it from
        // staying true.
        StopAllCoroutines();
        effectPaused = false;
    }


    // triggers illusion effect thingy
    private void OnTriggerEnter(Collider other)
    {
        // enter only one
        string name = LayerMask.LayerToName(other.gameObject.layer);
        
        if (name == "Invisible" || name == "Illusion")
            IllusionGet();
    }

    private void IllusionGet()
    {
        if (effectPaused)
            return;

        StartCoroutine(PauseEffect());
        MonoSingleton<DelusionGUI>.Instance.FlashWhiteScreen();
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(MonoSingleton<DelusionAudio>.Instance.spellTeleport);
    }

    private IEnumerator PauseEffect()
    {
        effectPaused = true;
        yield return new WaitForSeconds(10f);
        effectPaused = false;
    }
}
