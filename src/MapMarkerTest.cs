/*
 * Holds a map marker string; its PlayerUse does nothing.
 */
using UnityEngine;

public class MapMarkerTest : MonoBehaviour
{
    // DEBUG
    public string mapMarker;

    public void PlayerUse()
    {
    }
}
