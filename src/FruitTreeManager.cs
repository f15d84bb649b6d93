/*
 * Gathers every FruitTree among its children once in Awake and passes the base class's Activate
 * and Deactivate on to each of them, so they start or stop fruiting together.
 */
using UnityEngine;

public class FruitTreeManager : TriggerByFactOrTask
{
    private FruitTree[] fruitTrees;

    private void Awake()
    {
        // gather all fruit trees among the children
        fruitTrees = GetComponentsInChildren<FruitTree>();
    }

    public override void Activate()
    {
        base.Activate();
        foreach (FruitTree ft in fruitTrees)
            ft.Activate();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        foreach (FruitTree ft in fruitTrees)
            ft.Deactivate();
    }
}
