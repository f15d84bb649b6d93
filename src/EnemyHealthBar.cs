/*
 * Shows one enemy's health and status icons on a single bar. The bar stays fully visible for
 * timeBeforeFade seconds after each display call and then fades out. DisplayEnemyHealthBar stores
 * the enemy, restarts the timer and redraws. Refresh reads that enemy's stats each time it runs,
 * and Update drives the timer and the fade on the shared CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthBar : MonoBehaviour
{
    CanvasGroup canvasGroup;
    public Slider enemyHealthSlider;
    /// <summary>
    /// Seconds of full visibility remaining; while this is positive, Update holds alpha at 1.
    /// </summary>
    public float activeTimer;
    public float timeBeforeFade = 3f;

    //Status Affects
    public GameObject burnIcon;
    public GameObject slowIcon;
    public GameObject poisonIcon;
    public GameObject armourIcon;
    public GameObject charmIcon;
    //Status Affects END

    public EnemyStats currentEnemy;

    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        //Status Effects
        burnIcon.SetActive(false);
        slowIcon.SetActive(false);
        poisonIcon.SetActive(false);
        armourIcon.SetActive(false);
        charmIcon.SetActive(false);
    }

    public void DisplayEnemyHealthBar_BuffRecover(EnemyStats enemyStats)
    {
        // Redraws only when this is the enemy already shown and its visible time has not run out;
        // the timer is not restarted.
        if (currentEnemy != null && activeTimer > 0 && currentEnemy == enemyStats)
        {
            Refresh();
        }
    }

    public void DisplayEnemyHealthBar_BuffDamage(EnemyStats enemyStats)
    {
        // For the enemy already shown, this takes the full display path, so the timer restarts
        // even if the bar had faded.
        if (currentEnemy != null && currentEnemy == enemyStats)
        {
            DisplayEnemyHealthBar(enemyStats);
        }
    }

    void OnDisable()
    {
        if (!Application.isPlaying)
            return;

        // Resetting to hidden means a re-enabled bar stays invisible until the next display call.
        canvasGroup.alpha = 0;
        activeTimer = 0;
    }

    public void DisplayEnemyHealthBar(EnemyStats enemyStats)
    {
        gameObject.SetActive(true);
        currentEnemy = enemyStats;
        activeTimer = timeBeforeFade;
        Refresh();
    }

    void Refresh()
    {
        if (currentEnemy == null) return;

        // Both values are cast to float so the division is not integer division; 30 of 120 health
        // gives 0.25.
        float barPercent = (float)currentEnemy.currentHealth / (float)currentEnemy.maxHealth;
        enemyHealthSlider.value = barPercent;

        Debug.Log("enemyStats.isBurned: " + currentEnemy.isBurned + "enemyStats.isSlowed: " + currentEnemy.isSlowed + "enemyStats.isPoisoned: " + currentEnemy.isPoisoned);
        // A status value above zero shows its icon; the armour icon instead follows the
        // relativeArmourHigh flag.
        if (currentEnemy.isBurned > 0)
        {
            burnIcon.SetActive(true);
        }
        else
        {
            burnIcon.SetActive(false);
        }

        if (currentEnemy.isSlowed > 0)
        {
            slowIcon.SetActive(true);
        }
        else
        {
            slowIcon.SetActive(false);
        }

        if (currentEnemy.isPoisoned > 0)
        {
            poisonIcon.SetActive(true);
        }
        else
        {
            poisonIcon.SetActive(false);
        }

        if (currentEnemy.isCharmed > 0)
        {
            charmIcon.SetActive(true);
        }
        else
        {
            charmIcon.SetActive(false);
        }

        if (currentEnemy.relativeArmourHigh)
        {
            armourIcon.SetActive(true);
        }
        else
        {
            armourIcon.SetActive(false);
        }
    }

    void Update()
    {
        // With timeBeforeFade at 3, alpha stays at 1 for 3 seconds, then drops by the frame time
        // each frame and reaches 0 about a second later.
        if (activeTimer > 0)
        {
            activeTimer -= Time.deltaTime;
            canvasGroup.alpha = 1;
        }
        else if (canvasGroup.alpha > 0)
        {
            canvasGroup.alpha -= Time.deltaTime;
        }
    }
}
