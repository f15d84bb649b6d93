using UnityEngine;

/// <summary>
/// Marks where a part of the airship model carries the anchor (hull), the save crystal or the
/// wheel (cabin).
/// </summary>
public class AirshipPartPivot : MonoBehaviour
{
    public enum Type
    {
        Anchor,
        SaveCrystal,
        Wheel
    }

    public Type type;
}
