using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Training dummy that shows total damage and a running damage per second. The tally resets after 5
/// seconds without a hit.
/// </summary>
public class CombatDummy : MonoBehaviour
{
    public Animator anim;
    public Text damageText;
    public Text dpsText;

    private float startTime;
    private int totalDamage;
    private float cancelTimer;

    public InfoPrinter infoPrinter;

    private void OnEnable()
    {
        damageText.gameObject.transform.parent.gameObject.SetActive(false);
    }

    public void ApplyDamage(int damage)
    {
        // A hit with no damage counted since the last reset starts a new timing window.
        if (totalDamage == 0 && startTime != 0)
        {
            startTime = Time.time;
        }

        totalDamage += damage;
        damageText.text = totalDamage.ToString();

        anim.SetTrigger("active");
        damageText.gameObject.transform.parent.gameObject.SetActive(true);

        // startTime is zero only before the first hit, so that first hit starts the timing window.
        if (startTime == 0)
        {
            // The reset also zeroes totalDamage and hides the panel, so the first hit's damage is
            // dropped and the display is cleared.
            ResetDPS();
        }

        CalculateDPS(damage);

        // for the tutorial
        if (infoPrinter != null)
        {
            infoPrinter.PrintPageOnlyOnce(0);
        }
    }

    private void Update()
    {
        // While idle the tally resets every 5 seconds; the next hit then starts a new timing
        // window.
        cancelTimer += Time.deltaTime;

        if (cancelTimer > 5f)
        {
            ResetDPS();
        }
    }

    private void ResetDPS()
    {
        cancelTimer = 0;
        totalDamage = 0;
        startTime = Time.time;
        dpsText.text = "0";
        damageText.gameObject.transform.parent.gameObject.SetActive(false);
    }

    private void CalculateDPS(float damage)
    {
        cancelTimer = 0;
        float timeElapsed = Time.time - startTime;

        // The elapsed time is held at 1 second or more, so early hits divide by 1; for example 120
        // damage over 0.4 s shows 120, and 120 over 4 s shows 30.
        timeElapsed = Mathf.Clamp(timeElapsed, 1f, 999f); // prevent division by zero
        int amount = (int)(totalDamage / timeElapsed);
        dpsText.text = amount.ToString();
    }
}
