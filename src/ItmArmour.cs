/*
 * Item subtype whose Awake sets subItemCategory to Body.
 */
using UnityEngine;

[System.Serializable]
public class ItmArmour : Item
{
    void Awake()
    {
        subItemCategory = SubItemCategory.Body;
    }
}
