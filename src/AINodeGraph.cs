/*
 * Runs a state machine built from graph nodes. Initialize resets every state and transition node,
 * enters the flagged starting state, files Listen nodes by message type and collects AnyState
 * nodes. Each AIUpdate clears the AnyState triggers and hands control to the current state. That
 * state's transition checks call ProcessMessages, which drains queued messages and then tries the
 * AnyState nodes before the state's own outputs. ReceiveMessage only queues Listen nodes for that
 * later pass. A static evaluation chain, shared by all graph instances, records the transitions
 * visited in one traversal so a cycle of transition nodes ends instead of recursing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XNode;

[CreateAssetMenu]
public class AINodeGraph : NodeGraph //host for custom AI via node graph, scriptableOBject
{
    /// <summary>
    /// Static, so it is shared by every graph instance. StartEvaluationChain empties it before each
    /// top-level evaluation, and CheckEvaluationChain refuses a transition already in it.
    /// </summary>
    static List<AITransition> evaluationChain = new List<AITransition>();

    public Agent agent;
    public AIState currentState;
    [HideInInspector]
    public string originalGUID;
    /// <summary>
    /// Set in Initialize. If several AIState nodes are flagged, each one is entered in node order
    /// and the last one wins.
    /// </summary>
    public AIState startingNode { get; private set; }
     /// <summary>
     /// One Listen per message type. A later node with the same type overwrites an earlier one in
     /// Initialize.
     /// </summary>
     Dictionary<Message.Type, Listen> receivers;
     /// <summary>
     /// Holds Listen nodes whose data was already set by ReceiveMessage. It is drained first-in,
     /// first-out by ProcessMessages.
     /// </summary>
     Queue<Listen> listenQueue;
     List<AnyState> anyStates;
    const int MAX_QUEUE_LENGTH = 6;
    HashSet<Message.Type> ignore;
    /// <summary>
    /// Raised by AIState.EvaluateTransition and AITransition.Traverse with the node and the output
    /// port being followed.
    /// </summary>
    public Action<Node, NodePort> onNodeTraverse;
    /// <summary>
    /// Set by Resume and cleared at the end of AIUpdate. A Resume made inside the current state's
    /// AIUpdate is therefore cleared before NeedsToResume can see it.
    /// </summary>
    bool immediateResume;

    /// <summary>
    /// With no connections this returns DEFAULT. With one connection it returns that value without
    /// testing cond. With several, it returns the first value passing cond, else the first value.
    /// For example, with three inputs where only the second passes, the second is returned.
    /// </summary>
    public static TransitionData GetFirstInput(Node node, string port, Predicate<TransitionData> cond)
    {
        NodePort nodePort = node.GetInputPort(port);

        if (nodePort.ConnectionCount == 0)
            return TransitionData.DEFAULT;

        if (nodePort.ConnectionCount == 1)
            return nodePort.GetInputValue<TransitionData>();
        
        TransitionData[] manyData = node.GetInputValues<TransitionData>(port);

        for (int i = 0; i < manyData.Length; i++)
            if (cond(manyData[i]))
                return manyData[i];

        return manyData[0];
    }

    public static void StartEvaluationChain()
    {
        evaluationChain.Clear();
    }

    public static bool CheckEvaluationChain(AITransition transition)
    {
        if (evaluationChain.Contains(transition))
            return false;
        
        evaluationChain.Add(transition);

        return true;
    }

    public void SetIgnore(Message.Type type, bool value)
    {
        if (value)
            ignore.Add(type);
        else
            ignore.Remove(type);
    }

    /// <summary>
    /// Messages of ignored types are dropped. Otherwise the message is queued only if a Listen
    /// exists for the type, fewer than six are queued and the Listen accepts the data; any other
    /// message is discarded without notice.
    /// </summary>
    public void ReceiveMessage(Message.Type type, TransitionData data) 
    {
        UnityEngine.Debug.Log(string.Format("{0}, {1}", type, data.target));
        if (ignore.Contains(type))
            return;

        // Because of the && order, CanQueue runs only once the first two tests pass.
        if (receivers.TryGetValue(type, out Listen listen) && listenQueue.Count < MAX_QUEUE_LENGTH && listen.CanQueue(data))
        {
            UnityEngine.Debug.Log("queued!");
            listen.SetQueued(data);
            listenQueue.Enqueue(listen);
        }
    }

    public void Resume()
    {
        immediateResume = true;
    }

    public bool NeedsToResume()
    {
        return immediateResume;
    }

    public void Exit()
    {
        currentState?.Exit();
    }

    /// <summary>
    /// Returns true after the first transition it performs. Any messages still queued wait for the
    /// next call, and a dequeued message whose Evaluate returns null is lost.
    /// </summary>
    public bool ProcessMessages()
    {
        while (listenQueue.Count > 0)
        {
            var nextMessage = listenQueue.Dequeue();
            var newState = nextMessage.Evaluate(TransitionData.DEFAULT);
            UnityEngine.Debug.Log(string.Format("message {0}:{1} for {2} wow!",nextMessage.type, nextMessage.output.target, this.agent.gameObject.name));

            if (newState != null)
            {
                Transition(newState);
                return true;
            }
        }

        for (int i = 0; i < anyStates.Count; i++)
        {
            // Each AnyState sees the current state's output as its data.
            anyStates[i].SetData(currentState.output);

            AIState newState = anyStates[i].Evaluate(TransitionData.DEFAULT);
            
            if (newState != null)
            {
                Transition(newState);
                return true;
            }
        }

        return false;
    }

    public void AIUpdate(float delta)
    {
        // AnyState.Evaluate returns null once triggered. Resetting here lets each AnyState fire at
        // most once per AIUpdate, however often ProcessMessages runs.
        for (int i = 0; i < anyStates.Count; i++)
            anyStates[i].hasBeenTriggered = false;

        // Requires currentState, which Initialize sets only when a node is flagged as starting.
        currentState.AIUpdate(delta);
        immediateResume = false;
    }

    /// <summary>
    /// Must run before any other instance method, because the collections are created here.
    /// Re-running it exits the old state and drops queued messages and ignored types.
    /// </summary>
    public void Initialize()
    {
        if (currentState != null)
            currentState.Exit();
        
        receivers = new Dictionary<Message.Type, Listen>();
        listenQueue = new Queue<Listen>();
        anyStates = new List<AnyState>();
        ignore = new HashSet<Message.Type>();


        // Clearing is a separate pass, so every node is reset before the starting state's Enter
        // runs in the next loop.
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i] is AIState state)
                state.ClearState();
            else if (nodes[i] is AITransition transition)
                transition.ClearState();
        }

        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i] is AIState node && node.startingNode)
            {
                startingNode = node;
                node.Enter();
                currentState = node;
                continue;
            }
            else if (nodes[i] is Listen listener)
            {
                receivers[listener.type] = listener;
            }
            else if (nodes[i] is AnyState any)
            {
                anyStates.Add(any);
            }
        }

        // Only logs; initialization does not stop here.
        if (startingNode == null)
            UnityEngine.Debug.LogError("No starting node on AI graph " + this.name);
    }

    /// <summary>
    /// Exits the old state before entering the new one. Nothing stops newState from being the
    /// current state.
    /// </summary>
    public void Transition(AIState newState)
    {
        currentState.Exit();
        newState.Enter();
        currentState = newState;
    }
}
