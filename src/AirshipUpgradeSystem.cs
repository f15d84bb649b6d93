using UnityEngine;

/// <summary>
/// The airship page of the craft panel: shows the installed hull, sails and cabin, lets the player
/// pick an airship part from the inventory for a slot, and installs it on the airship.
/// </summary>
public class AirshipUpgradeSystem : MonoSingleton<AirshipUpgradeSystem>
{
    public enum AirshipPartSlot
    {
        Hull,
        Sails,
        Cabin
    }

    [HideInInspector] public AirshipController airship;
    // Set when the player gets the airship deed; the airship consumes it on its next Update.
    [HideInInspector] public bool needsToWarpAirship;

    [Header("Part Slots")]
    public SlotInventory hullSlot;
    public SlotInventory sailsSlot;
    public SlotInventory cabinSlot;

    public void StartSelection()
    {
        MonoSingleton<DelusionInventory>.Instance.activeSelectionMode = DelusionInventory.SelectionMode.AirshipRoot;
        MonoSingleton<DelusionInventory>.Instance.CalculateExitButton();

        hullSlot.itemInst = FindInventoryItem(airship.data.currentHull);
        sailsSlot.itemInst = FindInventoryItem(airship.data.currentSails);
        cabinSlot.itemInst = FindInventoryItem(airship.data.currentCabin);
    }

    /// <summary>
    /// Called by the slot buttons (0 hull, 1 sails, 2 cabin): lists the matching airship parts.
    /// </summary>
    public void ChoosePartSlot(int slot)
    {
        MonoSingleton<DelusionInventory>.Instance.StartAirshipPartSelection((AirshipPartSlot)slot);
    }

    public void SelectItem(ItemInstance itemInst, AirshipPartSlot slot)
    {
        switch (slot)
        {
            case AirshipPartSlot.Hull:
                airship.data.currentHull = itemInst.item.itemID;
                break;
            case AirshipPartSlot.Sails:
                airship.data.currentSails = itemInst.item.itemID;
                break;
            case AirshipPartSlot.Cabin:
                airship.data.currentCabin = itemInst.item.itemID;
                break;
        }

        airship.CalculateAirshipNumbers();
        airship.AssembleShipModel();
    }

    /// <summary>
    /// New game: no warp pending, and a live airship goes back to its default parts.
    /// </summary>
    public void Reset()
    {
        needsToWarpAirship = false;
        if (airship != null)
        {
            airship.data = new AirshipController.SaveData();
            airship.CalculateAirshipNumbers();
            airship.AssembleShipModel();
        }
    }

    private ItemInstance FindInventoryItem(string itemID)
    {
        return MonoSingleton<DelusionInventory>.Instance.inventoryData.inventoryDataList.Find(itemInst => itemInst.item.itemID == itemID);
    }
}
