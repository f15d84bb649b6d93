/*
 * Asset holding the starting facts as editable lists of named bool and int key/value pairs. The
 * lists are initialised empty so the asset never holds null lists.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BoolFact
{
    public string Key;
    public bool Value;
}

[System.Serializable]
public class IntFact
{
    public string Key;
    public int Value;
}

[System.Serializable]
[CreateAssetMenu(fileName = "InitialFactsDB", menuName = "ScriptableObjects/InitialFacts", order = 1)]
public class InitialFacts : ScriptableObject
{
    public List<BoolFact> BoolFacts = new List<BoolFact>();
    public List<IntFact> IntFacts = new List<IntFact>();
}
