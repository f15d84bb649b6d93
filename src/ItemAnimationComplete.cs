/*
 * Reports player weapon and item animation boundaries to singleton handlers. On state exit, the
 * weapon and item types signal completion; on state enter, equipmentOut signals that equipment is
 * out. The spell type has no case in either callback here, so it does nothing in this behaviour.
 */
using UnityEngine;

public enum ItemAnimationType
{
    weapon,
    item,
    equipmentOut,
    spell,
}

public class ItemAnimationComplete : StateMachineBehaviour
{
    public ItemAnimationType animationType;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (animationType)
        {
            case ItemAnimationType.weapon:
                DelusionPlayerWeapons.Instance.WeaponAnimationComplete();
                break;
            case ItemAnimationType.item:
                DelusionPlayerActions.Instance.ItemAnimationComplete();
                break;
        }
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (animationType)
        {
            case ItemAnimationType.equipmentOut:
                DelusionPlayerActions.Instance.EquipmentOut();
                break;
        }
    }
}
