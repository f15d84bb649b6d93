using UnityEngine;

public class DoorsUltimate_SmashTrigger : MonoBehaviour
{
    public DoorsUltimate door;


    public void Smash()
    {
        // we want the player, who will have player stats we can look at to determine success here

        // get player stats
        int mightStr = MonoSingleton<DelusionStats>.Instance.characterStats.might.GetValue(true);
        door.TrySmash(mightStr);
    }
}
