// Stand-in for XNode.NodePort: a named input or output of a node, connected by reference to other nodes' ports.
using System;
using System.Collections.Generic;

namespace XNode
{
    public class NodePort
    {
        public enum IO { Input, Output }

        readonly List<NodePort> connections = new List<NodePort>();

        public Node node { get; }
        public string fieldName { get; }
        public Type ValueType { get; }
        public IO direction { get; }
        public Node.ConnectionType connectionType { get; }
        public Node.TypeConstraint typeConstraint { get; }
        public bool IsDynamic { get; }
        public bool IsInput => direction == IO.Input;
        public bool IsOutput => direction == IO.Output;

        public NodePort(Node node, string fieldName, Type type, IO direction, Node.ConnectionType connectionType, Node.TypeConstraint typeConstraint, bool dynamic)
        {
            this.node = node;
            this.fieldName = fieldName;
            ValueType = type;
            this.direction = direction;
            this.connectionType = connectionType;
            this.typeConstraint = typeConstraint;
            IsDynamic = dynamic;
        }

        public int ConnectionCount => connections.Count;
        public bool IsConnected => connections.Count > 0;
        public NodePort Connection => connections.Count > 0 ? connections[0] : null;
        public NodePort GetConnection(int i) => connections[i];
        public List<NodePort> GetConnections() => new List<NodePort>(connections);
        public bool IsConnectedTo(NodePort port) => connections.Contains(port);

        // An Override port keeps one connection: connecting it again replaces the old one.
        public void Connect(NodePort port)
        {
            if (port == null || port == this || IsConnectedTo(port)) return;
            if (port.direction == direction)
            {
                UnityEngine.Debug.LogError("Cannot connect two " + direction + " ports (" + node.name + "." + fieldName + ", " + port.node.name + "." + port.fieldName + ").");
                return;
            }
            if (port.connectionType == Node.ConnectionType.Override) port.ClearConnections();
            if (connectionType == Node.ConnectionType.Override) ClearConnections();
            connections.Add(port);
            port.connections.Add(this);
        }

        public void Disconnect(NodePort port)
        {
            connections.Remove(port);
            port?.connections.Remove(this);
        }

        public void ClearConnections()
        {
            foreach (NodePort p in connections.ToArray()) Disconnect(p);
        }

        // This port takes the other's connections and the other takes this one's.
        public void SwapConnections(NodePort targetPort)
        {
            List<NodePort> mine = GetConnections(), theirs = targetPort.GetConnections();
            ClearConnections();
            targetPort.ClearConnections();
            foreach (NodePort p in mine) targetPort.Connect(p);
            foreach (NodePort p in theirs) Connect(p);
        }

        // Copy() rewiring: the same connections, in the same order, mapped to the copies' ports.
        internal void CopyConnections(NodePort from, Func<NodePort, NodePort> map)
        {
            foreach (NodePort p in from.connections) connections.Add(map(p));
        }

        public object GetOutputValue() => IsOutput ? node.GetValue(this) : null;

        public object GetInputValue() => IsConnected ? connections[0].GetOutputValue() : null;

        public object[] GetInputValues()
        {
            var values = new object[connections.Count];
            for (int i = 0; i < values.Length; i++) values[i] = connections[i].GetOutputValue();
            return values;
        }

        public T GetInputValue<T>() => GetInputValue() is T t ? t : default;

        public T[] GetInputValues<T>()
        {
            object[] values = GetInputValues();
            var result = new T[values.Length];
            for (int i = 0; i < values.Length; i++) result[i] = values[i] is T t ? t : default;
            return result;
        }
    }
}
