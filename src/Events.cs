/*
 * Serializable UnityEvent subclasses with fixed argument types, so listeners for state changes,
 * scene switches, dice rolls, respawns and new days can be wired in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class Events
{
    [Serializable]
    public class EventGameState : UnityEvent<DelusionManager.GameState, DelusionManager.GameState> { }
    [Serializable]
    public class EventSceneSwitch : UnityEvent<string> { }
    [Serializable]
    public class DiceRollComplete : UnityEvent<bool> { }
    [Serializable]
    public class RespawnEnemies : UnityEvent { }
    [Serializable]
    public class NewDay : UnityEvent<int> { }
}
