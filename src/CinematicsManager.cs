using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Sits in world to provide a scene manager of disabling all scenes except the one to be played
/// Fixes timelines not playing after the first time
/// </summary>
public class CinematicsManager : MonoBehaviour
{
    private PlayableDirector currentlyPlaying;

    [Header("Cinematic Scenes")]
    public PlayableDirector fortressScene;
    public PlayableDirector cutterLiftoff;
    public PlayableDirector angelAwaken;
    public PlayableDirector velaKillPlayer;
    public GameObject cinemachineCamera;

    /// <summary>
    /// Starts with every cinematic director off and reset to the beginning.
    /// </summary>
    void Start()
    {
        DisableAllScenes();
    }

    //Call this through event on cinematic end as well
    public void DisableAllScenes()
    {
        // The playing scene is reset first so it is cleared even if it is not one of the four
        // fields.
        ResetScene(currentlyPlaying);
        ResetScene(fortressScene);
        ResetScene(cutterLiftoff);
        ResetScene(angelAwaken);
        ResetScene(velaKillPlayer);
        currentlyPlaying = null;
        cinemachineCamera.SetActive(false);
    }

    void ResetScene(PlayableDirector director)
    {
        if (director == null) { return; }
        director.time = 0;
        director.gameObject.SetActive(false);
        // Unsubscribing here keeps replays from stacking duplicate stopped handlers.
        director.stopped -= SceneHasStopped;
    }

    public void PlayScene(PlayableDirector sceneToPlay)
    {
        DelusionDialogueNEW.Instance.DialogueController.EndDialogue();
        // The manager may be inactive, so it turns itself back on before playing.
        gameObject.SetActive(true);
        cinemachineCamera.SetActive(true);
        sceneToPlay.gameObject.SetActive(true);
        currentlyPlaying = sceneToPlay;
        sceneToPlay.time = 0;
        // Evaluate applies frame zero before Play so the first rendered frame is the scene start.
        sceneToPlay.Evaluate();
        sceneToPlay.Play();
        sceneToPlay.stopped += SceneHasStopped;
    }

    public void SceneHasStopped(PlayableDirector directorStopped)
    {
        // Stops from directors other than the current one are ignored.
        if(directorStopped == currentlyPlaying)
        {
            DelusionCinematics.Instance.WorldCinematicEnded();
        }
    }
}
