/*
 * Abstract interface a character exposes to the AI graph, whose nodes reach it through
 * AINodeGraph.agent. Its members cover graph control, knowledge of other agents, messaging,
 * movement, combat and status queries. Only BonusAggression, ReadyMeleeAttack, IsBlocking, IsIdle
 * and IsActive have bodies, so a subclass must implement everything else.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public abstract class Agent : MonoBehaviour
{
    public enum MeleeAttackType { AttackOne,AttackTwo, StrongAttack, Taunt, AttackOneTwo, None}

    /// <summary>
    /// Value stored per agent in the GetKnownAgents dictionary. As a struct, it is read out as a
    /// copy, so changes must be written back to the dictionary.
    /// </summary>
    public struct KnownAgentData
    {
        public float remainingTime;
        public int indirectionLevel;
        public float aggression;
    }

    /// <summary>
    /// A plain delegate, null until something subscribes.
    /// </summary>
    public Action onBecomesIdle;

    public abstract void SetGraph(AINodeGraph graph);
    public abstract void Restart();
    public abstract AINodeGraph GetGraphInstance();
    public abstract AIState GetCurrentState();
    public abstract Transform[] GetPatrolRoute();
    public abstract Dictionary<Agent, KnownAgentData> GetKnownAgents();
    /// <summary>
    /// Both optional arguments default to 0 when callers omit them.
    /// </summary>
    public abstract void NotifyAgent(Agent other, int indirectionLevel = 0, float aggression = 0);
    public abstract bool IsFriendly(Agent other);
    /// <summary>
    /// Taking the array by ref lets an implementation fill or replace the caller's buffer.
    /// </summary>
    public abstract int FindAgents(float radius, ref GameObject[] agents);
    public abstract bool IsCharmed();
    public virtual float BonusAggression() { return 0; }
    public abstract bool CheckLineOfSight(GameObject target);
    /// <summary>
    /// Has the same parameters as AINodeGraph.ReceiveMessage.
    /// </summary>
    public abstract void NotifyMessage(Message.Type type, TransitionData data);
    /// <summary>
    /// stoppingDistance defaults to 0 when omitted.
    /// </summary>
    public abstract void Go(Vector3 point, float stoppingDistance =  0);
    public abstract void Warp(Vector3 point);
    public abstract void Follow(Transform target, float stoppingDistance = 0, bool setAsEnemy = false);
    public abstract void StopFollowing();
    public abstract void SetWalking(bool value);
    public abstract void Look(Vector3 point);
    public abstract void Stop();
    public abstract bool ArrivedOrStopped();
    public abstract void SetAnimatorTrigger(string name);
    public abstract void MeleeAttack(GameObject target, MeleeAttackType attackType);
    public abstract void RangedAttack(GameObject target);
    public abstract void UseBuff(GameObject target);
    public abstract void UseHeal(GameObject target);
    public virtual void ReadyMeleeAttack() { }
    public virtual bool IsBlocking() { return false; }
    public abstract void SetBlocking(bool blocking, GameObject target);
    public abstract bool IsBlockedByDoor();
    public virtual bool IsIdle() { return true; }
    /// <summary>
    /// By default an agent counts as active while its component is active and enabled.
    /// </summary>
    public virtual bool IsActive() { return this.isActiveAndEnabled; }
    public abstract float GetHPFraction();
    public abstract float GetStaminaFraction();
    public abstract bool IsBuffed();
    public abstract float Radius();
    public abstract void DrinkPotion();
    public abstract bool CanDrinkPotion();
    public abstract void Wakeup();
}
