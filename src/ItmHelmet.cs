/*
 * Item subtype whose Awake sets subItemCategory to Head.
 */
using UnityEngine;

[System.Serializable]
public class ItmHelmet : Item
{
    void Awake()
    {
        subItemCategory = SubItemCategory.Head;
    }
}
