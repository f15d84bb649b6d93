/*
 * Plain data types: FogSettings is a serializable fog start, end distance and color that
 * DelusionDayNight uses for its default and replacement fog. DiceResult pairs the required and
 * rolled DiceNumber with success and near-miss flags set by its constructor.
 */
using System;

[Serializable]
public class FogSettings
{
    public float fogStart = 100;
    public float fogDistance = 1200;
    /// <summary>
    /// Color takes 0-1 floats, so these byte values are divided by 255.
    /// </summary>
    public UnityEngine.Color fogColor = new UnityEngine.Color(0x9c / 255f, 0x21 / 255f, 0x25 / 255f, 0xff / 255f);
}

public class DiceResult
{
    public DiceNumber requiredNumber;
    public DiceNumber resultNumber;

    public bool isSuccess;
    public bool isNearMiss;

    public DiceResult(DiceNumber requiredNum, DiceNumber resultNum, bool isSuccess, bool isNearMiss)
    {
        this.requiredNumber = requiredNum;
        this.resultNumber = resultNum;

        this.isSuccess = isSuccess;
        this.isNearMiss = isNearMiss;
    }
}
