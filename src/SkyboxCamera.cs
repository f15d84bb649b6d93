/*
 * Keeps a scaled-down skybox camera in step with the view camera each LateUpdate. It copies the
 * rotation, sets the scenery camera's field of view to match, and uses the world position divided
 * by skyboxScale as its own local position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem;
using Steamworks;


public class SkyboxCamera : MonoBehaviour
{
    public Transform playerCamera;
    public Camera playerCameraCam;
    public float skyboxScale;

    public Camera airshipCamera;
    public Camera sceneryCamera;


    // Start is called before the first frame update
    void Start()
    {
        GetPlayerCamera();
    }

    public void GetPlayerCamera()
    {
        if (playerCamera == null){
            playerCamera = MonoSingleton<DelusionManager>.Instance.GetPlayer(true).transform;
        }
        playerCameraCam = playerCamera.GetComponent<Camera>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // The airship camera is followed when one is assigned and the player is in the airship
        // state; otherwise the player camera is followed.
        if (airshipCamera != null && MonoSingleton<DelusionPlayerActions>.Instance.playerState == DelusionPlayerActions.PlayerState.Airship)
        {
                transform.rotation = airshipCamera.transform.rotation;
                // E.g. a camera at (100, 20, -50) with skyboxScale 10 puts this at (10, 2, -5).
                transform.localPosition = airshipCamera.transform.position / skyboxScale;
                sceneryCamera.fieldOfView = airshipCamera.fieldOfView;
        }
        else if (playerCamera != null)
        {
            transform.rotation = playerCamera.transform.rotation;
            transform.localPosition = playerCamera.transform.position / skyboxScale;
            sceneryCamera.fieldOfView = playerCameraCam.fieldOfView;
        }
        else{
            // With no camera yet, fetch it now and follow it from the next frame.
            GetPlayerCamera();
        }
	}
}
