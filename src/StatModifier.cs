using System;

[Serializable]
public class StatModifier
{
    public int modValue;
    public object source;
    public StatModType modType;
    public StatModScaling scaling;

    public StatModifier(int modValue, StatModType modType, object source, StatModScaling scaling = StatModScaling.Constant)
    {
        this.modValue = modValue;
        this.modType = modType;
        this.source = source;
        this.scaling = scaling;
    }

    public enum StatModScaling
    {
        Constant,
        Linear
    }

    public enum StatModType
    {
        CharacterCreation,      // values set in character creation (beginning stat values) UNTRACKED SO WILL STACK BUGS ON A NEW GAME.
        Equipment,              // Gloves, hats, necklaces etc - STACKS UNTIL REMOVED.
        Drunk,                  // Buffs and temporary debuffs from expeditions - STACKS UNTIL REMOVED.
        ItemBoost                 // Usable modifiers used inside expeditions, such as lockpicks, tool bags etc.
    }
}
