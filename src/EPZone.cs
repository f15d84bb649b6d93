/*
 * Shows or hides sets of objects when a layer, usually the player, overlaps any configured shape
 * around this object. Every frame CheckZone runs physics overlap tests and passes the result to
 * InTrigger, which either toggles the objects at once or, when an EPTransition sits on the same
 * GameObject, starts a coroutine that moves a progress value between 1 (out) and 0 (in) and feeds
 * it to the transition. Objects are switched on when a fade starts and off only when a fade-out
 * completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ZoneShape
{
    public ZoneShapeType type;

    public Vector3 center;
    public Vector3 size;
    public Vector3 rotation;
    public Vector3 sphere1Center;
    public Vector3 sphere2Center;
    public float radius;

    public ZoneShape()
    {
        center = Vector3.zero;
        rotation = Vector3.zero;
        size = new Vector3(10, 10, 10);
        sphere1Center = new Vector3(0, 0, 5);
        sphere2Center = new Vector3(0, 0, -5);
        radius = 5;
        type = ZoneShapeType.Box;
    }

    public void TestPrint()
    {
        Debug.Log("center=" + center + " size=" + size + " rotation=" + rotation + " sphere1Center=" + sphere1Center + " sphere2Center=" + sphere2Center + " type=" + type.ToString());
    }

    /// <summary>
    /// Offsets are added to pos without the object's rotation or scale, so shapes stay
    /// world-aligned; the box uses half of size as extents, and trigger colliders are ignored.
    /// </summary>
    public bool Check(Vector3 pos, LayerMask layer)
    {
        switch (type)
        {
            case ZoneShapeType.Box:
                return Physics.CheckBox(pos + center, size * .5f, Quaternion.Euler(rotation), layer, QueryTriggerInteraction.Ignore);

            case ZoneShapeType.Sphere:
                return Physics.CheckSphere(pos + center, radius, layer, QueryTriggerInteraction.Ignore);

            case ZoneShapeType.Capsule:
                return Physics.CheckCapsule(pos + sphere1Center, pos + sphere2Center, radius, layer, QueryTriggerInteraction.Ignore);

            default:
                return false;
        }
    }
}

public class EPZone : MonoBehaviour
{
    #region public
    public List<ZoneShape> shapes = new List<ZoneShape>();

    [Tooltip("The layer(s) to react to. In most use-cases, this layer should only include the player character")]
    public LayerMask layerToCheck = 256;

    [Tooltip("These GameObjects will be activated when the player is inside the pop area")]
    public GameObject[] objectsToActivate;

    [Tooltip("These GameObjects will be DEACTIVATED when the player is inside the pop area. Put low-LODs here. These objects and objectsToActivate will never be active at the same time. This array is not needed in most cases, but provided as an option.")]
    public GameObject[] objectsToDeactivate;
    #endregion


    private float transProg = 1;


    private EPTransition transition;

    private bool playerInside;
    private bool loopGoing;

    private Transform tr;

    private void Awake()
    {
        tr = transform;

        transition = GetComponent<EPTransition>();
        if (transition)
        {
            transition.Init();
        }
    }

    /// <summary>
    /// Passing false skips the unchanged-state test, so the state found on enable is acted on even
    /// if it matches the stored flag.
    /// </summary>
    private void OnEnable()
    {
        CheckZone(false);
    }

    private void OnDisable()
    {
        // Resets to outside; a fade in progress is snapped to fully out so the transition ends
        // closed.
        ActivateItems(false);
        playerInside = false;
        if (loopGoing)
        {
            transProg = 1;
            FadeOutComplete();
        }
    }

    private void Update()
    {
        CheckZone(true);
    }

    void CheckZone(bool cull)
    {
        // Shapes are tested in order and the first hit counts; an empty list reports outside.
        for (int i = 0; i < shapes.Count; i++)
        {
            if (shapes[i].Check(tr.position, layerToCheck))
            {
                InTrigger(true, cull);
                return;
            }
        }
        InTrigger(false, cull);
    }

    /// <summary>
    /// Null entries are skipped; the second array always gets the opposite state of the first.
    /// </summary>
    void ActivateItems(bool b)
    {
        foreach (var item in objectsToActivate)
        {
            if (item != null)
            {
                item.SetActive(b);
            }
        }
        foreach (var item in objectsToDeactivate)
        {
            if (item != null)
            {
                item.SetActive(!b);
            }
        }
    }

    public void InTrigger(bool b, bool cull)
    {
        // With cull set, unchanged state is ignored; a running loop reads playerInside each frame,
        // so flipping it mid-fade reverses direction instead of starting a second loop.
        if (cull && b == playerInside) return;
        playerInside = b;
        if (transition)
        {
            if (!loopGoing)
            {
                StartCoroutine(FadeLoop());
            }
        }
        else
        {
            ActivateItems(b);
        }
    }

    IEnumerator FadeLoop()
    {
        loopGoing = true;
        ActivateItems(true);
        transition.StartTransition();
        // Rates come from the times, e.g. fadeInTime .8 gives 1.25 per second, so a full fade-in
        // from 1 takes .8 seconds.
        float fadeInRate = 1 / transition.fadeInTime;
        float fadeOutRate = 1 / transition.fadeOutTime;

        while (loopGoing)
        {
            if (playerInside)
            {
                transProg -= fadeInRate * Time.deltaTime;
                // Fade-in completion ends the loop with the objects still active; a later exit
                // starts a fresh loop.
                if (transProg <= 0)
                {
                    FadeInComplete();
                }
            }
            else
            {
                transProg += fadeOutRate * Time.deltaTime;
                if (transProg >= 1)
                {
                    FadeOutComplete();
                    break;
                }
            }
            // Also reached on the frame fade-in completes, passing the snapped 0.
            transition.UpdateValue(transProg);
            yield return null;
        }
    }

    void FadeInComplete()
    {
        transProg = 0;
        loopGoing = false;
        transition.CompleteFadeIn();
    }

    void FadeOutComplete()
    {
        transProg = 1;
        transition.CompleteFadeOut();
        loopGoing = false;
        ActivateItems(false);
    }
}
