using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A port for the airship. Enabled docks are listed so the ship can find one by id or by distance.
/// Its trigger offers itself as the docking target while the ship is inside.
/// </summary>
public class AirshipDock : MonoBehaviour
{
    public string id;
    public bool canManuallyDock = true;
    public GameObject indicator;

    private static List<AirshipDock> docks = new List<AirshipDock>();
    private static bool indicatorsShown;

    void OnEnable()
    {
        docks.Add(this);
        indicator.SetActive(indicatorsShown && canManuallyDock);
    }

    void OnDisable()
    {
        docks.Remove(this);
    }

    /// <summary>
    /// Indicators mark the docks the player can steer into, so they show only while flying.
    /// </summary>
    public static void ShowIndicators(bool show)
    {
        indicatorsShown = show;
        foreach (AirshipDock dock in docks)
        {
            dock.indicator.SetActive(show && dock.canManuallyDock);
        }
    }

    public static AirshipDock GetClosestDock(Vector3 position)
    {
        AirshipDock closest = null;
        float closestDistance = float.MaxValue;
        foreach (AirshipDock dock in docks)
        {
            float distance = (dock.transform.position - position).sqrMagnitude;
            if (distance < closestDistance)
            {
                closest = dock;
                closestDistance = distance;
            }
        }
        return closest;
    }

    public static AirshipDock GetDock(string dockId)
    {
        return docks.Find(dock => dock.id == dockId);
    }

    void OnTriggerEnter(Collider other)
    {
        AirshipController airship = other.GetComponentInParent<AirshipController>();
        if (airship != null)
        {
            airship.SetDockingTarget(airship.GetComponentInChildren<AirshipDockingPoint>().transform, this);
        }
    }

    void OnTriggerExit(Collider other)
    {
        AirshipController airship = other.GetComponentInParent<AirshipController>();
        if (airship != null)
        {
            airship.SetDockingTarget(null, null);
        }
    }
}
