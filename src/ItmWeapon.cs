/*
 * Item subtype set to Weapon in Awake, adding a sword-or-bow weapon type.
 */
using UnityEngine;

[System.Serializable]
public class ItmWeapon : Item
{
    void Awake()
    {
        subItemCategory = SubItemCategory.Weapon;
    }

    public enum WeaponType
    {
        sword,
        bow
    }

    public WeaponType weaponType;
}
