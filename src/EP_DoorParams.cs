/*
 * Describes one door that opens by rotating, sliding or scaling. Init captures the door's current
 * pose as closed and derives the open pose, so it must run while the door is closed and before
 * UpdateTr, which maps a progress where 1 is closed and 0 is open through the curve.
 */
using UnityEngine;

[System.Serializable]
public class EP_DoorParams
{
    [Tooltip("reference to the transform component of the door")]
    public Transform doorTransform;

    [Tooltip("whether to rotate, slide, or scale the door. Rotating can be used for conventional doors. Sliding can be used for automatic doors. Scaling can be used for curtains")]
    public TransformType openType;

    [Tooltip("how far to open the door. represents the position/rotation/scale that will be added to the door's starting position/rotation/scale. Rotations are in degrees")]
    public Vector3 openAmount;

    [Tooltip("animation curve for this door")]
    public AnimationCurve openCurve;

    private Vector3
        closedV3,
        openV3;

    private Quaternion
        closedQ,
        openQ;

    public void Init()
    {
        if (!doorTransform)
        {
            Debug.LogError("EasyPop: a door-transition is missing a reference to the Transform of the door. Assign a refence in the inspector");
        }

        if (openAmount == Vector3.zero)
        {
            Debug.LogError("EasyPop: a door-transition has a door with a movement distance of zero, meaning it effectively does nothing. Set the 'openAmount' Vector3 variable in the inspector ;^) ");
        }

        switch (openType)
        {
            case TransformType.Rotation:
                closedQ = doorTransform.rotation;
                // The Euler offset is applied after the closed rotation, so the door turns about
                // its own axes.
                openQ = closedQ * Quaternion.Euler(openAmount);
                break;
            case TransformType.Position:
                closedV3 = doorTransform.position;
                // TransformPoint treats openAmount as local, so the door's rotation and scale
                // shape the slide.
                openV3 = doorTransform.TransformPoint(openAmount);
                break;
            case TransformType.Scale:
                closedV3 = doorTransform.localScale;
                openV3 = closedV3 + openAmount;
                break;
        }
    }

    public void UpdateTr(float f)
    {
        // Progress is inverted before the curve: with a linear curve, f .25 evaluates at .75 and
        // puts the door 75% open; unclamped lerps let curve values outside 0 to 1 overshoot.
        f = openCurve.Evaluate(1 - f);
        switch (openType)
        {
            case TransformType.Rotation:
                doorTransform.rotation = Quaternion.LerpUnclamped(closedQ, openQ, f);
                break;
            case TransformType.Position:
                doorTransform.position = Vector3.LerpUnclamped(closedV3, openV3, f);
                break;
            case TransformType.Scale:
                doorTransform.localScale = Vector3.LerpUnclamped(closedV3, openV3, f);
                break;
        }
    }
}
