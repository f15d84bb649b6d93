/*
 * Reports when a region-trigger collider enters or leaves this landmark zone, passing its tag and
 * landmark flag to the region manager, and shows a nearby-landmark note if the tag is not yet in
 * the stats' map list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem;
using Steamworks;


public class RegionMapLandmark : MonoBehaviour
{
    public string mapLandmarkTag;
    public bool isLandmark;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("RegionTrigger")){
            MonoSingleton<DelusionRegions>.Instance.EnterMapLandmark(mapLandmarkTag, isLandmark);

            if (! MonoSingleton<DelusionStats>.Instance.CheckMapList(mapLandmarkTag)){
                MonoSingleton<DelusionNote>.Instance.StartSimpleNote("IconMap", "NOTE_LANDMARK_NEAR", false);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("RegionTrigger")){
            MonoSingleton<DelusionRegions>.Instance.ExitMapLandmark(mapLandmarkTag);
        }
    }
}
