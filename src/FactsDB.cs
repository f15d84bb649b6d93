/*
 * Keeps the game's facts, named bool and int values, in two dictionaries, and reports every write
 * through events on the DelusionQuest singleton and a fact trigger on DelusionSave. Facts start
 * either from the InitialFactsDB config via ResetFacts or from saved data via LoadFacts.
 * GetFactsSaveData flattens them back into parallel key and value lists for saving. The static
 * helpers answer conditions given as strings: they parse the value, read the FactDB held by
 * DelusionSave, and compare.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

/// <summary>
/// These UnityEvent subclasses are concrete and [Serializable] so Unity can serialise them and show
/// them in the Inspector, which it does not do for generic UnityEvent types directly.
/// </summary>
[Serializable]
public class FactUpdatedEvent : UnityEvent<string> { }

[Serializable]
public class FactIntStateEvent : UnityEvent<string, int> { }

[Serializable]
public class FactBoolStateEvent : UnityEvent<string, bool> { }

[Serializable]
public class FactFloatStateEvent : UnityEvent<string, float> { }

/// <summary>
/// Stores facts as parallel lists because Unity's serialiser does not handle dictionaries; entry i
/// of each key list pairs with entry i of its value list.
/// </summary>
[Serializable]
public class FactSaveData
{
    public List<string> BoolFactKeys = new List<string>();
    public List<bool> BoolFactValues = new List<bool>();

    public List<string> IntFactKeys = new List<string>();
    public List<int> IntFactValues = new List<int>();
}

public class FactDB
{
    /// <summary>
    /// Bool and int facts live in separate dictionaries, so the same key can exist in both with
    /// unrelated values.
    /// </summary>
    Dictionary<string, bool> m_boolFacts = new Dictionary<string, bool>();
    Dictionary<string, int> m_intFacts = new Dictionary<string, int>();

    /// <summary>
    /// Clears both stores before seeding, because Add throws on a key that is already present. A
    /// key repeated within the config throws the same way.
    /// </summary>
    public void ResetFacts()
    {
        m_boolFacts.Clear();
        m_intFacts.Clear();

        var config = MonoSingleton<DelusionSave>.Instance.InitialFactsDB;
        for (int i = 0; i < config.BoolFacts.Count; i++)
        {
            m_boolFacts.Add(config.BoolFacts[i].Key, config.BoolFacts[i].Value);
        }
        for (int i = 0; i < config.IntFacts.Count; i++)
        {
            m_intFacts.Add(config.IntFacts[i].Key, config.IntFacts[i].Value);
        }
    }

    /// <summary>
    /// Replaces all facts with the saved ones. Keys pair with values by index, so each value list
    /// must be at least as long as its key list, and a repeated key throws from Add. No events fire
    /// here, unlike SetFact.
    /// </summary>
    public void LoadFacts(FactSaveData data)
    {
        m_boolFacts.Clear();
        m_intFacts.Clear();

        for (int i = 0; i < data.BoolFactKeys.Count; i++)
        {
            m_boolFacts.Add(data.BoolFactKeys[i], data.BoolFactValues[i]);
        }

        for (int i = 0; i < data.IntFactKeys.Count; i++)
        {
            m_intFacts.Add(data.IntFactKeys[i], data.IntFactValues[i]);
        }
    }

    /// <summary>
    /// Dictionary Keys and Values enumerate in the same order, so the lists come out aligned by
    /// index, as LoadFacts expects.
    /// </summary>
    public FactSaveData GetFactsSaveData()
    {
        var saveData = new FactSaveData();

        saveData.BoolFactKeys.AddRange(m_boolFacts.Keys);
        saveData.BoolFactValues.AddRange(m_boolFacts.Values);

        saveData.IntFactKeys.AddRange(m_intFacts.Keys);
        saveData.IntFactValues.AddRange(m_intFacts.Values);

        return saveData;
    }

    /// <summary>
    /// Adds or overwrites, then always fires FactUpdated, FactBoolState and the save's fact
    /// trigger, in that order, even when the value did not change. The console and log echo only in
    /// debug mode.
    /// </summary>
    public void SetFact(string key, bool value)
    {
        if (m_boolFacts.ContainsKey(key))
        {
            m_boolFacts[key] = value;
        }
        else
        {
            m_boolFacts.Add(key, value);
        }

        MonoSingleton<DelusionQuest>.Instance.FactUpdated.Invoke(key);
        MonoSingleton<DelusionQuest>.Instance.FactBoolState.Invoke(key, value);
        MonoSingleton<DelusionSave>.Instance.TriggerFactEvent();

        if(MonoSingleton<DelusionManager>.instance.debugMode)
        {
            MonoSingleton<DelusionNote>.Instance.ConsoleLine(key + " = " + value.ToString());
            Debug.Log("[FACT]: " + key + " = " + value.ToString());
        }
    }

    /// <summary>
    /// changed tracks whether the value went up, not whether it differed. Overwriting 2 with 5
    /// fires FactItemAdded, while 5 with 2 or 5 with 5 fires FactItemRemoved. A new key counts as
    /// an increase only above 0, so creating a fact at 0 also fires FactItemRemoved.
    /// </summary>
    public void SetFact(string key, int value)
    {
        bool changed = true;

        if (m_intFacts.ContainsKey(key))
        {
            int oldValue = m_intFacts[key];
            m_intFacts[key] = value;

            changed = value > oldValue;
        }
        else
        {
            m_intFacts.Add(key, value); // initial values.
            changed = value > 0;
        }

        MonoSingleton<DelusionQuest>.Instance.FactUpdated.Invoke(key);
        MonoSingleton<DelusionQuest>.Instance.FactIntState.Invoke(key, value);
        MonoSingleton<DelusionSave>.Instance.TriggerFactEvent();

        if (changed)
        {
            MonoSingleton<DelusionQuest>.Instance.FactItemAdded.Invoke(key);
        }
        else
        {
            MonoSingleton<DelusionQuest>.Instance.FactItemRemoved.Invoke(key);
        }

        // Unlike the bool overload, this console line is written on every call, not only in debug
        // mode.
        MonoSingleton<DelusionNote>.Instance.FactConsoleLine(key + " = " + value);
    }

    /// <summary>
    /// Adds to an int fact through the FactDB held by DelusionSave rather than this instance; a
    /// missing fact is created with addedValue as its value. Returns true only if the fact already
    /// existed. For example, 3 plus 2 stores 5 and fires FactItemAdded, while creating a fact at -1
    /// fires FactItemRemoved.
    /// </summary>
    public bool ChangeOrCreateIntFact(string factKey, int addedValue)
    {

        if(MonoSingleton<DelusionSave>.Instance.Facts.GetFact(factKey, out int currentValue))
        {
            int newValue = currentValue + addedValue;
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factKey, newValue);
            return true;

        } else
        {
            MonoSingleton<DelusionSave>.Instance.Facts.SetFact(factKey, addedValue);
            return false;
        }
    }
    /// <summary>
    /// The out value falls back to false (or 0 in the int overload) when the key is absent, so the
    /// return value is the only sign of presence.
    /// </summary>
    public bool GetFact(string key, out bool value)
    {
        value = false;

        if (!m_boolFacts.ContainsKey(key)) return false;

        value = m_boolFacts[key];
        return true;
    }

    public bool GetFact(string key, out int value)
    {
        value = 0;

        if (!m_intFacts.ContainsKey(key)) return false;

        value = m_intFacts[key];
        return true;
    }

    public void CheckAllFactsInDebugLog()
    {
        Debug.Log("m_boolFacts contains " + m_boolFacts.Count + " and m_intFacts contains " + m_intFacts.Count);

        foreach(KeyValuePair<string, bool> _bool in m_boolFacts)
        {
            Debug.Log(_bool.Key + " (bool) is: " + _bool.Value);
        }

        foreach(KeyValuePair<string, int> _int in m_intFacts)
        {
            Debug.Log(_int.Key + " (int) is: " + _int.Value);
        }
    }

    /// <summary>
    /// These return the live dictionaries, so changes made through them skip the events and save
    /// trigger that SetFact fires.
    /// </summary>
    public Dictionary<string, int> GetIntFacts() { return m_intFacts; }
    public Dictionary<string, bool> GetBoolFacts() { return m_boolFacts; }

    /// <summary>
    /// A value made only of digits is read as an int fact, and anything else as a bool fact. A
    /// digit string too large for int fails TryParse and returns false. A signed value such as "-1"
    /// is not all digits, so it goes to bool.TryParse, fails, and also returns false. A fact that
    /// is not stored returns ifNull.
    /// </summary>
    public static bool ValidateFactCondition(string FactKey, string FactVal, EFactValueCondition Condition, bool ifNull = false)
    {
        if(FactVal.All(char.IsDigit))
        {
            if(int.TryParse(FactVal, out int factValue))
            {
                if(MonoSingleton<DelusionSave>.Instance.Facts.GetFact(FactKey, out int currentValue))
                {
                    Debug.Log("[VALIDATING FACT] --- key: " + FactKey + " value: " + currentValue + "  comparison: " + Condition.ToString() + " " + factValue);
                    switch(Condition)
                    {
                        case EFactValueCondition.Equal:
                            return factValue == currentValue;
                        case EFactValueCondition.Less:
                            return currentValue < factValue;
                        case EFactValueCondition.More: 
                            return currentValue > factValue;
                        case EFactValueCondition.NotEqual:
                            return factValue != currentValue;
                        // A condition outside the four cases breaks out and reaches the final
                        // return false.
                        default:
                        break;
                    }
                }
                else
                {
                    return ifNull;
                }
            }

        } else
        {
            if(bool.TryParse(FactVal, out bool factValue))
            {
                if(MonoSingleton<DelusionSave>.Instance.Facts.GetFact(FactKey, out bool currentValue))
                {
                    Debug.Log("[VALIDATING FACT] --- key: " + FactKey + " value: " + currentValue.ToString() + "  comparison: " + Condition.ToString() + " " + factValue.ToString());
                    switch(Condition)
                    {
                        case EFactValueCondition.Equal:
                            return factValue == currentValue;
                        // Ordering has no meaning for bools, so Less and More are always false.
                        case EFactValueCondition.Less:
                            return false;
                        case EFactValueCondition.More:
                            return false;
                        case EFactValueCondition.NotEqual:
                            return factValue != currentValue;
                        default:
                        break;
                    }
                    // Reached only when Condition matches none of the cases, and then treated as
                    // Equal, unlike the int branch, which returns false.
                    return factValue == currentValue;
                }
                else
                {
                    return ifNull;
                }
            }
        }
        return false;   // Couldnt parse anything, so false.
    }

    /// <summary>
    /// Compares the player's charm skill with the parsed requirement; for example, a requirement of
    /// 5 against a skill of 7 is true for More and NotEqual. The requirement goes to DelusionNote
    /// before the comparison whenever it parses. An unparsable value returns false without that
    /// call.
    /// </summary>
    public static bool ValidateCharmCondition(string CharmVal, EFactValueCondition Condition)
    {
        if(int.TryParse(CharmVal, out int charmReq))
        {
            var currentValue = MonoSingleton<DelusionStats>.Instance.GetCharmSkill();
            MonoSingleton<DelusionNote>.Instance.SetCharmInt(charmReq);

            switch(Condition)
            {
                case EFactValueCondition.Equal:
                    return currentValue == charmReq;
                case EFactValueCondition.Less:
                    return currentValue < charmReq;
                case EFactValueCondition.More:
                    return currentValue > charmReq;
                case EFactValueCondition.NotEqual:
                    return currentValue != charmReq;
                default:
                    return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks only that a fact of the type implied by FactVal exists, ignoring its value.
    /// bool.TryParse is tried first, so "true" or "False" check the bool store. An integer string,
    /// signed or not, checks the int store; anything else gives false.
    /// </summary>
    public static bool DoesFactExist(string FactKey, string FactVal)
    {
        if(bool.TryParse(FactVal, out bool b))
        {
            return MonoSingleton<DelusionSave>.Instance.Facts.GetFact(FactKey, out bool w) ? true : false;
        }
        if(int.TryParse(FactVal, out int i))
        {
            return MonoSingleton<DelusionSave>.Instance.Facts.GetFact(FactKey, out int x) ? true : false;
        }
        return false;
    }
}
