/*
 * Presents the player as an Agent, so AI code and triggers such as TrespassingArea can pass the
 * player wherever an agent is expected. Most commands do nothing, and most queries return false,
 * zero or null. Only health, stamina, the attack buff and Radius return real values, read from the
 * player's stat and buff singletons.
 */
using System;
using UnityEngine;

public class PlayerAgent : Agent
{
    /// <summary>
    /// Always false, so AI code waiting for this agent to arrive never sees it finish.
    /// </summary>
    public override bool ArrivedOrStopped()
    {
        return false;
    }

    /// <summary>
    /// Reports no agents found and leaves the array untouched.
    /// </summary>
    public override int FindAgents(float radius, ref GameObject[] agents)
    {
        return 0;
    }

    public override void Follow(Transform target, float stoppingDistance = 0, bool setAsEnemy = false)
    {

    }

    public override void Restart()
    {

    }

    public override AIState GetCurrentState()
    {
        return null;
    }

    /// <summary>
    /// Returns null, not an empty dictionary.
    /// </summary>
    public override System.Collections.Generic.Dictionary<Agent, KnownAgentData> GetKnownAgents()
    {
        return null;
    }

    public override bool CheckLineOfSight(GameObject target)
    {
        return false;
    }

    public override UnityEngine.Transform[] GetPatrolRoute()
    {
        return null;
    }

    public override void Go(Vector3 point, float stoppingDistance = 0)
    {

    }

    public override bool IsFriendly(Agent other)
    {
        return false;
    }

    public override void Look(Vector3 point)
    {

    }

    public override void MeleeAttack(GameObject target, MeleeAttackType attackType)
    {

    }

    public override void NotifyAgent(Agent other, int indirectionLevel = 0, float aggression = 0)
    {

    }

    public override void NotifyMessage(Message.Type type, TransitionData data)
    {

    }

    public override void RangedAttack(GameObject target)
    {

    }

    public override void SetAnimatorTrigger(string name)
    {

    }

    public override void SetGraph(AINodeGraph graph)
    {

    }

    public override AINodeGraph GetGraphInstance()
    {
        return null;
    }

    public override void Stop()
    {

    }

    public override void StopFollowing()
    {

    }

    public override float Radius()
    {
        // Fixed radius of one unit.
        return 1;
    }

    public override float GetHPFraction()
    {
        // Current health over max health. Example: 30 of 120 gives 0.25. Float division means a
        // max of 0 yields infinity or NaN rather than throwing.
        return (float)MonoSingleton<DelusionStats>.Instance.characterStats.currentHealth / (float)MonoSingleton<DelusionStats>.Instance.characterStats.maxHealth.GetValue();
    }

    public override void UseBuff(GameObject target)
    {

    }

    public override void UseHeal(GameObject target)
    {

    }

    public override float GetStaminaFraction()
    {
        // Same ratio as health, for stamina. Example: 45 of 90 gives 0.5.
        return (float)MonoSingleton<DelusionStats>.Instance.characterStats.currentStamina / (float)MonoSingleton<DelusionStats>.Instance.characterStats.maxStamina.GetValue();
    }

    public override bool IsBuffed()
    {
        // Counts as buffed only while a buff named "ATTACK" is present on the player.
        return MonoSingleton<DelusionBuffs>.Instance.CheckIfBuffPresent("ATTACK");
    }

    public override void SetWalking(bool value)
    {

    }

    public override void Warp(Vector3 point)
    {

    }

    public override bool IsCharmed()
    {
        return false;
    }

    public override void SetBlocking(bool blocking, GameObject target)
    {

    }

    public override bool IsBlockedByDoor()
    {
        return false;
    }

    public override void DrinkPotion()
    {

    }

    public override bool CanDrinkPotion()
    {
        return false;
    }

    public override void Wakeup()
    {

    }
}
