/*
 * Warps the player down to the anchored anchor, or shows a note if the anchor is still raised. The
 * landing spot is probed 1.25 units ahead of the anchor along this object's forward. If that probe
 * hits a wall or terrain, the player lands at the hit point instead.
 */
using UnityEngine;

public class AirshipAnchorBase : UsableBase
{
    public AirshipAnchor anchor;

    private int hitMask;

    private void Awake()
    {
        hitMask = LayerMask.GetMask("Default", "Terrain") ;
    }

    public override void PlayerUse()
    {
        if (anchor.isAnchored)
        {
            // Starts 0.15 above the anchor so the probe does not graze the ground it rests on.
            Vector3 pos = anchor.transform.position + Vector3.up * 0.15f;
            if (Physics.Raycast(pos, transform.forward * 1.25f, out var rayHit, 1.25f, hitMask, QueryTriggerInteraction.Ignore))
            {
                pos = rayHit.point;
            }
            else
            {
                pos += transform.forward * 1.25f;
            }
            // Lifts the spot by 0.5. Example: anchor at (0, 40, 0), forward +z, no hit gives (0,
            // 40.15, 1.25), and after the lift (0, 40.65, 1.25).
            anchor.warpTarget.position = pos + Vector3.up * 0.5f;
            MonoSingleton<DelusionManager>.Instance.RepositionPlayer(anchor.warpTarget);
        }
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartSimpleNote("EmblemLock", "AIRSHIP_ANCHOR_UP", false);
        }
    }
}
