/*
 * A usable tree whose fruit can be eaten for health, mana and stamina changes and can then regrow
 * after a countdown in days. Its RespawnTimer holds both whether fruit is present (IsActive) and
 * the days left, and it is the state that gets saved. Day-night events drive it: each passed day
 * lowers the countdown and resting checks whether to spawn. Activate and Deactivate gate
 * everything through canFruit, hiding the fruit while off.
 */
using UnityEngine;

public class FruitTree : UsableBase, ISaveable
{
    [Header(" • Stats")]
    public int healHP = 0;
    public int healMP = 0;
    public int healSP = 0;
    public bool canRespawn;

    [Header(" • Respawn Timer")]
    public RespawnTimer respawn = new RespawnTimer();
    public int maxDaysUntilRespawn = 3;
    /// <summary>
    /// Off while the tree is deactivated; use, day counting, resting and spawning all check it.
    /// </summary>
    private bool canFruit = true;

    [Header(" • Refs")]
    public AudioClip itemPickupSound;
    public GameObject fruitModel;
    private Collider col;

    public void Awake()
    {
        // Cached so SetFruitExists can switch the collider together with the fruit model.
        col = GetComponent<Collider>();
    }

    private void OnEnable()
    {
        MonoSingleton<DelusionDayNight>.Instance.DayPassed += DayPassed;
        MonoSingleton<DelusionDayNight>.Instance.OnRest += PlayerRest;
    }

    private void OnDisable()
    {
        if (MonoSingleton<DelusionDayNight>.Instance != null)
        {
            MonoSingleton<DelusionDayNight>.Instance.DayPassed -= DayPassed;
            MonoSingleton<DelusionDayNight>.Instance.OnRest -= PlayerRest;
        }
    }

    public void Activate()
    {
        canFruit = true;
        // Passes true so fruit that is still present, or whose countdown has finished, shows again
        // at once.
        CheckRespawn(true);
    }

    public void Deactivate()
    {
        canFruit = false;
        SetFruitExists(false);
    }

    private void EatFruit()
    {
        // Marks the fruit as gone before the effects, so the tree holds no fruit after one use.
        respawn.ToggleActivate(false);
        SetFruitExists(false);
        MonoSingleton<DelusionAudio>.Instance.PlayAudio(itemPickupSound);
        if (healHP != 0)
        {
            MonoSingleton<DelusionStats>.instance.ChangeHealth(healHP, false);
        }
        if (healMP != 0)
        {
            MonoSingleton<DelusionStats>.instance.ChangeMana(healMP);
        }
        if (healSP != 0)
        {
            MonoSingleton<DelusionStats>.instance.ChangeStaminaThreshold(healSP);
        }
        MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconAlchemy"),MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_FRUIT"));

        // Restarts the countdown, e.g. with 3 it takes three passed days to reach 0 and the next
        // rest spawns the fruit; trees that cannot respawn keep their countdown unchanged.
        if (canRespawn)
            respawn.OverrideDaysUntilSpawn(maxDaysUntilRespawn);
    }

    public void SpawnFruit()
    {
        if (!canFruit)
            return;
        respawn.ToggleActivate(true);
        SetFruitExists(true);
    }

    private void SetFruitExists(bool b)
    {
        col.enabled = b;
        fruitModel.SetActive(b);
    }

    public override void PlayerUse()
    {
        // if the season is wrong, don't spawn...
        if (!canFruit)
            return;

        // Fruit present means it can be eaten; otherwise only the picked note shows.
        if (respawn.IsActive())
            ActivateObject();
        else
        {
            MonoSingleton<DelusionNote>.Instance.StartNewNote(MonoSingleton<DelusionItemDatabase>.Instance.ReturnSprite("IconAlchemy"), MonoSingleton<DelusionTextFiles>.Instance.GetText("NOTE_HERB_PICKED"));
        }
    }

    public override void ActivateObject()
    {
        base.ActivateObject();
        // eat the fruit
        EatFruit();
    }

    private void PlayerRest()
    {
        if (canFruit) CheckRespawn();
    }

    private void DayPassed()
    {
        // The countdown runs only while the fruit is gone and stops at 0.
        if (canFruit && !respawn.IsActive() && canRespawn && respawn.daysUntilRespawn > 0)
            respawn.ReduceDaysUntilSpawn();
    }

    public void CheckRespawn()
    {
        CheckRespawn(false);
    }

    public void CheckRespawn(bool ignoreIfAlreadySpawned)
    {
        // if it's not active, or if BECOMING active (forced respawn, even if not dead)...
        if (ignoreIfAlreadySpawned || !respawn.IsActive())
        {
            // Spawns once the countdown has reached zero, or shows fruit that is still present;
            // trees with canRespawn false never regrow here.
            if ((canRespawn && respawn.daysUntilRespawn <= 0) || respawn.IsActive())
            {
                SpawnFruit();
            }
        }
    }


    // ----------


    object ISaveable.CaptureState()
    {
        if (respawn == null)
            return null;

        // Unchanged timers save nothing.
        if (!respawn.CheckDefaultChanged())
        {
            Debug.Log("[Saving] " + gameObject.name + " has not had default data changed, so is not saving.");
            return null;
        }

        return respawn;
    }

    void ISaveable.RestoreState(object state)
    {
        if (state is RespawnTimer)
            respawn = (RespawnTimer)state;

        // A restored tree without fruit hides its model and collider.
        if (!respawn.IsActive())
            SetFruitExists(false);
    }
}
