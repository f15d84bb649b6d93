/// <summary>
/// Drinks one of the agent's potions, when it has one left.
/// </summary>
public class DrinkPotion : OneTimeAction
{
    protected override void Perform()
    {
        if (Agent().CanDrinkPotion())
            Agent().DrinkPotion();
    }
}
