/*
 * Shows the picks/maxPicks count, such as 3/5, fading it in when revealed and out after the hang
 * time. The static instance points to the most recently awakened display. RevealPickDisplay sets
 * the timer, and Update tints the text and images by a shared fade value, deactivating the parent
 * once it is fully faded.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockpickCounterDisplay : MonoBehaviour
{
    public Text lockpickText;
    public Image[] lockpickImages;
    public GameObject lockpickParent;
    public CharacterStats characterStats;

    public static LockpickCounterDisplay instance;

    private float timer;
    private float fade;

    private void Awake()
    {
        instance = this;
        lockpickParent.SetActive(false);
    }

    public void RevealPickDisplay(float hangTime)
    {
        // Taking the maximum keeps whichever remaining time is longer, so a short reveal cannot
        // cut a longer one short.
        timer = Mathf.Max(timer, hangTime);
        UpdateText();

        lockpickParent.SetActive(true);
    }

    void UpdateText()
    {
        lockpickText.text = characterStats.picks.ToString() + "/" + characterStats.maxPicks.ToString();
    }

    /// <summary>
    /// At 12 per second a full fade-in takes about 1/12 s; at 6 per second a fade-out takes about
    /// 1/6 s.
    /// </summary>
    private const float fadeInRate = 12f;
    private const float fadeOutRate = 6f;

    void UpdateFade()
    {
        // fade can step past 0 or 1 in a frame, so it is clamped before being used as alpha.
        Color tintColour = new Color(1f, 1f, 1f, Mathf.Clamp01(fade));
        lockpickText.color = tintColour;
        for (int i = 0; i < lockpickImages.Length; i++)
        {
            lockpickImages[i].color = tintColour;
        }
    }

    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            if (fade < 1f)
            {
                fade += Time.deltaTime * fadeInRate;
                UpdateFade();
            }
        }
        else
        {
            if (fade > 0f)
            {
                fade -= Time.deltaTime * fadeOutRate;
                UpdateFade();
                if (fade <= 0f) { lockpickParent.SetActive(false); }
            }
        }
    }
}
