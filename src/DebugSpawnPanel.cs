/*
 * A debug teleport panel. On enable it copies spawn-point names from the player-actions singleton
 * onto the label array. Parameterless wrappers for indices 0 to 33 each call RespawnAtPoint, which
 * closes the GUI and moves the player to that point's transform.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class DebugSpawnPanel : MonoBehaviour
{
    /// <summary>
    /// Defaults to 16 labels; the inspector may resize it. Labels past the spawn-point count keep
    /// whatever text they already had.
    /// </summary>
    public Text[] spawnButtonText = new Text[16];

    private List<DeathRespawnPoint> spawnPointList;

    void OnEnable()
    {
        PopulateText();
    }

    public void PopulateText()
    {
        // The list is fetched again on every enable, so labels and indices reflect the points
        // available at that time.
        spawnPointList = MonoSingleton<DelusionPlayerActions>.instance.GetDebugSpawnPoints();
     
        for (int i = 0; i < spawnPointList.Count; i++)
        {
            // Points past the label count get no label, but the wrapper for their index can still
            // reach them.
            if (i < spawnButtonText.Length) // "if in bounds"
            {
                spawnButtonText[i].text = spawnPointList[i].spawnPointName;
            }
        }
    }

    public void RespawnAtPoint(int pointNum)
    {
        // Fetches the list lazily in case a wrapper runs before OnEnable has filled it.
        if (spawnPointList == null)
        {
            spawnPointList = MonoSingleton<DelusionPlayerActions>.instance.GetDebugSpawnPoints();
        }

        // Out-of-range indices are ignored; for example, with 5 points, index 7 returns without
        // moving the player.
        if (spawnPointList.Count <= pointNum)
        {
            return;
        }

        DeathRespawnPoint point = spawnPointList[pointNum];

        // The GUI closes before the player is moved.
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
        MonoSingleton<DelusionManager>.Instance.RepositionPlayer(point.spawnPointTransform);
    }

    /// <summary>
    /// Closes the GUI without moving the player.
    /// </summary>
    public void DisableGUI()
    {
        MonoSingleton<DelusionGUI>.Instance.DeactivateGUI();
    }

    /// <summary>
    /// The first wrapper; each wrapper forwards its fixed index to RespawnAtPoint, where indices
    /// past the list count are ignored.
    /// </summary>
    public void PointZero()
    {
        RespawnAtPoint(0);
    }

    public void PointOne()
    {
        RespawnAtPoint(1);
    }

    public void PointTwo()
    {
        RespawnAtPoint(2);
    }

    public void PointThree()
    {
        RespawnAtPoint(3);
    }

    public void PointFour()
    {
        RespawnAtPoint(4);
    }

    public void PointFive()
    {
        RespawnAtPoint(5);
    }

    public void PointSix()
    {
        RespawnAtPoint(6);
    }

    public void PointSeven()
    {
        RespawnAtPoint(7);
    }

    public void PointEight()
    {
        RespawnAtPoint(8);
    }

    public void PointNine()
    {
        RespawnAtPoint(9);
    }

    public void PointTen()
    {
        RespawnAtPoint(10);
    }

    public void PointEleven()
    {
        RespawnAtPoint(11);
    }

    public void PointTwelve()
    {
        RespawnAtPoint(12);
    }

    public void PointThirteen()
    {
        RespawnAtPoint(13);
    }

    public void PointFourteen()
    {
        RespawnAtPoint(14);
    }

    public void PointFifteen()
    {
        RespawnAtPoint(15);
    }

    /// <summary>
    /// From here on, indices are at or past the default 16 labels, so these points show no label
    /// unless the array is enlarged.
    /// </summary>
    public void PointSixteen()
    {
        RespawnAtPoint(16);
    }

    public void PointSeventeen()
    {
        RespawnAtPoint(17);
    }

    public void PointEighteen()
    {
        RespawnAtPoint(18);
    }

    public void PointNineteen()
    {
        RespawnAtPoint(19);
    }

    public void PointTwenty()
    {
        RespawnAtPoint(20);
    }

    public void PointTwentyOne()
    {
        RespawnAtPoint(21);
    }

    public void PointTwentyTwo()
    {
        RespawnAtPoint(22);
    }

    public void PointTwentyThree()
    {
        RespawnAtPoint(23);
    }

    public void PointTwentyFour()
    {
        RespawnAtPoint(24);
    }

    public void PointTwentyFive()
    {
        RespawnAtPoint(25);
    }

    public void PointTwentySix()
    {
        RespawnAtPoint(26);
    }

    public void PointTwentySeven()
    {
        RespawnAtPoint(27);
    }

    public void PointTwentyEight()
    {
        RespawnAtPoint(28);
    }

    public void PointTwentyNine()
    {
        RespawnAtPoint(29);
    }

    public void PointThirty()
    {
        RespawnAtPoint(30);
    }

    public void PointThirtyOne()
    {
        RespawnAtPoint(31);
    }

    public void PointThirtyTwo()
    {
        RespawnAtPoint(32);
    }

    public void PointThirtyThree()
    {
        // The last wrapper. Indices of 34 and above are reachable only by calling RespawnAtPoint
        // directly.
        RespawnAtPoint(33);
    }
}
