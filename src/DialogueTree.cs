using UnityEngine;
using XNode;

/// <summary>
/// A conversation: a graph of DialogueGraphNodes.
/// </summary>
[CreateAssetMenu]
public class DialogueTree : NodeGraph
{
    /// <summary>
    /// The start node is the first dialogue node that nothing leads into; when every node has an
    /// input, the first dialogue node. Null for a tree without dialogue nodes.
    /// </summary>
    public DialogueGraphNode GetRootNode()
    {
        DialogueGraphNode first = null;
        foreach (Node node in nodes)
        {
            DialogueGraphNode dialogueNode = node as DialogueGraphNode;
            if (dialogueNode == null)
                continue;

            if (first == null)
                first = dialogueNode;

            NodePort input = dialogueNode.GetInputPort("Input Node");
            if (input == null || !input.IsConnected)
                return dialogueNode;
        }

        return first;
    }
}
