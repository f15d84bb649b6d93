/*
 * Drops an anchor straight down from anchorOrigin onto whatever lies below, stretches the use
 * trigger over the rope span, and reels the anchor back on request. DropAnchor measures the ground
 * first, waits for region loading to settle, then measures again. DoDropAnchor anchors only if
 * both readings agree. isAnchored is the shared state that AirshipAnchorBase reads before letting
 * the player warp down.
 */
using System.Collections;
using UnityEngine;

public class AirshipAnchor : UsableBase
{
    public Transform anchorOrigin, warpPoint, warpTarget;
    public BoxCollider useTrigger;
    public LineRenderer anchorLine;

    public bool isAnchored { get; private set; }

    /// <summary>
    /// Built from the Default, Terrain and RaycastLayer layers; CastAnchorRay and the debug ray use
    /// it.
    /// </summary>
    private int hitMask;
    /// <summary>
    /// Ground distance measured before loading, compared by DoDropAnchor against a second cast.
    /// </summary>
    private float preloadAnchorDistance;
    private bool hitPreload;
    /// <summary>
    /// Handle of the pending drop coroutine, so RetrieveAnchor can cancel a drop that has not
    /// landed yet.
    /// </summary>
    private Coroutine dropping;

    private void Awake()
    {
        hitMask = LayerMask.GetMask("Default", "Terrain", "RaycastLayer");
    }

    private void Update()
    {
        if(!isAnchored && Physics.Raycast(anchorOrigin.position, Vector3.down * 200, out var hit, 200, hitMask, QueryTriggerInteraction.Ignore))
        {
            Debug.DrawLine(anchorOrigin.position, hit.point);
        }
    }

    private IEnumerator DropAnchorAfterLoad()
    {
        // Measures before the wait, so terrain that appears or disappears while regions stream in
        // can be detected afterwards.
        hitPreload = CastAnchorRay(out var hit);
        if (hitPreload)
        {
            preloadAnchorDistance = hit.distance;
        }
        Debug.Log("ANCHOR: waiting for load end");
        // Waits half a second before polling, giving a region load started this frame time to
        // register.
        yield return new WaitForSeconds(0.5f);
        yield return new WaitUntil(() => !MonoSingleton<RegionSceneManager>.Instance.IsLoadingOrUnloading());
        Debug.Log("ANCHOR: dropping");
        if (dropping != null)
        {
            StopCoroutine(dropping);
            dropping = null;
        }
        DoDropAnchor();
    }

    public void DropAnchor()
    {
        dropping = StartCoroutine(DropAnchorAfterLoad());
    }

    private void DoDropAnchor()
    {
        if (CastAnchorRay(out var hit))
        {
            // The anchor is placed only when the two casts differ by less than 2 units. Example:
            // 50 before and 53 after gives 50 <= 51, so it returns unanchored. A difference of
            // exactly 2 also returns. With no preload hit, any hit is accepted.
            if(hitPreload)
            {
                if (preloadAnchorDistance <= hit.distance - 2 || preloadAnchorDistance >= hit.distance + 2)
                {
                    return;
                }
            }
            transform.position = hit.point;
            anchorLine.SetPosition(0, transform.localPosition);
            isAnchored = true;

            // Centres the use trigger on the rope's midpoint and sets its height to the vertical
            // drop, both converted into the trigger's local space. Example: origin at y 100 and
            // hit at y 40 give a centre at y 70 and a height of 60.
            Vector3 mId = (anchorOrigin.position + hit.point) * 0.5f;
            float mHeight = anchorOrigin.position.y - hit.point.y;
            useTrigger.center = useTrigger.transform.InverseTransformPoint(mId);
            Vector3 size = useTrigger.size;
            size.y = useTrigger.transform.InverseTransformVector(Vector3.up * mHeight).y;
            useTrigger.size = size;
        }
    }

    public void RetrieveAnchor()
    {
        // Cancels a drop still waiting on loading, so it cannot land after the anchor has been
        // raised.
        if (dropping != null)
        {
            StopCoroutine(dropping);
            dropping = null;
        }
        // Puts the anchor back at its origin and refreshes the line's first point to match.
        transform.position = anchorOrigin.position;
        anchorLine.SetPosition(0, transform.localPosition);
        isAnchored = false;
    }

    public override void PlayerUse()
    {
        MonoSingleton<DelusionManager>.Instance.RepositionPlayer(warpPoint);
    }

    private bool CastAnchorRay(out RaycastHit hit)
    {
        // Casts straight down for at most 200 units, ignoring trigger colliders.
        return Physics.Raycast(anchorOrigin.position, Vector3.down * 200, out hit, 200, hitMask, QueryTriggerInteraction.Ignore);
    }
}
