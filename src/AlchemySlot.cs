using System;

/// <summary>
/// The three slots of the alchemy panel; ItemA is the reset value.
/// </summary>
[Serializable]
public enum AlchemySlot
{
    ItemA,
    ItemB,
    EndItem
}
