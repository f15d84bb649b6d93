/*
 * Flies a player-driven airship rigidbody through four states: Docked (kinematic), Docking (an
 * eased move onto a dock), Flying (input turned into forces, torques and a follow camera) and
 * Stabilizing (levelling the pitch before the player can leave). Use hands the cameras and ship
 * input handlers to the ship. StopUsing hands them back, but while the pitch is more than 1.5
 * degrees off level it only enters Stabilizing, and FixedUpdate calls it again once the nose
 * settles. Update samples input every frame into fields that FixedUpdate turns into physics.
 * SaveData keeps a dock id and part names, from which stats and the visible model are rebuilt and
 * the ship is placed at its dock.
 */
using System.Collections.Generic;
using UnityEngine;

public class AirshipController : MonoBehaviour, ISaveable {
    [System.Serializable]
    public class PartModel {
        public string partName;
        public GameObject partObject;
        public GameObject[] masked;
    }

    /// <summary>
    /// Used as the rigidbody mass and also scales the uniform inertia tensor in ResetInertiaTensor.
    /// </summary>
    public float constantMass = 1000f;
    /// <summary>
    /// The base powers are scaled by the stats each physics step; with the default stats 30 and 50,
    /// acceleration is (30+50)*7/100 = 5.6, ascend is 50*3/100 = 1.5 and rotation is (20+50)*20/100
    /// = 14.
    /// </summary>
    public float accelerationPower = 7f;
    public float ascendPower = 3f;
    public float rotationSpeed = 20f;
    public float velocityDecay = 0.7f;
    /// <summary>
    /// Multiplies the pitch error into a levelling torque; Stabilizing uses three times this value.
    /// </summary>
    public float noseCorrection = 20f;
    /// <summary>
    /// Visual roll of the model per unit of yaw rate; rollSpeed is the per-second lerp factor that
    /// eases toward it.
    /// </summary>
    public float turningTilt = 4f;
    public float rollSpeed = 0.6f;
    /// <summary>
    /// Seconds Stabilizing may run before the state falls back to Flying with the player still
    /// aboard.
    /// </summary>
    public float maxStabilizationTime = 2f;
    public float dockingSpringConstant = 10f;
    /// <summary>
    /// A dock farther than this from the ship on exit is not stored as the ship's dock.
    /// </summary>
    public float dockRememberDistance = 150f;
    public float cameraSpeed = 3f;

    public Camera airshipCam;
    public SkyboxCamera skyboxCam;
    public AirshipAnchor anchor;
    /// <summary>
    /// When true, boarding saves once and then blocks region loading and saving until the player
    /// leaves.
    /// </summary>
    public bool ignoreRegions = true;
    public Transform modelRoot;

    [Range(0, 1)]
    float cameraZoom = 0.5f;
    float minCameraOffsetMult = 0.5f;
    float maxCameraOffsetMult = 1.7f;
    /// <summary>
    /// Camera offset expressed in the frame of the camera's flat look direction, scaled by the zoom
    /// multiplier while flying.
    /// </summary>
    public Vector3 defaultCamOffset;
    /// <summary>
    /// Found in AssembleShipModel; while null, first-person view cannot be entered.
    /// </summary>
    Transform firstPersonCameraAnchor;

    Quaternion defaultCamRotation;

    /// <summary>
    /// Recomputed from the stats at every Flying physics step, so stat changes apply at once.
    /// </summary>
    private float finalAccelerationPower;
    private float finalRotationSpeed;
    private float finalAscendPower;

    /// <summary>
    /// The input fields below are written in Update and read in FixedUpdate only while Flying.
    /// </summary>
    private float acceleration;
    private float angularVelocity;
    private Vector3 camPositionTarget;
    private Vector3 camLookTarget;
    bool firstPerson = false;
    /// <summary>
    /// Already scaled by frame time; clamped to ±90 degrees where it turns the camera look target.
    /// </summary>
    private float manualRotationVelocity;
    /// <summary>
    /// Eases toward 10 while look input is present and toward 0 otherwise; it speeds up camera
    /// turning and stops throttle from pulling the camera behind the ship.
    /// </summary>
    private float manualRotationInfluence;
    private float tilt;
    private float ascend;
    private float stabilizationTimer;

    private Rigidbody body;
    /// <summary>
    /// Both are set by SetDockingTarget and must be non-null for AttemptDock to start docking.
    /// </summary>
    private Transform dockingPoint;
    private Transform dockingTarget;
    Transform oldCameraParent;
    /// <summary>
    /// Rest rotation of the model root; the visual roll is composed onto it, and StopUsing restores
    /// it.
    /// </summary>
    Quaternion baseModelRot;

    /// <summary>
    /// Outside forceSphereRadius from this center a spring force pulls the ship back; the center
    /// object is active only while flying.
    /// </summary>
    public Transform forceSphereCenter;
    public float forceSphereRadius = 700;
    public float forceSphereSpring = 10f;

    public float speedStat;
    public float handlingStat;

    public Transform wheelTrigger;
    public Transform savePoint;

    [HideInInspector]
    public SaveData data = new SaveData();

    public enum AirshipState {
        Docked, Flying, Docking, Stabilizing
    }

    [HideInInspector]
    public AirshipState state;

    /// <summary>
    /// Set after the first placement at the dock in RestoreState, so later restores do not move the
    /// ship.
    /// </summary>
    private bool hasBeenWarped;

    private Vector3 inertia;

    [System.Serializable, HideInInspector]
    public class SaveData {
        public string dockId;
        public string currentHull;
        public string currentSails;
        public string currentCabin;
        /// <summary>
        /// False until the first restore, which then places the ship at the dock nearest the
        /// player.
        /// </summary>
        public bool hasEverAppeared = false;
    }

    /// <summary>
    /// Caches the rigidbody, the camera's parent and the model's rest rotation; playerCam is
    /// fetched only when a DelusionManager instance exists.
    /// </summary>
    void Awake() {
        body = GetComponent<Rigidbody>();

        Debug.Log(defaultCamOffset);

        defaultCamRotation = airshipCam.transform.rotation;
        camPositionTarget = transform.position;
        camLookTarget = transform.forward;

        oldCameraParent = airshipCam.transform.parent;

        baseModelRot = modelRoot.localRotation;

        ResetInertiaTensor();

        if (MonoSingleton<DelusionManager>.Instance) playerCam = MonoSingleton<DelusionManager>.Instance.GetPlayer(true);

    }

    /// <summary>
    /// Needs flyingHull to carry a Collider; an inactive hull is switched on just long enough to
    /// read world-space bounds and then switched off again.
    /// </summary>
    void ResetInertiaTensor() {
        Bounds bounds = new Bounds();
        bool quickToggle = false;
        if (!flyingHull.activeSelf) {
            flyingHull.SetActive(true);
            quickToggle = true;
        }
        bounds = flyingHull.GetComponent<Collider>().bounds;
        if(quickToggle) {
            flyingHull.SetActive(false);
        }


        body.mass = constantMass;
        // Puts the same value on each axis: mass times the squared length of the extents, so
        // extents (10,5,20) give 1000*525 = 525000 per axis.
        Vector3 inertiaTensor = constantMass * Vector3.one * bounds.extents.sqrMagnitude;
        Debug.Log(inertiaTensor);
        body.inertiaTensor = inertiaTensor;
        //for some reason you need to reassign a field for the tensor to register
        body.inertiaTensorRotation = body.inertiaTensorRotation;
    }

    /// <summary>
    /// Awake runs before the first OnEnable, so body is already set here; the tensor is rebuilt on
    /// every enable.
    /// </summary>
    void OnEnable() {
        ResetInertiaTensor();
    }

    /// <summary>
    /// Switches between a walkable, furnished interior and a flying ship, swaps which camera the
    /// skybox camera follows, and shows or hides the dock indicators.
    /// </summary>
    public void ToggleFlying(bool isFlying) {
        state = isFlying ? AirshipState.Flying : AirshipState.Docked;
        forceSphereCenter.gameObject.SetActive(isFlying);

        // Seeds the first-person camera easing so it starts from the ship's current rotation.
        previousCameraRot = transform.rotation;

        for (int i = 0; i < walkableColliders.Length; i++) {
            walkableColliders[i].enabled = !isFlying;
        }
        for (int i = 0; i < furniture.Length; i++) {
            furniture[i].SetActive(!isFlying);
        }
        // Colliders under walkableCollidersParent are toggled as well as the listed
        // walkableColliders.
        Collider[] fullArrayOfVisuallies = walkableCollidersParent.GetComponentsInChildren<Collider>();
        foreach (var coll in fullArrayOfVisuallies) {
            coll.enabled = !isFlying;
        }
        airshipCam.gameObject.SetActive(isFlying);
        if (isFlying) {
            // With no player camera, the skybox camera keeps whatever camera it was following.
            if(playerCam) {
                playerCam.SetActive(false);
                skyboxCam.playerCamera = airshipCam.transform;
            }
        } else {
            if (playerCam) {
                playerCam.SetActive(true);
                skyboxCam.playerCamera = playerCam.transform;
            }
        }
        AirshipDock.ShowIndicators(isFlying);
        // SetDockingTarget returns early unless the state is Flying, so the target is cleared only
        // when switching to flying; when docking again, the old point and target stay.
        SetDockingTarget(null, null);
    }

    /// <summary>
    /// Each += here is undone only by the matching -= in a completed StopUsing, so a second Use
    /// without one would make each ship input fire twice.
    /// </summary>
    public void Use() {
        ToggleFlying(true);
        SnapCamera();
        anchor.RetrieveAnchor();
        MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.Airship;
        MonoSingleton<DelusionGUI>.Instance.ShowHUDWhileOnAirship(false);
        MonoSingleton<DelusionPlayerWeapons>.Instance.InstantHolster();
        MonoSingleton<DelusionPlayerActions>.Instance.TryReparentPlayer(DelusionPlayerActions.ParentPriority.Maximum, gameObject);
        MonoSingleton<DelusionInput>.Instance.ToggleAirshipInput(true);
        // The player's CharacterController is off while aboard and is re-enabled in StopUsing.
        MonoSingleton<DelusionManager>.Instance.GetPlayer().GetComponent<CharacterController>().enabled = false;
        MusicMommy.instance.EnterAirship();
        if (ignoreRegions) {
            MonoSingleton<RegionSceneManager>.Instance.AllowLoadingRegions(false, true);
            // Saves before saving is disabled, so the state at boarding is stored.
            MonoSingleton<DelusionSave>.Instance.Save();
            MonoSingleton<DelusionRegions>.Instance.DisableSaving(true);
        }
        MonoSingleton<DelusionGUI>.Instance.hideUseIcon = true;

        MonoSingleton<DelusionInput>.Instance.Ship_Interact += AttemptDock;
        MonoSingleton<DelusionInput>.Instance.Ship_Exit += StopUsingWithAnchor;
        MonoSingleton<DelusionInput>.Instance.Ship_ScrollZoomIn += DiscreteZoomIn;
        MonoSingleton<DelusionInput>.Instance.Ship_ScrollZoomOut += DiscreteZoomOut;
        MonoSingleton<DelusionInput>.Instance.Ship_Map += ToggleFirstPerson;
    }

    /// <summary>
    /// Entering first person needs an anchor from the assembled model; leaving snaps the chase
    /// camera straight back behind the ship.
    /// </summary>
    public void ToggleFirstPerson() {
        if (firstPerson) {
            firstPerson = false;
            SnapCamera();
        } else if (firstPersonCameraAnchor != null) {
            firstPerson = true;
        }
    }

    /// <summary>
    /// Docking starts only with a point and target chosen and the ship moving slower than 20 units
    /// per second; the start pose of the docking point is captured for FixedUpdate to interpolate
    /// from.
    /// </summary>
    public void AttemptDock() {
        if(dockingPoint != null && dockingTarget != null) {
            if(body.velocity.magnitude < 20) {
                state = AirshipState.Docking;
                dockingStartingPos = dockingPoint.position;
                dockingRotationOffset = dockingPoint.rotation;
                dockingInterpolator = 0;
            }
        }
    }

    /// <summary>
    /// Parameterless wrapper so StopUsing can be bound to the exit input; it drops the anchor.
    /// </summary>
    public void StopUsingWithAnchor() {
        StopUsing();
    }

    /// <summary>
    /// Each step moves zoom by 0.1 inside 0..1, so ten steps go from farthest to nearest.
    /// </summary>
    public void DiscreteZoomIn() {
        cameraZoom = Mathf.Clamp01(cameraZoom + 0.1f);
    }

    public void DiscreteZoomOut() {
        cameraZoom = Mathf.Clamp01(cameraZoom - 0.1f);
    }

    /// <summary>
    /// Exit completes only when the pitch is level; otherwise the state becomes Stabilizing, and
    /// FixedUpdate calls this again with the default setAnchor of true.
    /// </summary>
    public void StopUsing(bool setAnchor = true) {

        // DeltaAngle maps Euler x from 0..360 into -180..180, so 358 becomes -2 and passes the 1.5
        // degree test while 357 does not.
        float rotationAccuracy = Mathf.DeltaAngle(0, body.rotation.eulerAngles.x);
        firstPerson = false;
        if(Mathf.Abs(rotationAccuracy) > 1.5f) {
            stabilizationTimer = 0;
            state = AirshipState.Stabilizing;
            return;
        }

        // Keeps the yaw and clears pitch and roll so the ship rests upright.
        Vector3 levelOutTiltEuler = body.rotation.eulerAngles;
        levelOutTiltEuler.z = 0;
        levelOutTiltEuler.x = 0;
        body.rotation = Quaternion.Euler(levelOutTiltEuler);
        modelRoot.localRotation = baseModelRot;


            // Sets the state to Docked, so the next FixedUpdate makes the body kinematic.
            ToggleFlying(false);
            MonoSingleton<DelusionPlayerActions>.Instance.playerState = DelusionPlayerActions.PlayerState.Idle;
            MonoSingleton<DelusionPlayerActions>.Instance.NullifyPlayerParent();
            GameObject player = MonoSingleton<DelusionManager>.Instance.GetPlayer();
            // Keeps only the player's yaw so the character stands upright after leaving.
            Vector3 rotEuler = player.transform.rotation.eulerAngles;
            rotEuler.x = 0;
            rotEuler.z = 0;
            player.transform.rotation = Quaternion.Euler(rotEuler);
            player.GetComponent<CharacterController>().enabled = true;
            MusicMommy.instance.ExitAirship();
            if (setAnchor) {
                anchor.DropAnchor();
            }
            if (ignoreRegions) {
                MonoSingleton<DelusionRegions>.Instance.DisableSaving(false);
                MonoSingleton<RegionSceneManager>.Instance.AllowLoadingRegions(true);
            }
            MonoSingleton<DelusionGUI>.Instance.hideUseIcon = false;
            // Runs before the handlers are removed; the stored dock changes only if one lies
            // within dockRememberDistance.
            RememberClosestDock();
            MonoSingleton<DelusionInput>.Instance.Ship_Interact -= AttemptDock;
            MonoSingleton<DelusionInput>.Instance.Ship_Exit -= StopUsingWithAnchor;
            MonoSingleton<DelusionInput>.Instance.Ship_ScrollZoomIn -= DiscreteZoomIn;
            MonoSingleton<DelusionInput>.Instance.Ship_ScrollZoomOut -= DiscreteZoomOut;
            MonoSingleton<DelusionInput>.Instance.Ship_Map -= ToggleFirstPerson;
            MonoSingleton<DelusionGUI>.Instance.ShowHUDWhileOnAirship(true);
            MonoSingleton<DelusionInput>.Instance.ToggleAirshipInput(false);

    }

    void RememberClosestDock() {
        AirshipDock dock = AirshipDock.GetClosestDock(transform.position);
        if (dock != null) {
            if((transform.position - dock.transform.position).magnitude < dockRememberDistance) {
                data.dockId = dock.id;
            }
        }
    }

    /// <summary>
    /// A static preLoadedDock moves the ship there before stats and model are built; the ship then
    /// starts Docked and reacts to player death and teleports.
    /// </summary>
    public void Start() {
        MonoSingleton<AirshipUpgradeSystem>.Instance.airship = this;
        if (!string.IsNullOrEmpty(preLoadedDock)) {
            GoToDock(AirshipDock.GetDock(preLoadedDock));
        }
        
        CalculateAirshipNumbers();
        AssembleShipModel();

        useIconScript = FindObjectOfType<UseIconDisplay>();
        ToggleFlying(false);
        // On death the ship moves to the dock nearest its own position, not nearest the player.
        MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath += WarpToClosestDock;
        MonoSingleton<DelusionPlayerActions>.Instance.OnTeleport += OnTeleport;
    }
    
    /// <summary>
    /// Skipped when not playing or when the player-actions singleton is gone.
    /// </summary>
    private void OnDestroy() {
        if (Application.isPlaying && MonoSingleton<DelusionPlayerActions>.Instance) {
            MonoSingleton<DelusionPlayerActions>.Instance.OnPlayerDeath -= WarpToClosestDock;
            MonoSingleton<DelusionPlayerActions>.Instance.OnTeleport -= OnTeleport;
            MonoSingleton<DelusionInput>.Instance.Ship_Exit -= StopUsingWithAnchor;
        }

    }

    private void Update() {
        // The upgrade system raises this flag to request a move to the dock nearest the player; it
        // is cleared after one warp.
        if(MonoSingleton<AirshipUpgradeSystem>.instance.needsToWarpAirship) {
            WarpToClosestDockToPlayer();
            MonoSingleton<AirshipUpgradeSystem>.instance.needsToWarpAirship = false;
        }

        acceleration = MonoSingleton<DelusionInput>.Instance.shipMoveInput.y;
        angularVelocity = MonoSingleton<DelusionInput>.Instance.shipMoveInput.x;
        // Down minus up: only down held gives +1, both held give 0, and a value under 0.1 lets the
        // nose correction take over in FixedUpdate.
        tilt = MonoSingleton<DelusionInput>.Instance.isPressingShipTiltDown - MonoSingleton<DelusionInput>.Instance.isPressingShipTiltUp;
        ascend = MonoSingleton<DelusionInput>.Instance.isPressingAscend - MonoSingleton<DelusionInput>.Instance.isPressingDescend;
        manualRotationVelocity = MonoSingleton<DelusionInput>.Instance.shipLookValue.x 
            * MonoSingleton<DelusionSettings>.instance.settings.lookSensitivity * 2.5f * Time.deltaTime;
        bool receivingRotationInput = Mathf.Abs(MonoSingleton<DelusionInput>.Instance.shipLookValue.x) > 0.0001f;
        // Lerp factor 20*deltaTime, about 0.33 per frame at 60 frames per second, so the influence
        // settles within a few frames.
        manualRotationInfluence = Mathf.Lerp(manualRotationInfluence, receivingRotationInput ? 10 : 0, 20 * Time.deltaTime);

        // Continuous zoom scaled by frame time, clamped to the same 0..1 range as the discrete
        // steps.
        cameraZoom = Mathf.Clamp01(cameraZoom + MonoSingleton<DelusionInput>.instance.shipZoomValue * Time.deltaTime);
    }

    /// <summary>
    /// Places the camera at once, with no smoothing, behind the ship's flattened forward; the zoom
    /// multiplier is not applied here, so the first Flying step rescales the offset.
    /// </summary>
    void SnapCamera() {
        camPositionTarget = transform.position;
        Vector3 flatLook = transform.forward;
        flatLook.y = 0;
        camLookTarget = flatLook;
        airshipCam.transform.rotation = Quaternion.LookRotation(camLookTarget, Vector3.up);
        Vector3 posAdd = Quaternion.LookRotation(camLookTarget, Vector3.up) * defaultCamOffset;
        airshipCam.transform.position = posAdd + camPositionTarget;
    }

    Quaternion previousCameraRot;

    float previousModelRoll;

    /// <summary>
    /// Runs the state machine; Docking and Flying set isKinematic and the flying hull each step,
    /// and Stabilizing can move the state to Flying or end the trip.
    /// </summary>
    private void FixedUpdate() {

        switch (state) {
            default:
                break;

            case AirshipState.Docked:
                body.isKinematic = true;
                break;

            case AirshipState.Docking:

                // The interpolator grows by 0.5 per second, so docking lasts about two seconds
                // before StopUsing is tried.
                if(dockingInterpolator >= 1f) {
                    StopUsing();
                    break;
                } 

                body.isKinematic = true;
                // The flying hull is off while the ship is moved by its transform onto the dock.
                flyingHull.SetActive(false);
                // Same pose formula as WarpToDock: the ship's pose is derived from the
                // interpolated pose of its docking point, so at 1 the point lies on the dock
                // transform.
                transform.rotation = Quaternion.Inverse(dockingPoint.localRotation) *
                    Quaternion.Lerp(dockingRotationOffset, dockingTarget.rotation, dockingInterpolator);
                // Subtracts the docking point's offset in world space so that the point, not the
                // ship's origin, follows the lerped position.
                transform.position = Vector3.Lerp(dockingStartingPos, dockingTarget.position, dockingInterpolator) 
                    - transform.TransformVector(dockingPoint.localPosition);
                dockingInterpolator += Time.fixedDeltaTime * 0.5f;
                break;

            case AirshipState.Flying:

                finalAccelerationPower = (speedStat + handlingStat) * accelerationPower / 100;
                finalAscendPower = handlingStat * ascendPower / 100;
                finalRotationSpeed = (20 + handlingStat) * rotationSpeed / 100;

                body.isKinematic = false;
                flyingHull.SetActive(true);

                //Elastic border
                float distToCenter = (transform.position - forceSphereCenter.position).magnitude;
                // Outside the sphere, thrust, ascend and yaw input are ignored and only the pull
                // back acts.
                if (distToCenter > forceSphereRadius) {
                    // Force grows with overshoot plus 10: at 720 units with radius 700 it is
                    // 10*(720-700+10) = 300 toward the center, in the default force mode, so mass
                    // applies here, unlike the velocity-change calls.
                    body.AddForce((forceSphereCenter.position - transform.position).normalized * forceSphereSpring * (distToCenter - forceSphereRadius + 10));
                }
                else { 
                //Addforce and addtorque force mode velocity change makes acceleration instead of force. So, like, we don't have to worry about the weight of the ship this way.
                body.AddForce(transform.forward * acceleration * finalAccelerationPower, ForceMode.VelocityChange);
                
                body.AddForce(Vector3.up * ascend * finalAscendPower, ForceMode.VelocityChange);

                body.AddTorque(Vector3.up * angularVelocity * finalRotationSpeed, ForceMode.VelocityChange);
                }
                float tiltAccuracy = Mathf.DeltaAngle(0, body.rotation.eulerAngles.x);
                // With no pitch input, or with the pitch past 45 degrees, a torque against the
                // pitch error levels the nose; otherwise the input pitches the ship at the
                // rotation speed.
                if(Mathf.Abs(tilt) < 0.1f || Mathf.Abs(tiltAccuracy) > 45) {
                    body.AddTorque(transform.right * -tiltAccuracy * noseCorrection, ForceMode.VelocityChange);
                } else {
                    body.AddTorque(transform.right * tilt * finalRotationSpeed, ForceMode.VelocityChange);
                }


                // Roll grows with yaw rate and forward thrust; full throttle with an acceleration
                // power of 5.6 gives a factor of 0.56, and reverse thrust gives no roll.
                float targetVisualRoll = -body.angularVelocity.y * turningTilt * Mathf.Clamp01(acceleration * finalAccelerationPower * 0.1f);
                float visualRoll = Mathf.Lerp(previousModelRoll, targetVisualRoll, rollSpeed * Time.fixedDeltaTime);
                previousModelRoll = visualRoll;
                // Roll is applied only to the model root, so the rigidbody itself never banks.
                modelRoot.localRotation = Quaternion.Euler(0, 0, visualRoll) * baseModelRot;

                // Strips any roll the physics put on the body at every step.
                Vector3 levelOutPitchEuler = body.rotation.eulerAngles;
                levelOutPitchEuler.z = 0;
                body.rotation = Quaternion.Euler(levelOutPitchEuler);
                
                Vector3 flatVelocity = body.velocity;
                flatVelocity.y = 0;
                Vector3 flatLook = transform.forward;
                flatLook.y = 0;
                // Blend weight is 1 - Clamp01(acceleration - influence): full throttle with no
                // look input yields 0, so the camera faces the ship's flat forward; look input
                // pushes the influence toward 10 and the weight to 1, so it follows the turned
                // target.
                Vector3 turnedIntoVelocityAndInput = Vector3.Slerp(flatLook, Quaternion.AngleAxis(Mathf.Clamp(manualRotationVelocity, -90, 90), Vector3.up) * camLookTarget,
                    1 - Mathf.Clamp01(acceleration - manualRotationInfluence));
                // The turning rate factor runs from 0.15 with no look input up to 1.65 with the
                // full influence of 10.
                camLookTarget = Vector3.Slerp(camLookTarget, turnedIntoVelocityAndInput,
                    Time.fixedDeltaTime * cameraSpeed * (0.15f + 0.15f * manualRotationInfluence));

                //Where should the camera look, where should the camera be
                Quaternion camRotTarget = Quaternion.LookRotation(camLookTarget, Vector3.up);
                // Scales the offset by zoom; zoom 0 multiplies it by 1.7.
                Vector3 camPosAdd = camRotTarget * (defaultCamOffset * Mathf.Lerp(minCameraOffsetMult, maxCameraOffsetMult, (1f - cameraZoom)));

                //This interpretation of camera position target may be strange but also I don't really care enough to analyze it appropriately

                Vector3 targetWithoutRelativeUpDown = Vector3.Slerp(camPositionTarget - body.position,Vector3.zero, Time.fixedDeltaTime * cameraSpeed) + body.position;
                // The stored camera target closes a deltaTime*cameraSpeed fraction of its distance
                // to the body each step, and its height is pinned to the body's.
                targetWithoutRelativeUpDown.y = body.position.y;

                if(!firstPerson) { 
                    airshipCam.transform.SetParent(transform);//I don't know why, but you need to set the parent for it to update properly???

                    camPositionTarget = targetWithoutRelativeUpDown;

                    RaycastHit camHit;

                    airshipCam.transform.rotation = camRotTarget;

                    // A sphere of radius 3 is cast from the target along the offset against layer
                    // mask 1 (layer 0 only), ignoring triggers; on a hit the camera stops 3 units
                    // short of the hit distance.
                    if (Physics.SphereCast(camPositionTarget, 3f, camPosAdd, out camHit, camPosAdd.magnitude,
                        1, QueryTriggerInteraction.Ignore)) {
                        airshipCam.transform.position = camPosAdd.normalized * (camHit.distance - 3) + camPositionTarget;
                    } else {
                        airshipCam.transform.position = camPositionTarget + camPosAdd;
                    }
                } else {
                    // First person parents the camera to the anchor at its origin and eases its
                    // rotation toward the ship's.
                    airshipCam.transform.SetParent(firstPersonCameraAnchor); 
                    airshipCam.transform.localPosition = Vector3.zero;
                    airshipCam.transform.rotation = Quaternion.Lerp(previousCameraRot, transform.rotation, Time.fixedDeltaTime * cameraSpeed);
                    previousCameraRot = airshipCam.transform.rotation;
                }

                // Keeps the skybox camera turned the same way as the airship camera in both views.
                skyboxCam.transform.rotation = airshipCam.transform.rotation;

                break;

            case AirshipState.Stabilizing:
                body.isKinematic = false;
                flyingHull.SetActive(true);
                stabilizationTimer += Time.fixedDeltaTime;

                // After the timeout the state returns to Flying, but the rest of this step still
                // runs and can still call StopUsing.
                if(stabilizationTimer > maxStabilizationTime) {
                    state = AirshipState.Flying;
                }

                float accu = Mathf.DeltaAngle(0, body.rotation.eulerAngles.x);
                // Triple-strength levelling torque until the pitch is within 1.5 degrees, then
                // StopUsing finishes the exit it deferred.
                if (Mathf.Abs(accu) > 1.5f) {
                    body.AddTorque(transform.right * -accu * noseCorrection * 3f, ForceMode.VelocityChange);
                } else {
                    StopUsing();
                }

                if (firstPerson) {
                    airshipCam.transform.position = firstPersonCameraAnchor.position;
                    airshipCam.transform.rotation = Quaternion.Lerp(previousCameraRot, transform.rotation, Time.fixedDeltaTime * cameraSpeed);
                    previousCameraRot = airshipCam.transform.rotation;
                }
                break;
        }
    }

    /// <summary>
    /// Ignored unless Flying, and a dock that cannot be manually docked is ignored without clearing
    /// the current target; choosing a dock also stores its id in the save data right away.
    /// </summary>
    public void SetDockingTarget(Transform point, AirshipDock dock) {
        if (state != AirshipState.Flying) return;
        if (dock != null && !dock.canManuallyDock) return;

        if (dock != null) {
            MonoSingleton<DelusionGUI>.Instance.hideUseIcon = false;
            useIconScript.useIconMode = UseIconDisplayMode.Dock;

            dockingPoint = point.transform;
            data.dockId = dock.id;
            dockingTarget = dock.transform;

        } else {
            MonoSingleton<DelusionGUI>.Instance.hideUseIcon = true;
            if(useIconScript) useIconScript.useIconMode = UseIconDisplayMode.None;

            dockingPoint = null;
            dockingTarget = null;
        }
    }

    public void GoToDock(AirshipDock dock) {
        data.dockId = dock.id;
        WarpToDock();
    }

    public GameObject flyingHull;

    public Collider[] walkableColliders;
    public GameObject walkableCollidersParent;
    public GameObject[] furniture;

    /// <summary>
    /// Any teleport that is not an airship return sends the ship back to its saved dock.
    /// </summary>
    private void OnTeleport(bool isAirshipReturn) {
        if(!isAirshipReturn) WarpToDock();
    }

    /// <summary>
    /// Leaves the ship in place when the id is empty or names no loaded dock; otherwise it aligns
    /// the ship's first docking point with the dock, retrieves the anchor and snaps the camera.
    /// </summary>
    private void WarpToDock() {
        Debug.Log("warping to somewhere");
        if (string.IsNullOrEmpty(data.dockId)) return;
        AirshipDock dock = AirshipDock.GetDock(data.dockId);

        Debug.Log("warping to " + data.dockId);

        if (dock == null) return;

        // Also leaves this point in dockingPoint; dockingTarget is not set here.
        dockingPoint = GetComponentInChildren<AirshipDockingPoint>().transform;
        transform.rotation = Quaternion.Inverse(dockingPoint.localRotation) * dock.transform.rotation;
        transform.position = dock.transform.position - transform.TransformVector(dockingPoint.localPosition);

        anchor.RetrieveAnchor();

        SnapCamera();
    }

    void WarpToClosestDock() {
        // With no dock loaded the ship stays where it is and keeps its dock id.
        AirshipDock closest = AirshipDock.GetClosestDock(transform.position);
        if (closest == null) return;
        data.dockId = closest.id;
        WarpToDock();
    }

    /// <summary>
    /// Used on first appearance and for warp requests from the upgrade system; it does nothing if
    /// there is no player or no dock.
    /// </summary>
    public void WarpToClosestDockToPlayer() {
        GameObject player = MonoSingleton<DelusionManager>.Instance.GetPlayer();
        if (player == null) return;
        AirshipDock closest = AirshipDock.GetClosestDock(player.transform.position);
        if (closest == null) return;
        data.dockId = closest.id;
        Debug.Log(data.dockId + " is the closest");
        WarpToDock();
    }

    /// <summary>
    /// Starts from speed 30 and handling 50 and adds hull and sails bonuses; cwkHull with
    /// endlessSails gives speed 30+25+25 = 80 and handling 50+25+40 = 115, and the cabin adds
    /// nothing.
    /// </summary>
    public void CalculateAirshipNumbers() {
        speedStat = 30f;
        handlingStat = 50f;

        switch (data.currentHull) {
            case "decrepitHull":
            speedStat += 30f;
            break;
            case "endlessHull":
            speedStat += 45f;
            break;  
            case "cwkHull":
            speedStat += 25f;
            handlingStat += 25f;
            break; 
            case "bugHull":
            speedStat += 5f;
            handlingStat += 35f;
            break;
        }

        switch (data.currentSails) {
            case "decrepitSails":
            handlingStat += 30f;
            speedStat += 20f;
            break;
            case "endlessSails":
            handlingStat += 40f;
            speedStat += 25f;
            break;
            case "bugSails":
            handlingStat += 30f;
            speedStat += 15f;
            break;
            case "cwkSails":
            handlingStat += 15f;
            speedStat += 40f;
            break;
        }

    }

    public PartModel defaultHull;
    public PartModel defaultSails;
    public PartModel defaultCabin;

    public PartModel[] parts;

    public AirshipDockingPoint[] dockingPoints;

    /// <summary>
    /// Starts with all three default parts on, then switches on the parts named in SaveData, hides
    /// every other listed part, hides the children masked by the chosen parts, and moves the
    /// anchor, save point and wheel to pivots in the new parts.
    /// </summary>
    public void AssembleShipModel() {

        GameObject hullObj, cabinObj, sailsObj;
        hullObj = defaultHull.partObject;
        cabinObj = defaultCabin.partObject;
        sailsObj = defaultSails.partObject;

        defaultHull.partObject.SetActive(true);
        defaultCabin.partObject.SetActive(true);
        defaultSails.partObject.SetActive(true);

        List<GameObject> objsAlreadyPutInPlace = new List<GameObject>();

        // The else-if order means a part whose name matches the hull setting is never also taken
        // as cabin or sails.
        for (int i = 0; i < parts.Length; i++) {
            if (parts[i].partName == data.currentHull) {
                hullObj = parts[i].partObject;
                hullObj.SetActive(true);
                defaultHull.partObject.SetActive(false);
                objsAlreadyPutInPlace.AddRange(parts[i].masked);
            }
            else if (parts[i].partName == data.currentCabin) {
                cabinObj = parts[i].partObject;
                cabinObj.SetActive(true);
                defaultCabin.partObject.SetActive(false);
                objsAlreadyPutInPlace.AddRange(parts[i].masked);
            }
            else if (parts[i].partName == data.currentSails) {
                sailsObj = parts[i].partObject;
                sailsObj.SetActive(true);
                defaultSails.partObject.SetActive(false);
                objsAlreadyPutInPlace.AddRange(parts[i].masked);
            } else {
                parts[i].partObject.SetActive(false);
            }
        }

        // A default part's masked list counts only while that default is still in use.
        if (hullObj == defaultHull.partObject) objsAlreadyPutInPlace.AddRange(defaultHull.masked);
        if (sailsObj == defaultSails.partObject) objsAlreadyPutInPlace.AddRange(defaultSails.masked);
        if (cabinObj == defaultCabin.partObject) objsAlreadyPutInPlace.AddRange(defaultCabin.masked);

        // Every child of the chosen parts is switched back on unless masked, so masking from
        // earlier builds does not linger.
        foreach (Transform child in hullObj.transform) {
            child.gameObject.SetActive(!objsAlreadyPutInPlace.Contains(child.gameObject));
        }
        foreach (Transform child in sailsObj.transform) {
            child.gameObject.SetActive(!objsAlreadyPutInPlace.Contains(child.gameObject));
        }
        foreach (Transform child in cabinObj.transform) {
            child.gameObject.SetActive(!objsAlreadyPutInPlace.Contains(child.gameObject));
        }
        foreach(var child in dockingPoints) {
            child.gameObject.SetActive(!objsAlreadyPutInPlace.Contains(child.gameObject));
        }

        AirshipPartPivot[] pivots = hullObj.GetComponentsInChildren<AirshipPartPivot>();
        
        foreach(AirshipPartPivot pivot in pivots) {
            switch (pivot.type) {
                case AirshipPartPivot.Type.Anchor:
                if(anchor != null) {
                    // The anchor's parent moves to the pivot and is then parented to it, so it
                    // follows that hull piece.
                    anchor.transform.parent.position = pivot.transform.position;
                    anchor.transform.parent.SetParent(pivot.transform);
                }
                break;
            }
        }

        pivots = cabinObj.GetComponentsInChildren<AirshipPartPivot>();
        
        foreach(AirshipPartPivot pivot in pivots) {
            switch (pivot.type) {
                case AirshipPartPivot.Type.SaveCrystal:
                if (savePoint != null) 
                savePoint.transform.position = pivot.transform.position;
                break;
                case AirshipPartPivot.Type.Wheel:
                if(wheelTrigger != null)
                wheelTrigger.transform.position = pivot.transform.position;
                break;
            }
        }

        // Searches the whole ship after parts are toggled; with no viewpoint found, first person
        // stays unavailable.
        AirshipFirstPersonViewpoint cameraAnchor = GetComponentInChildren<AirshipFirstPersonViewpoint>();
        firstPersonCameraAnchor = cameraAnchor ? cameraAnchor.transform : null;

    }

    /// <summary>
    /// Returns the live object, not a copy, so later changes to data appear in what was captured.
    /// </summary>
    public object CaptureState() {
        Debug.Log("capture airship state");
        return data;
    }

    /// <summary>
    /// On the first ever restore the ship goes to the dock nearest the player, storing that id,
    /// then the next block warps there again and sets hasBeenWarped; later restores only rebuild
    /// stats and model.
    /// </summary>
    public void RestoreState(object state) {
        Debug.Log("restore airship state");
        data = state as SaveData;
        CalculateAirshipNumbers();
        AssembleShipModel();

        if(!data.hasEverAppeared && !hasBeenWarped) {
            data.hasEverAppeared = true;
            WarpToClosestDockToPlayer();
        }

        if (!hasBeenWarped) {
            WarpToDock();
            hasBeenWarped = true;
        }
    }

    /// <summary>
    /// Start pose and progress of a docking move; the interpolator rises from 0 to 1 at 0.5 per
    /// second.
    /// </summary>
    Vector3 dockingStartingPos;
    Quaternion dockingRotationOffset;
    float dockingInterpolator;

    /// <summary>
    /// Static and so shared by every airship; read only in Start.
    /// </summary>
    public static string preLoadedDock = null;

    UseIconDisplay useIconScript;

    private GameObject playerCam;
}
