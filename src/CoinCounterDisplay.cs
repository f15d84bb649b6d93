/*
 * A pop-up coin counter. RevealCoinDisplay refreshes the text, sets a hang timer and shows the
 * parent. While the timer runs, Update fades the text and images in at 12 per second; afterwards
 * it fades them out at 6 per second. The parent is hidden when fade reaches zero. Awake registers
 * the static instance and hides the display.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinCounterDisplay : MonoBehaviour
{
    public Text coinText;
    public Image[] coinImages;
    public GameObject coinParent;
    public CharacterStats characterStats;

    public static CoinCounterDisplay instance;

    private float timer;
    private float fade;
    private const float fadeInRate = 12.0f;
    private const float fadeOutRate = 6.0f;

    private void Awake()
    {
        instance = this;
        coinParent.SetActive(false);
    }

    public void RevealCoinDisplay(float hangTime = 3f)
    {
        // Max keeps a shorter reveal from cutting a longer one; with 2 seconds left, a reveal with
        // hangTime 1 leaves the timer at 2.
        timer = Mathf.Max(timer, hangTime);

        UpdateText();
        coinParent.SetActive(true);
    }

    private void UpdateText()
    {
        coinText.text = characterStats.coin.ToString();
    }

    private void UpdateFade()
    {
        // Fade can overshoot past 1 or drop below 0 in a frame, so the alpha is clamped to 0–1.
        Color about = new Color(1, 1, 1, Mathf.Clamp01(fade));
        coinText.color = about;

        for (int i = 0; i < coinImages.Length; i++)
        {
            coinImages[i].color = about;
        }
    }

    private void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;

            if (fade < 1.0f)
            {
                fade += Time.deltaTime * fadeInRate;
                UpdateFade();
            }
        }
        else
        {
            if (fade > 0.0f)
            {
                fade -= Time.deltaTime * fadeOutRate;
                UpdateFade();

                if (fade <= 0.0f)
                {
                    coinParent.SetActive(false);
                }
            }
        }
    }
}
