/*
 * Defines an xNode dialogue node whose choices are dynamic output ports named "Output Node N".
 * These ports run parallel to the Choices and OnChoice lists, which use the same index N. Init
 * gives the node a fresh GUID and adds the "Input Node" port, a first output for Input-type nodes,
 * and the two "Branch If True/False" ports. The editing methods (add, remove, swap, reorder,
 * repair) rename ports and move list entries together, so that port N, Choices[N] and OnChoice[N]
 * describe one choice. Runtime code follows the graph through GetNext, GetChoiceConnection and
 * GetBranches.
 */
using System.Collections.Generic;
using UnityEngine;

using XNode;

/// <summary>
/// Port type for every port here; with TypeConstraint.Strict, these ports only connect to other
/// Empty ports.
/// </summary>
[System.Serializable]
public class Empty { }

[CreateNodeMenu("Add Dialogue Node")]
public class DialogueGraphNode : Node
{
    [NodeEnum] public EDialogueTransitionType Type;

    public string GUID
    {
        get { return m_GUID; }
    }
    private string       m_GUID        = "";
    private Vector2      m_cachePos    = Vector2.zero;

    public  bool         OverrideSpeaker;
    public  string       SpeakerTag    = "";
    public  string       Title;
    public  float        Time;
    public  DialogueBranching Branching   = new DialogueBranching();

    public DialogueNodeTextData Text;
    public List<DialogueNodeTextData> Choices = new List<DialogueNodeTextData>();
    public        DialogueNodeActionData OnNodeEnter;
    public        List<DialogueNodeActionData> OnChoice = new List<DialogueNodeActionData>();
    public        bool EnableNodeBranching = false;

    public Color nodeColor = Color.grey;

    /// <summary>
    /// Counts every dynamic output, including the two "Branch If" ports, so after Init it is two
    /// more than the number of choice ports.
    /// </summary>
    public int PortsCount
    {
        get
        {
            int count = 0;
            foreach (NodePort port in DynamicOutputs)
                count++;
            return count;
        }
    }

    protected override void Init()
    {
        base.Init();

        // Create guid for localization
        m_GUID = System.Guid.NewGuid().ToString();
        UpdateTitle();

        // Check if to enable node branching, if not continue as usual
        EnableNodeBranching = (Branching != null && (!string.IsNullOrEmpty(Branching.FactKey) || Branching.CheckCharm));

        AddDialogueInputPort();
        // The HasPort checks stop Init from adding duplicate ports to a node that already has
        // them.
        if (!HasPort("Output Node 0") && Type == EDialogueTransitionType.Input)
            AddDialogueOutput();

        if (!HasPort("Branch If True"))
            AddDynamicOutput(typeof(Empty), ConnectionType.Override, TypeConstraint.Strict, "Branch If True");
        if (!HasPort("Branch If False"))
            AddDynamicOutput(typeof(Empty), ConnectionType.Override, TypeConstraint.Strict, "Branch If False");
    }

    public void ResetGUID()
    {
        m_GUID = System.Guid.NewGuid().ToString();
        UpdateTitle();
    }
    public void UpdateTitle()
    {
        // For example, Title "Greeting" gives the object name "DialogueNode: Greeting".
        name = name = $"DialogueNode: {Title}";
    }

    // Return the correct value of an output port when requested
    public override object GetValue(NodePort port)
    {
        // Ports carry no values; connections only describe which node follows which.
        return null;
    }

    private void RefreshType()
    {
        // Only switches to Branch, never back; with one or zero choices the current Type is left
        // as it is.
        if (Choices.Count > 1)
            Type = EDialogueTransitionType.Branch;
    }

    [ContextMenu("Dialogue Input/Add")]
    public void AddDialogueInputPort()
    {
        if (GetPort("Input Node") != null)
            return;

        // Multiple lets many nodes lead into this one, while choice outputs use Override so each
        // choice has a single target.
        AddDynamicInput(typeof(Empty), ConnectionType.Multiple, TypeConstraint.Strict, "Input Node");
    }

    [ContextMenu("Dialogue Input/Remove")]
    public void RemoveInputPort()
    {
        RemoveDynamicPort("Input Node");
    }

    [ContextMenu("Dialogue Output/Add")]
    public void AddDialogueOutput()
    {
        // Picks the lowest missing index: with ports 0 and 2 it picks 1, and with 0, 1 and 2 it
        // picks 3. The bound uses PortsCount, which includes the branch ports, so the loop reaches
        // past the last choice.
        int nextPortIndex = 0;
        for (int i = 0; i <= PortsCount; ++i)
        {
            string targetPortName = $"Output Node {i}";
            if (!HasPort(targetPortName))
            {
                nextPortIndex = i;
                break;
            }
        }

        AddDynamicOutput(typeof(Empty), ConnectionType.Override, TypeConstraint.Strict, $"Output Node {nextPortIndex}");
        // Inserting at the port's index keeps the data at the same position as its port; entries
        // after it move up by one.
        Choices.Insert(nextPortIndex, new DialogueNodeTextData());
        OnChoice.Insert(nextPortIndex, new DialogueNodeActionData());
        RefreshType();
    }

    public void FixPortOrder()
    {
        List<string> OutputNames = new List<string>();
        List<List<NodePort>> Connections = new List<List<NodePort>>();

        foreach(NodePort Port in DynamicOutputs)
        {
            if (Port.fieldName.Contains("Output Node"))
            {
                OutputNames.Add(Port.fieldName);
            }
        }

        // For example, ports named 0, 2 and 5 come out of the loop below as ports 0, 1 and 2, each
        // keeping its links.
        OutputNames.Sort((a, b) => a.CompareTo(b));

        foreach (string Port in OutputNames)
        {
            // Connections are copied into a new list before the port is deleted, so they can be
            // reattached to the renumbered port.
            Connections.Add(new List<NodePort>(GetOutputPort(Port).GetConnections()));
            RemoveDynamicPort(Port);
        }

        int i = 0;
        foreach(string Port in OutputNames)
        {
            NodePort NewPort = AddDynamicOutput(typeof(Empty), ConnectionType.Override, TypeConstraint.Strict, $"Output Node {i}");
            foreach (NodePort Connection in Connections[i])
            {
                NewPort.Connect(Connection);
            }

            i++;
        }
    }

    
        [ContextMenu("Fix Choice Data")]
    public void Uncorrupt()
    {
        List<int> ExistingIndexes = new List<int>();
        List<int> Added = new List<int>();

        foreach (NodePort Port in DynamicOutputs)
        {
            if (Port.fieldName.Contains("Output Node"))
            {
                // Reads only the last character of the name as the index, e.g. "Output Node 3"
                // gives 3.
                ExistingIndexes.Add(int.Parse(Port.fieldName.Substring(Port.fieldName.Length - 1, 1)));
            }
        }

        ExistingIndexes.Sort();

        Added = new List<int>();
        int AddedCount = 0;
        for (int i = 0; i < ExistingIndexes.Count; i++)
        {
            // Finds gaps by comparing position with index, offset by the gaps already found. With
            // indexes 0, 2, 3: i=1 sees 2-0≠1 and adds 1; i=2 sees 3-1=2 and passes, so Added is
            // [1].
            if (i != ExistingIndexes[i] - AddedCount)
            {
                Debug.LogWarning($"Output Node {i} doesn't exist. It will be created.");
                Added.Add(i);
                AddedCount++;
            }
        }

        for (int i = 0; i < AddedCount; i++)
        {
            AddDynamicOutput(typeof(Empty), ConnectionType.Override, TypeConstraint.Strict, $"Output Node {Added[i]}");
        }

        // With no output ports the list is empty and this index access throws.
        int NodeIndex = ExistingIndexes[ExistingIndexes.Count - 1];
        // Sizes the list to the highest index plus one: a positive count trims from the end and a
        // negative one pads. For example, highest index 2 with 5 choices gives 2, so two entries
        // are removed.
        int ResizedCount = Choices.Count - (NodeIndex + 1);
        if (ResizedCount != 0)
        {
            Debug.LogWarning("Choice list is the wrong size. It will be resized.");
            for (int i = 0; i < ResizedCount; i++)
            {
                Choices.RemoveAt(Choices.Count - 1);
            }

            for (int i = 0; i < -ResizedCount; i++)
            {
                Choices.Add(new DialogueNodeTextData());
            }
        }

        // Same resizing for the action list, against the same highest index.
        ResizedCount = OnChoice.Count - (NodeIndex + 1);
        if (ResizedCount != 0)
        {
            Debug.LogWarning("Actions list is the wrong size. It will be resized.");
            for (int i = 0; i < ResizedCount; i++)
            {
                OnChoice.RemoveAt(OnChoice.Count - 1);
            }

            for (int i = 0; i < -ResizedCount; i++)
            {
                OnChoice.Add(new DialogueNodeActionData());
            }
        }

        Debug.Log("And so to bed. 😴");
    }
    [ContextMenu("Dialogue Output/Remove empty connections")]
    public void ClearDynamicConnections()
    {
        List<NodePort> portsToRemove = new List<NodePort>();
        List<DialogueNodeTextData> choicesToRemove = new List<DialogueNodeTextData>();
        List<DialogueNodeActionData> actionsToRemove = new List<DialogueNodeActionData>();

        // Gather list of dynamic output ports to be removed
        // and dynamic choices to be removed
        int i = 0;
        // Walks ports 0, 1, 2 and so on until a name is missing, collecting unconnected choice
        // ports and their data by reference.
        NodePort port = GetOutputPort($"Output Node {i}");
        while (port != null)
        {
            if (!port.fieldName.Contains("Output Node"))
                port = GetOutputPort($"Output Node {i}");

            else if(port.fieldName.Contains("Output Node"))
            {
                if (!port.IsConnected)
                {
                    portsToRemove.Add(port);
                    choicesToRemove.Add(Choices[i]);
                    actionsToRemove.Add(OnChoice[i]);
                }

                port = GetOutputPort($"Output Node {++i}");
            }
        }

        // Remove ports
        for (int r = portsToRemove.Count - 1; r >= 0; r--)
        {
            // Removes the highest index first, because RemovePort shifts later ports down and
            // would rename lower ports that are still queued.
            RemovePort(int.Parse(portsToRemove[r].fieldName.Substring("Output Node ".Length)));
        }

        // Remove choices
        foreach (DialogueNodeTextData c in choicesToRemove)
        {
            Choices.Remove(c);
        }

        // Remove actions
        foreach (DialogueNodeActionData a in actionsToRemove)
        {
            OnChoice.Remove(a);
        }

        //Check if the node should stay a branch or be linear
        RefreshType();
    }

    /// <summary>
    /// Closes the gap left by port i. Each later port's connections and data move down one slot,
    /// then the last port and its list entries are deleted. Removing 1 from 0..3 moves 2 to 1 and 3
    /// to 2, then deletes port 3.
    /// </summary>
    public void RemovePort(int i)
    {
        NodePort Port = GetOutputPort($"Output Node {i}");
        Port.ClearConnections();
        int NextIndex = i + 1;
        NodePort NextPort = GetOutputPort($"Output Node {NextIndex}");
        while(NextPort != null)
        {
            if (!NextPort.fieldName.Contains("Output Node"))
                NextPort = GetOutputPort($"Output Node {NextIndex}");

            else
            {
                Port.ClearConnections();
                Port.SwapConnections(NextPort);
                Choices[i] = Choices[NextIndex];
                OnChoice[i] = OnChoice[NextIndex];
                NextPort = GetOutputPort($"Output Node {++NextIndex}");
                Port = GetOutputPort($"Output Node {++i}");
            }
        }
        // After the loop, i is the last index, which now holds a copy that was already moved down.
        Choices.RemoveAt(i);
        OnChoice.RemoveAt(i);
        RemoveDynamicPort(Port);
    }

    public void SwapPorts(int i, int j)
    {
        NodePort p1 = GetOutputPort($"Output Node {i}");
        NodePort p2 = GetOutputPort($"Output Node {j}");
        // Returns without change if either port is missing; the list indexes are not checked.
        if (p1 == null || p2 == null)
            return;
        // Only connections move between the ports, because the port names stay fixed, so the data
        // entries are swapped to follow them.
        p1.SwapConnections(p2);
        DialogueNodeTextData tmp1 = Choices[i];
        Choices[i] = Choices[j];
        Choices[j] = tmp1;

        DialogueNodeActionData tmp2 = OnChoice[i];
        OnChoice[i] = OnChoice[j];
        OnChoice[j] = tmp2;
    }

    public List<DialogueGraphNode> GetNext()
    {
        List<DialogueGraphNode> nextNodes = new List<DialogueGraphNode>();

        foreach (NodePort port in DynamicOutputs)
        {
            if (port.IsConnected && port.fieldName.Contains("Output Node"))
            {
                // Takes only the first connection. The cast expects a DialogueGraphNode, and the
                // check below drops null or destroyed targets.
                DialogueGraphNode newNode = (DialogueGraphNode)port.GetConnection(0).node;
                if (newNode)
                    nextNodes.Add(newNode);
            }
        }

        return nextNodes;
    }

    public DialogueGraphNode GetChoiceConnection(int index)
    {
        NodePort nodePort = GetOutputPort($"Output Node {index}");
        if (nodePort == null)
            return null;

        // Connection gives the port's first connection, or null when the port is unconnected.
        if (nodePort.Connection == null)
            return null;

        return (DialogueGraphNode)nodePort.Connection.node;
    }

    public List<DialogueGraphNode> GetBranches()
    {
        List<DialogueGraphNode> nextNodes = new List<DialogueGraphNode>();

        foreach (NodePort port in DynamicOutputs)
        {
            if (port.IsConnected && port.fieldName.Contains("Branch If"))
            {
                // The result doesn't record which branch port each node came from; the order
                // follows DynamicOutputs.
                DialogueGraphNode newNode = (DialogueGraphNode)port.GetConnection(0).node;
                if (newNode)
                    nextNodes.Add(newNode);
            }
        }

        return nextNodes;
    }

    /// <summary>
    /// A validate function for that menu item; returning false greys the item out.
    /// </summary>
    [ContextMenu("Clear Dynamic Ports", true)]
    public bool ShouldShowClearDynamicPorts()
    {
        return false;
    }
}
