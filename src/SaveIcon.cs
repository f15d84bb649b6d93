/*
 * Shows a save indicator by fading the object's CanvasGroup in, holding it, and fading it out, all
 * timed in real seconds so a paused time scale does not stall it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SaveIcon : MonoBehaviour
{
    [SerializeField] private float beginFade;
    [SerializeField] private float decayDelay;
    private CanvasGroup canvasGroup;

    private void Start()
    {
        canvasGroup = gameObject.GetComponent<CanvasGroup>();

        if(canvasGroup == null)
        {
            Debug.LogError("Cannot find Canvas Group");
        }
    }

    public void DisplayIcon()
    {
        // Each call starts its own coroutine; calls during a display run concurrently on the same
        // alpha.
        StartCoroutine(DisplayIconRoutine());
    }

    private IEnumerator DisplayIconRoutine()
    {
        yield return StartCoroutine(Fade(Constants.FADE_ALPHA_OPAQUE,0.1f ));
        // Forces exact full opacity, since the fade loop stops as soon as Approximately matches
        // the target.
        canvasGroup.alpha = 1f;
        yield return new WaitForSecondsRealtime(decayDelay);
        yield return StartCoroutine(Fade(Constants.FADE_ALPHA_TRANSPARENT, 0.1f));
        yield break;
    }

    private IEnumerator Fade(float finalAlpha, float fadeDuration)
    {
        // A zero duration would divide by zero, so the alpha is set directly instead.
        if (fadeDuration != 0f)
        {
            float fadeSpeed = Mathf.Abs(canvasGroup.alpha - finalAlpha) / fadeDuration;
            float timeNow = Time.realtimeSinceStartup;

            while (!Mathf.Approximately(canvasGroup.alpha, finalAlpha))
            {
                var deltaTime = (Time.realtimeSinceStartup - timeNow);
                deltaTime = deltaTime / 10f;
                canvasGroup.alpha =
                    Mathf.MoveTowards(canvasGroup.alpha, finalAlpha, fadeSpeed * deltaTime);

                yield return null;
            }
        }
        else
        {
            canvasGroup.alpha = finalAlpha;
        }
    }

}
