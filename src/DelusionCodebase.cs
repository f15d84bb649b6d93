using System;

/// <summary>
/// Default linear fog for a region: start and end distance in world units plus colour.
/// </summary>
[Serializable]
public class FogSettings
{
    public float fogStart = 100;
    public float fogDistance = 1200;
    /// <summary>
    /// Color takes 0-1 floats, so these values are not read as bytes.
    /// </summary>
    public UnityEngine.Color fogColor = new UnityEngine.Color(0x9c, 0x21, 0x25, 0xff);
}

/// <summary>
/// Outcome of a dice check: the required and rolled numbers with success and near-miss flags.
/// </summary>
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
