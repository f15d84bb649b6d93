/*
 * Drives an object back and forth between two anchor transforms in an endless four-phase loop:
 * move to B, turn to B's rotation, move to A, turn to A's rotation. Each phase starts a coroutine
 * that advances a shared 0-to-1 progress value, and FixedUpdate applies that progress to the
 * position or angles. When a phase finishes, the object snaps to the target, the attached spinners
 * and texture scrolls are paused, and after pauseTime MoveComplete advances the state and starts
 * the next phase. The spinners and scrolls run only while a phase is in motion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.InputSystem;
using Steamworks;


public class MovingFactory : MonoBehaviour
{
/// <summary>
/// Durations in seconds: moveTime per move, rotateTime per turn, pauseTime for the idle gap after
/// each; with the defaults one full loop takes 2 × (30 + 3) + 2 × (10 + 3) = 92 seconds.
/// </summary>
[Header("Variables")]
    public float moveTime = 30f;
    public float rotateTime = 10f;
    public float pauseTime = 3f;
    /// <summary>
    /// At most one of these is true during a phase; StartPause clears both so FixedUpdate stops
    /// writing the transform while paused.
    /// </summary>
    private bool isMoving;
    private bool isRotating;
    /// <summary>
    /// Progress of the current phase, reset to 0 by each coroutine and raised by deltaTime /
    /// duration per frame until it reaches 1; it may pass 1 slightly on the last frame, which
    /// Vector3.Lerp clamps.
    /// </summary>
    private float timeLeft;
    
[Header("Assignments")]
    public MoveState currentMoveState;
    public Transform moveObjectTransform;
    public Transform pointA;
    public Transform pointB;
    public RotationConstant rotateA;
    public RotationConstant rotateB;
    public RotationConstant rotateC;
    public TextureScroll scrollLeft;
    public TextureScroll scrollRight;
    private Vector3 currentMovePos;
    private Vector3 moveDestination;
    private Vector3 currentRotatePos;
    private Vector3 rotateDestination;

    /// <summary>
    /// Phases in loop order; MoveComplete steps to the next and wraps from RotatingAtA back to
    /// MovingToB.
    /// </summary>
    public enum MoveState
    {
        MovingToB,
        RotatingAtB,
        MovingToA,
        RotatingAtA
    }

    // Start is called before the first frame update
    void Start()
    {
        StartMovement();
    }

    //START
    private void StartMovement()
    {
        Debug.Log("[Factory]: StartMovement ");
        currentMoveState = MoveState.MovingToB;
        CalculateNextMove();
    }

    private void FixedUpdate()
    {
        // Movement takes priority, so rotation is applied only when no move is in progress. The
        // transform is written at the physics rate, sampling progress that the per-frame coroutine
        // sets.
        if (isMoving)
        {
            moveObjectTransform.position = Vector3.Lerp(currentMovePos, moveDestination, timeLeft);
        }
        else{
            if (isRotating)
            {
                moveObjectTransform.eulerAngles = Vector3.Lerp(currentRotatePos, rotateDestination, timeLeft);
            }
        }

    }

    private void MoveComplete()
    {
        switch(currentMoveState)
        {
            case MoveState.MovingToB:
                currentMoveState = MoveState.RotatingAtB;
                break;
            case MoveState.RotatingAtB:
                currentMoveState = MoveState.MovingToA;
                break;
            case MoveState.MovingToA:
                currentMoveState = MoveState.RotatingAtA;
                break;
            case MoveState.RotatingAtA:
                currentMoveState = MoveState.MovingToB;
                break;
            default:
                break;
        }

        CalculateNextMove();
    }

    private void CalculateNextMove()
    {
        switch(currentMoveState)
        {
            case MoveState.MovingToB:
                MoveStart(MoveState.MovingToB);
                break;
            case MoveState.RotatingAtB:
                RotateStart(MoveState.RotatingAtB);
                break;
            case MoveState.MovingToA:
                MoveStart(MoveState.MovingToA);
                break;
            case MoveState.RotatingAtA:
                RotateStart(MoveState.RotatingAtA);
                break;
            default:
                break;
        }

    }


    private void MoveStart(MoveState nextMoveState)
    {
        // Resume the side animations for the length of the phase; StartPause stops them again.
        StartAllRotates();
        StartAllScrolls();
        Debug.Log("[Factory]: MoveStart, " +  nextMoveState);
        if (nextMoveState == MoveState.MovingToA){
            StartCoroutine(MoveToPosition(moveObjectTransform, pointA.position, moveTime));
		}
		else
		{
            StartCoroutine(MoveToPosition(moveObjectTransform, pointB.position, moveTime));
        }
    }

    private void RotateStart(MoveState nextMoveState)
    {
        StartAllRotates();
        StartAllScrolls();

        if (nextMoveState == MoveState.RotatingAtA){
            StartCoroutine(RotateToPosition(moveObjectTransform, pointA.eulerAngles, rotateTime));
        }
        else{
            StartCoroutine(RotateToPosition(moveObjectTransform, pointB.eulerAngles, rotateTime));
        }
    }

    public IEnumerator MoveToPosition(Transform transform, Vector3 position, float timeToMove)
    {
        Debug.Log("[Factory]: MoveToPosition");
        currentMovePos = transform.position;
        moveDestination = position;
        timeLeft = 0.0f; //set timer at 0 to allow lerp
        while(timeLeft < 1.0f){
            // E.g. moveTime 30 with 0.02 s frames adds about 0.00067 per frame, so the move spans
            // roughly 1500 frames.
            timeLeft += Time.deltaTime / timeToMove;
            isMoving = true;
            yield return null;
        }
        // Snap to the exact target, since the last position FixedUpdate applied may be short of
        // it.
        transform.position = position;

        StartPause();
    }

    public IEnumerator RotateToPosition(Transform transform, Vector3 rotation, float timeToMove)
    {
        currentRotatePos = transform.eulerAngles;
        rotateDestination = rotation;
        timeLeft = 0.0f; //set timer at 0 to allow lerp
        while (timeLeft < 1.0f){
            timeLeft += Time.deltaTime / timeToMove;
            isRotating = true;
            yield return null;
        }
        transform.eulerAngles = rotation;

        StartPause();
    }

    private void StartPause()
    {
        isMoving = false;
        isRotating = false;
        StopAllRotates();
        StopAllScrolls();
        // Stops the phase coroutine that called this before starting the pause, so only the pause
        // coroutine remains running.
        StopAllCoroutines();
        StartCoroutine(PauseMovement());
    }

    public IEnumerator PauseMovement()
    {
        yield return new WaitForSeconds(pauseTime);

        MoveComplete();
    }

    private void StartAllRotates()
    {
        ResetRotation(rotateA);
        ResetRotation(rotateB);
        ResetRotation(rotateC);
    }

    private void StopAllRotates()
    {
        StopRotation(rotateA);
        StopRotation(rotateB);
        StopRotation(rotateC);
    }

    private void StartAllScrolls()
    {
        ResetScroll(scrollLeft);
        ResetScroll(scrollRight);
    }

    private void StopAllScrolls()
    {
        StopScroll(scrollLeft);
        StopScroll(scrollRight);
    }

    private void ReverseLeftTrack()
    {
        InvertScroll(scrollLeft);
        ResetScroll(scrollRight);
    }

    private void ReverseRightTrack()
    {
        InvertScroll(scrollRight);
        ResetScroll(scrollLeft);
    }

    /// <summary>
    /// These wrappers skip any spinner or scroll slot left unassigned.
    /// </summary>
    private void StopRotation(RotationConstant rotateScript)
    {
        if(rotateScript != null){
            rotateScript.PauseRotate();
        }
    }

    private void ResetRotation(RotationConstant rotateScript)
    {
        if(rotateScript != null){
            rotateScript.RestartRotate();
        }
    }

    private void StopScroll(TextureScroll texScroll)
    {
        if(texScroll != null){
            texScroll.PauseScroll();
        }
    }

    private void InvertScroll(TextureScroll texScroll)
    {
        if(texScroll == null){
            return;
        }

        texScroll.ScrollX = -texScroll.defaultValues[0];
        texScroll.ScrollY = -texScroll.defaultValues[1];
    }

    private void ResetScroll(TextureScroll texScroll)
    {
        if(texScroll != null){
            texScroll.RestartScroll();
        }
    }

}
