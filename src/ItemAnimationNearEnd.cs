/*
 * On state enter, this tells the spell handler that the spell book is closing, or tells the action
 * handler that equipment is out. The weapon and item types do nothing.
 */
using UnityEngine;

public class ItemAnimationNearEnd : StateMachineBehaviour
{
    public ItemAnimationType animationType;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        switch (animationType)
        {
            case ItemAnimationType.spell:
                DelusionPlayerSpell.Instance.SpellBookClosing();
                break;
            case ItemAnimationType.equipmentOut:
                DelusionPlayerActions.Instance.EquipmentOut();
                break;
            default:
                break;
        }
    }
}
