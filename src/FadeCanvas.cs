using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen fades to and from opaque that use unscaled time, so they still run while the game is
/// paused.
/// </summary>
public class FadeCanvas : MonoBehaviour
{
    [Header("Canvas Stuff")]
    public GameObject fadeScreenCanvas;

    public CanvasGroup faderCanvasGroup;
    public GameObject loadingArtwork;

    //Fade Stuff
    public float setFadeDuration = 1;

    private float generalFadeTimer = 1;

    //Fade Stuff End

    /// <summary>
    /// A timed fade
    /// </summary>
    public void StartScreenFade(float timer, bool hasArtwork)
    {
        loadingArtwork.SetActive(hasArtwork);
        generalFadeTimer = timer;

        // Cancels any fade in progress so that two fades don't fight over the alpha.
        StopAllCoroutines();
        StartCoroutine(GeneralScreenFadeTimer());
    }

    /// <summary>
    /// A timed fade with a condition
    /// </summary>
    public void StartScreenFadeWhile(float timer, System.Func<bool> condition, bool hasArtwork)
    {
        loadingArtwork.SetActive(hasArtwork);
        generalFadeTimer = timer;

        StopAllCoroutines();
        StartCoroutine(GeneralScreenFadeWhile(condition));
    }

    /// <summary>
    /// Fade out for given timer
    /// </summary>
    private IEnumerator GeneralScreenFadeTimer()
    {
        // The fade-in is not awaited. The screen fades back out generalFadeTimer seconds after the
        // start, whether or not it has reached full opacity.
        StartCoroutine(Fade(1f, generalFadeTimer));

        yield return new WaitForSecondsRealtime(generalFadeTimer);
        
        StartCoroutine(Fade(0, generalFadeTimer));
        // Reported as soon as the fade-out starts, not when it ends.
        FadeCompleteEvent();
    }

    /// <summary>
    /// Fade out until condition is met
    /// </summary>
    private IEnumerator GeneralScreenFadeWhile(System.Func<bool> condition)
    {
        // Unlike the timed version, this waits for the fade-in to finish, then the hold time, then
        // for the condition to turn false.
        yield return StartCoroutine(Fade(1f, generalFadeTimer));

        yield return new WaitForSecondsRealtime(generalFadeTimer);

        yield return new WaitWhile(condition);

        StartCoroutine(Fade(0f, generalFadeTimer));
        FadeCompleteEvent();
    }

    private void FadeCompleteEvent()
    {
        MonoSingleton<DelusionGUI>.Instance.ScreenFadeCompleted();
    }

    private IEnumerator Fade(float finalAlpha, float fadeDuration)
    {
        fadeScreenCanvas.SetActive(true);
        // Make sure the Canvas blocks raycasts - this is something that I often forget, but is important when fading to a transparent alpha.
        this.faderCanvasGroup.blocksRaycasts = true;

        float fadeSpeed = Mathf.Abs(this.faderCanvasGroup.alpha - finalAlpha) / fadeDuration;
        while (!Mathf.Approximately(this.faderCanvasGroup.alpha, finalAlpha))
        {
            // The step is the unscaled time since the last frame, so the fade lasts fadeDuration
            // even while the game is paused.
            var timeDelta = Time.unscaledDeltaTime;
            this.faderCanvasGroup.alpha = Mathf.MoveTowards(this.faderCanvasGroup.alpha, finalAlpha, fadeSpeed * timeDelta);
            yield return null;
        }

        // Once the Canvas is faded out, the blocksRaycasts is set to false so that input isn't disabled.
        this.faderCanvasGroup.blocksRaycasts = false;
    }
}
