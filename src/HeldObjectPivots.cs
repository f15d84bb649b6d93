using System.Collections;
using UnityEngine;

/// <summary>
/// Named bones on a character model that held objects (a potion) are attached to.
/// </summary>
public class HeldObjectPivots : MonoBehaviour
{
    public enum Pivot { Belt, LeftHand }

    public Transform belt;
    public Transform leftHand;
    [Tooltip("Seconds a non-instant attach takes to move the object onto its pivot.")]
    public float blendTime = 0.15f;

    /// <summary>
    /// Parents obj to the pivot and puts it on the pivot's pose, at once or, during an animation,
    /// blended over blendTime so it does not pop.
    /// </summary>
    public void Attach(Transform obj, Pivot pivot, bool instant = true)
    {
        obj.SetParent(pivot == Pivot.Belt ? belt : leftHand, true);
        StopAllCoroutines();
        if (instant)
        {
            obj.localPosition = Vector3.zero;
            obj.localRotation = Quaternion.identity;
        }
        else
        {
            StartCoroutine(BlendToPivot(obj));
        }
    }

    IEnumerator BlendToPivot(Transform obj)
    {
        Vector3 startPos = obj.localPosition;
        Quaternion startRot = obj.localRotation;
        for (float t = 0f; t < blendTime; t += Time.deltaTime)
        {
            obj.localPosition = Vector3.Lerp(startPos, Vector3.zero, t / blendTime);
            obj.localRotation = Quaternion.Slerp(startRot, Quaternion.identity, t / blendTime);
            yield return null;
        }
        obj.localPosition = Vector3.zero;
        obj.localRotation = Quaternion.identity;
    }
}
