using UnityEngine;

/// <summary>
/// Save crystal. Using it makes it the player's save point (the home spell returns here) and saves
/// the game; any other crystal being used switches this one off.
/// </summary>
public class CrystalSavePoint : UsableBase
{
    public string crystalSaveID;
    public Transform spawnPointTransform;
    [HideInInspector]
    public bool pointActive;

    public override void OnStart()
    {
        base.OnStart();
        MonoSingleton<DelusionStats>.Instance.OnSavePointChanged += SavePointChanged;
    }

    private void OnDestroy()
    {
        if (MonoSingleton<DelusionStats>.Instance != null)
        {
            MonoSingleton<DelusionStats>.Instance.OnSavePointChanged -= SavePointChanged;
        }
    }

    public override void PlayerUse()
    {
        base.PlayerUse();
        ActivateObject();
    }

    /// <summary>
    /// ChangeSavePoint raises OnSavePointChanged first, which clears every crystal including this
    /// one, so the flag is set after it.
    /// </summary>
    public override void ActivateObject()
    {
        base.ActivateObject();
        MonoSingleton<DelusionStats>.Instance.ChangeSavePoint(crystalSaveID);
        pointActive = true;
        MonoSingleton<DelusionPlayerActions>.Instance.isAtSavePoint = true;
        MonoSingleton<DelusionSave>.Instance.Save();
    }

    public void OverrideActive(bool isActive)
    {
        pointActive = isActive;
    }

    private void SavePointChanged()
    {
        pointActive = false;
    }
}
