/*
 * Each frame, compares the shared static flag with the state last applied and, only when they
 * differ, switches the skybox mode and swaps which of the "Invisible" and "Illusion" layers the
 * camera draws.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class TruthVisualEffect : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance follows one flag on its next Update.
    /// </summary>
    public static bool active = false;
    bool isOn = false;

    Camera cam;
    private void Start()
    {
        cam = GetComponent<Camera>();
    }

    private void Update()
    {
        if(active && !isOn)
        {
            MonoSingleton<DelusionDayNight>.Instance.SkyboxTruth(true);
            // OR sets the layer's bit to show it; AND with the complement clears the other's, e.g.
            // layer 8 is bit value 256.
            cam.cullingMask |= (1 << LayerMask.NameToLayer("Invisible"));
            cam.cullingMask &= ~(1 << LayerMask.NameToLayer("Illusion"));
            isOn = true;
        }
        else if(!active && isOn)
        {
            MonoSingleton<DelusionDayNight>.Instance.SkyboxTruth(false);
            cam.cullingMask |= (1 << LayerMask.NameToLayer("Illusion"));
            cam.cullingMask &= ~(1 << LayerMask.NameToLayer("Invisible"));
            isOn = false;
        }
    }
}
