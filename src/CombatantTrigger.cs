/*
 * Holds an EnemyController for a trigger, found among parents at start unless preset or marked
 * player.
 */
using UnityEngine;

public class CombatantTrigger : MonoBehaviour
{
    public EnemyController enemycontroller;
    public bool isPlayer;

    // Use this for initialization
    void Start()
    {
        if (enemycontroller == null && isPlayer == false)
        {
            enemycontroller = GetComponentInParent<EnemyController>();
        }
    }
}
