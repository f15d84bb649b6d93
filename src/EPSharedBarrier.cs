/*
 * Merges several zones' transition values into one state that subclasses apply through
 * SetTransAmt. Each zone registers for an index starting at 1, and every update passes the maximum
 * over all zones, so values 0.2 and 1 give 1 and the barrier reaches 0 only when every zone does.
 */
using System.Collections.Generic;
using UnityEngine;

public class EPSharedBarrier : MonoBehaviour
{
    List<float> zones = new List<float>();

    protected virtual void SetTransAmt(float f)
    {

    }

    protected virtual void Init()
    {

    }

    public void SetAmt(int zoneIndex, float progress)
    {
        zones[zoneIndex] = progress;
        UpdateTransAmt();
    }

    public void TransitionEnd(int zoneIndex, bool fadeIn)
    {
        zones[zoneIndex] = fadeIn ? 0 : 1;
        UpdateTransAmt();
    }

    public int InitZoneAndGetIndex()
    {
        zones.Add(1);
        int n = zones.Count - 1;
        Init();
        return n;
    }

    void UpdateTransAmt()
    {
        float maxValue = 0;
        for (int i = 0; i < zones.Count; i++)
        {
            maxValue = Mathf.Max(maxValue, zones[i]);
        }
        SetTransAmt(maxValue);
    }
}
