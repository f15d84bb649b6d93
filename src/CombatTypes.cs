/*
 * Serializable set of five boolean combat flags, of which only spellMissile starts enabled.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class CombatTypes
{
    public bool onlyShootsAtRange;
    public bool prioritisesFriends;
    public bool spellHeal;
    public bool spellBuff;
    public bool spellMissile = true;
}
