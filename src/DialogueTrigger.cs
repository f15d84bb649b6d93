/*
 * Turns the parent object to face the player while speaking, and after dialogue ends eases it back
 * to its starting yaw for a few seconds. StartCharacterDialogue sets the speaking state, which
 * Update then acts on each frame. EndCharacterDialogue clears that state and starts a timed return
 * window; that return only runs for characters flagged characterDoesntMove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogueTrigger : MonoBehaviour
{
    public TextAsset dialogueAsset;

    public Transform lookTarget;
    private GameObject parentObject;

    private bool isSpeaking;
    private bool isReturning;
    public bool looksAtPlayer = true;

    public Animator characterAnim;
    private GameObject player;

    public bool characterDoesntMove;
    private float defaultRotation;

    /// <summary>
    /// Entry point for interaction; it starts dialogue.
    /// </summary>
    public void PlayerUse()
    {
        StartCharacterDialogue();
    }

    /// <summary>
    /// Caches the parent and its starting yaw, so this component must sit on a child object.
    /// </summary>
    private void Start()
    {
        parentObject = transform.parent.gameObject;
        defaultRotation = parentObject.transform.eulerAngles.y;
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Facing the player takes priority over returning. Nothing rotates when looksAtPlayer is
    /// false.
    /// </summary>
    private void Update()
    {
        if (!looksAtPlayer)
        {
            return;
        }

        if(isSpeaking && player != null)
        {
            TurnToFaceTarget(player.transform);
        }
        else if(isReturning && characterDoesntMove)
        {
            ReturnToDefaultPos();
        }
    }

    /// <summary>
    /// Yaw only, so the character never tilts toward a taller or shorter target. Each call moves a
    /// fixedDeltaTime fraction of the remaining rotation; with 0.02, for example, it closes 2% per
    /// frame and eases in.
    /// </summary>
    private void TurnToFaceTarget(Transform target)
    {
        Quaternion qDir = Quaternion.LookRotation(target.position - parentObject.transform.position);
        float step = 1f * Time.fixedDeltaTime;

        Quaternion lookFixedY = Quaternion.Euler(0, qDir.eulerAngles.y, 0);
        parentObject.transform.rotation = Quaternion.Lerp(parentObject.transform.rotation, lookFixedY, step);
    }

    private void ReturnToDefaultPos()
    {
        float step = 1f * Time.fixedDeltaTime;

        Quaternion lookFixedY = Quaternion.Euler(0, defaultRotation, 0);
        parentObject.transform.rotation = Quaternion.Lerp(parentObject.transform.rotation, lookFixedY, step);
    }

    /// <summary>
    /// Uses real time, so the four-second return window runs even when timeScale is 0.
    /// </summary>
    private IEnumerator IsReturning()
    {
        isReturning = true;

        yield return new WaitForSecondsRealtime(4);

        isReturning = false;
    }

    /// <summary>
    /// The player is looked up only once and then cached. Stopping coroutines cancels any pending
    /// return so it cannot fight the turn toward the player.
    /// </summary>
    private void StartCharacterDialogue()
    {
        isSpeaking = true;
        if (characterAnim != null)
        {
            characterAnim.SetBool("isSpeaking", true);
        }

        if(player == null && MonoSingleton<DelusionManager>.Instance.GetPlayer(false) != null)
        {
            player = MonoSingleton<DelusionManager>.Instance.GetPlayer(false);
        }

        StopAllCoroutines();
        isReturning = false;
    }

    /// <summary>
    /// The return window starts only if dialogue was actually active.
    /// </summary>
    private void EndCharacterDialogue()
    {
        Debug.Log("Character Dialogue Ended");
        if (isSpeaking)
        {
            if (characterAnim != null)
            {
                characterAnim.SetBool("isSpeaking", false);
            }

            StopAllCoroutines();
            StartCoroutine(IsReturning());
        }
        isSpeaking = false;
    }
}
