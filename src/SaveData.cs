/*
 * Holds one saved value of each kind (int, float, bool) plus an active flag for an object whose
 * state must persist, with setters that also mark the record as changed.
 */
using System;
using UnityEngine;

[Serializable]
public class SaveData //For any object that needs to save state on death, store it in this class
{
    /// <summary>
    /// Set by every setter and never cleared here, so once any value is written CheckDefaultChanged
    /// stays true, even if the write restored the starting value.
    /// </summary>
    private bool isChangedFromDefault = false;

    private bool isActive;
    private int saveInt;
    private float saveFloat;
    private bool saveBool;

    public void ToggleActivate(bool newValue)
    {
        isActive = newValue;
        isChangedFromDefault = true;
    }

    public bool IsActive()
    {
        return isActive;
    }

    public bool CheckDefaultChanged()
    {
        if (isChangedFromDefault == true) return true;
        return false;
    }

    public void ChangeValue(int newInt)
    {
        saveInt = newInt;
        isChangedFromDefault = true;
    }

    public void ChangeValue(float newFloat)
    {
        saveFloat = newFloat;
        isChangedFromDefault = true;
    }

    public void ChangeValue(bool newBool)
    {
        saveBool = newBool;
        isChangedFromDefault = true;
    }

    public bool ReturnBool()
    {
        return saveBool;
    }

    public int ReturnInt()
    {
        return saveInt;
    }

    public float ReturnFloat()
    {
        return saveFloat;
    }

}
