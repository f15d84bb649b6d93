/*
 * Tracks the player's position on a rectangular map once per second and hands it to the map UI as
 * two fractions. Start and OnEnable both begin a repeating CalculatePosition call one second out,
 * and OnDisable cancels it, so the icon only updates while this object is active.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.PostProcessing;

public class GetPlayerMapPos : MonoBehaviour
{
    public Vector3 playerPosWorld;
    public Vector3 playerPosLocal;
    public GameObject player;

    public GameObject North_MapBounds;
    public GameObject South_MapBounds;
    public GameObject West_MapBounds;
    public GameObject East_MapBounds;

    private float north_zDistance;
    private float south_zDistance;
    private float west_xDistance;
    private float east_xDistance;

    public float southPercentage;
    public float westPercentage;

    /// <summary>
    /// Set after Start; OnEnable also runs before Start on the first enable, so this keeps the
    /// repeat from being scheduled twice.
    /// </summary>
    private bool hasBeenInitialized;


    public void PosAsPercentage(Vector3 playerPos)
    {
        north_zDistance = Mathf.Abs((playerPos - North_MapBounds.transform.position).z);
        south_zDistance = Mathf.Abs((playerPos - South_MapBounds.transform.position).z);
        west_xDistance = Mathf.Abs((playerPos - West_MapBounds.transform.position).x);
        east_xDistance = Mathf.Abs((playerPos - East_MapBounds.transform.position).x);

        float zDivider = north_zDistance + south_zDistance;
        float xDivider = west_xDistance + east_xDistance;

        // Fraction of the span measured from the north bound, e.g. north z 100, south z -100 and
        // player z 50 give 50 / (50 + 150) = 0.25; the value is not clamped when the player is
        // outside the bounds.
        southPercentage = ( north_zDistance/ zDivider);
        westPercentage = (east_xDistance / xDivider);

        MonoSingleton<DelusionBooks>.Instance.mapUI.UpdatePlayerIcon(southPercentage, westPercentage);

    }

    // Start is called before the first frame update
    void Start()
    {
        GetPlayer();
        InvokeRepeating("CalculatePosition", 1f, 1f);
        hasBeenInitialized = true;
    }

    private void OnEnable()
    {
        if (hasBeenInitialized){
            GetPlayer();
            InvokeRepeating("CalculatePosition", 1f, 1f);
        }
    }

    private void OnDisable()
    {
        CancelInvoke();
    }

    void GetPlayer()
    {
		if (player == null)
		{
			player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false);
		}
    }

    void CalculatePosition()
    {
        if (player == null){
            GetPlayer();
        }

        playerPosWorld = player.transform.position;
        playerPosLocal = player.transform.InverseTransformPoint(this.transform.position);
        PosAsPercentage(player.transform.position);
    }

    void Update(){
    }
}
