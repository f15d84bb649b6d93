/*
 * Item subtype set to Useable in Awake, adding a potion type and a use value that defaults to 1.
 */
using UnityEngine;

[System.Serializable]
public class ItmPotion : Item
{
    void Awake()
    {
        subItemCategory = SubItemCategory.Useable;
    }

    public enum PotionType
    {
        health,
        mana,
        fatigue,
        luck
    }

    public PotionType potionType;

    public int useValue = 1;
}
