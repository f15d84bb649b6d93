/*
 * Provokes every listed enemy when the player enters this trigger. With alertImmediately set, it
 * also tells each one about the player agent right away.
 */
using UnityEngine;

public class TrespassingArea : MonoBehaviour
{
    public EnemyController[] enemies;
    public bool alertImmediately;

    private void OnTriggerEnter(Collider other)
    {
        // activeInHierarchy keeps an inactive area from reacting.
        if(other.CompareTag("Player") && gameObject.activeInHierarchy)
        {
            for(int i = 0; i < enemies.Length; i++)
            {
                enemies[i].Provoke();
                if(alertImmediately)
                    enemies[i].NotifyAgent(MonoSingleton<DelusionManager>.Instance.GetPlayer(false).GetComponent<PlayerAgent>(), 1, 0f);
            }
        }
    }
}
