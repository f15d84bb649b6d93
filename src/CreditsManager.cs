/*
 * Plays the credits timeline on enable and tells the cinematics singleton when the credits start
 * and when the director stops.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CreditsManager : MonoBehaviour
{
    public PlayableDirector director;

    void OnEnable()
    {
        // Forces the time scale to 1 so scaled time advances even if the game was paused.
        Time.timeScale = 1.0f;
        PlayScene();
    }

    void OnDisable()
    {
        // Ensure that when scene is stopped by other means, this class doesn't persist incorrectly
        director.stopped -= SceneHasStopped;
    }

    public void PlayScene()
    {
        MonoSingleton<DelusionCinematics>.Instance.StartCredits();

        director.gameObject.SetActive(true);
        director.Play();

        // The handler is attached after Play starts; OnDisable removes it.
        director.stopped += SceneHasStopped;
    }

    public void SceneHasStopped(PlayableDirector directorStopped)
    {
        Debug.Log("Stopped!");

        MonoSingleton<DelusionCinematics>.Instance.EndCredits();
    }
}
