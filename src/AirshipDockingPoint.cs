using UnityEngine;

/// <summary>
/// Marks the point of the airship that is brought onto a dock when it docks or warps.
/// </summary>
public class AirshipDockingPoint : MonoBehaviour
{
}
