using UnityEngine;

/// <summary>
/// Marks where the airship camera sits in first-person view; the cabin in use provides it.
/// </summary>
public class AirshipFirstPersonViewpoint : MonoBehaviour
{
}
