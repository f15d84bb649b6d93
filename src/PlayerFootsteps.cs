/*
 * Plays alternating left and right footstep sounds while the player walks on the ground, picking
 * each clip by the surface below. Start builds a dictionary from every texture in footTexs to its
 * FootstepTextures entry. Each frame, while the player is grounded, moving and not dodging, the
 * step interval is recomputed from move speed and the step timer advances. The same texture lookup
 * backs returnImpact, which PlayerAnimations uses to choose impact effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerFootsteps : MonoBehaviour
{
    /// <summary>
    /// Base interval in seconds between steps, before move speed is subtracted.
    /// </summary>
    public float footstepDelay = 1f;
    public float minimumFootstepDelay = 0.5f;
    public float minimumFootDelaySprinting = 0.33f;

    public PlayerMove playerMove;
    public AudioSource leftfoot;
    public AudioSource rightfoot;

    public FootstepTextures[] footTexs;
    public FootstepTextures defaultFootsteps;

    float modifiedFootDelay;
    /// <summary>
    /// Time accumulated while moving on the ground; one left and right pair spans twice
    /// modifiedFootDelay.
    /// </summary>
    public float footstepTimer;
    bool leftFootPlayed;

    private RaycastHit groundHit;

    private Dictionary<Texture2D, FootstepTextures> lookup = new Dictionary<Texture2D, FootstepTextures>();


    // Start is called before the first frame update
    void Start()
    {
        GenerateLookup();

        if (playerMove == null)
        {
            playerMove = gameObject.GetComponent<PlayerMove>();
        }
    }

    /// <summary>
    /// A texture listed under several entries maps to the one listed last.
    /// </summary>
    void GenerateLookup()
    {
        lookup.Clear();
        foreach (FootstepTextures foot in footTexs)
        {
            foreach (Texture2D tex in foot.textures)
            {
                lookup[tex] = foot;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (CheckPlayerMoving())
        {
            CalculateFootstepDelay();
            CalculateFootsteps();
        }
    }

    /// <summary>
    /// Dodging, standing still, the no-gravity cheat, a movement magnitude of 0.1 or less, or
    /// leaving the ground each suppress footsteps.
    /// </summary>
    bool CheckPlayerMoving()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance != null && MonoSingleton<DelusionPlayerActions>.Instance.isDodging)
        {
            return false;
        }

        if (!playerMove.isMoving)
        {
            return false;
        }
        if (MonoSingleton<DelusionManager>.Instance.noGravityCheat)
        {
            return false;
        }

        if (playerMove.moveDirection.magnitude > 0.1 && playerMove.isGrounded)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Subtracts 0.05 per unit of move speed from footstepDelay, then clamps between 0.5 when
    /// walking (0.33 when sprinting) and 1.5. Example: a delay of 1 at speed 6 gives 0.7; at speed
    /// 14 it gives 0.3, raised to 0.33 when sprinting or 0.5 otherwise.
    /// </summary>
    void CalculateFootstepDelay()
    {
        modifiedFootDelay = footstepDelay;

        float playerSpeedMod = playerMove.moveSpeed * 0.05f;

        modifiedFootDelay -= playerSpeedMod;

        float clampVal = minimumFootstepDelay;

        if (playerMove.isSprinting)
        {
            clampVal = minimumFootDelaySprinting;
        }

        modifiedFootDelay = Mathf.Clamp(modifiedFootDelay, clampVal, 1.5f);
    }

    void CalculateFootsteps()
    {
        if (MonoSingleton<DelusionPlayerActions>.Instance != null && MonoSingleton<DelusionPlayerActions>.Instance.isDodging)
        {
            return;
        }

        // The left foot sounds once the timer passes one interval and the right foot after two,
        // which then restarts the cycle. Example: an interval of 0.7 plays left at 0.7 seconds and
        // right at 1.4 seconds.
        if (footstepTimer > modifiedFootDelay && !leftFootPlayed)
        {
            leftfoot.PlayOneShot(returnFootstepClip());
            leftFootPlayed = true;
        }
        else if (footstepTimer > modifiedFootDelay * 2f)
        {
            rightfoot.PlayOneShot(returnFootstepClip());
            footstepTimer = 0;
            leftFootPlayed = false;
        }

        if (playerMove.moveDirection.magnitude > 0.1 && playerMove.isGrounded)
        {
            footstepTimer += Time.deltaTime;
            return;
        }
        else
        {
            footstepTimer = 0;
        }

    }

    /// <summary>
    /// Raycasts straight down from the player with no distance limit. No hit, no MeshRenderer, a
    /// texture that is not a Texture2D, or a texture with no entry each fall back to
    /// defaultFootsteps.
    /// </summary>
    AudioClip returnFootstepClip()
    {
        if (Physics.Raycast(transform.position, -Vector3.up, out groundHit))
        {
            MeshRenderer hitMesh = groundHit.transform.GetComponent<MeshRenderer>();

            Texture2D compTex;

            if (hitMesh != null)
            {
                Material hitMat = hitMesh.material;

                compTex = hitMesh.material.mainTexture as Texture2D;
            }
            else
            {
                return ReturnRandomStep(defaultFootsteps);
            };

            FootstepTextures foundFootstepTex = TextureMatch(compTex);

            if (foundFootstepTex != null)
            {
                return ReturnRandomStep(foundFootstepTex);
            }
        }
        return ReturnRandomStep(defaultFootsteps);
    }

    /// <summary>
    /// Returns the matched entry's impact index, or 0 when the mesh is null or its texture has no
    /// entry.
    /// </summary>
    public int returnImpact(MeshRenderer hitMesh)
    {
        if (hitMesh != null)
        {
            Material hitMat = hitMesh.material;

            Texture2D compTex = hitMesh.material.mainTexture as Texture2D;

            FootstepTextures foundFootstepTex = TextureMatch(compTex);

            if (foundFootstepTex != null)
            {
                return foundFootstepTex.impact;
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    private FootstepTextures TextureMatch(Texture2D texFind)
    {
        if (texFind == null)
        {
            return null;
        }

        // Zero GC.
        if (lookup.TryGetValue(texFind, out FootstepTextures match))
        {
            return match;
        }
        return null;
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so every index in the array can
    /// be picked; the array needs at least one clip.
    /// </summary>
    AudioClip ReturnRandomStep(FootstepTextures footTex)
    {
        return footTex.footsteps[UnityEngine.Random.Range(0, footTex.footsteps.Length)];
    }
}
