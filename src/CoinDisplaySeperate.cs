/*
 * Updates a coin label from the stats singleton whenever the GUI raises OnGUIChange. It subscribes
 * in Start and unsubscribes in OnDestroy if the GUI still exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinDisplaySeperate : MonoBehaviour
{
    public Text coinNum;

    void Start()
    {
        DelusionGUI.instance.OnGUIChange += RefreshText;
    }

    void OnDestroy()
    {
        if (DelusionGUI.instance != null)
        {
            DelusionGUI.instance.OnGUIChange -= RefreshText;
        }
    }

    public void RefreshText()
    {
        coinNum.text = MonoSingleton<DelusionStats>.instance.characterStats.coin.ToString();
    }
}
