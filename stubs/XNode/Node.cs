// Stand-in for XNode.Node and its attributes: a graph node whose ports come from its [Input]/[Output] fields plus dynamic ports.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace XNode
{
    public abstract class Node : ScriptableObject
    {
        public enum ShowBackingValue { Never, Unconnected, Always }
        public enum ConnectionType { Multiple, Override }
        public enum TypeConstraint { None = 0, Strict = 2 }

        [AttributeUsage(AttributeTargets.Field)]
        public class InputAttribute : Attribute
        {
            public ShowBackingValue backingValue = ShowBackingValue.Unconnected;
            public ConnectionType connectionType = ConnectionType.Multiple;
            public TypeConstraint typeConstraint = TypeConstraint.None;
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class OutputAttribute : Attribute
        {
            public ShowBackingValue backingValue = ShowBackingValue.Always;
            public ConnectionType connectionType = ConnectionType.Multiple;
            public TypeConstraint typeConstraint = TypeConstraint.None;
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class NodeTintAttribute : Attribute
        {
            public string hex;
            public NodeTintAttribute(string hex) { this.hex = hex; }
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class CreateNodeMenuAttribute : Attribute
        {
            public string menuName;
            public CreateNodeMenuAttribute(string menuName) { this.menuName = menuName; }
        }

        public NodeGraph graph;
        [NonSerialized] internal readonly List<NodePort> ports = new List<NodePort>();

        protected void OnEnable()
        {
            UpdatePorts();
            Init();
        }

        protected virtual void Init() { }

        public IEnumerable<NodePort> Outputs => Select(p => p.IsOutput);
        public IEnumerable<NodePort> DynamicPorts => Select(p => p.IsDynamic);
        public IEnumerable<NodePort> DynamicOutputs => Select(p => p.IsDynamic && p.IsOutput);

        IEnumerable<NodePort> Select(Predicate<NodePort> match)
        {
            foreach (NodePort p in ports) if (match(p)) yield return p;
        }

        public NodePort GetPort(string fieldName) => ports.Find(p => p.fieldName == fieldName);
        public bool HasPort(string fieldName) => GetPort(fieldName) != null;

        public NodePort GetInputPort(string fieldName)
        {
            NodePort p = GetPort(fieldName);
            return p != null && p.IsInput ? p : null;
        }

        public NodePort GetOutputPort(string fieldName)
        {
            NodePort p = GetPort(fieldName);
            return p != null && p.IsOutput ? p : null;
        }

        public NodePort AddDynamicInput(Type type, ConnectionType connectionType, TypeConstraint typeConstraint, string fieldName)
            => AddPort(fieldName, type, NodePort.IO.Input, connectionType, typeConstraint, true);

        public NodePort AddDynamicOutput(Type type, ConnectionType connectionType, TypeConstraint typeConstraint, string fieldName)
            => AddPort(fieldName, type, NodePort.IO.Output, connectionType, typeConstraint, true);

        public void RemoveDynamicPort(string fieldName)
        {
            NodePort p = GetPort(fieldName);
            if (p != null) RemoveDynamicPort(p);
        }

        public void RemoveDynamicPort(NodePort port)
        {
            port.ClearConnections();
            ports.Remove(port);
        }

        internal NodePort AddPort(string fieldName, Type type, NodePort.IO direction, ConnectionType connectionType, TypeConstraint typeConstraint, bool dynamic)
        {
            NodePort p = GetPort(fieldName);
            if (p != null) return p;
            p = new NodePort(this, fieldName, type, direction, connectionType, typeConstraint, dynamic);
            ports.Add(p);
            return p;
        }

        // The value an output port hands to the inputs connected to it.
        public virtual object GetValue(NodePort port) => null;

        public T[] GetInputValues<T>(string fieldName, params T[] fallback)
        {
            NodePort p = GetPort(fieldName);
            return p != null && p.IsConnected ? p.GetInputValues<T>() : fallback;
        }

        // Static ports: one per [Input]/[Output] field of the node's class and its bases (base fields first).
        internal void UpdatePorts()
        {
            var types = new List<Type>();
            for (Type t = GetType(); t != typeof(Node); t = t.BaseType) types.Insert(0, t);
            foreach (Type t in types)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var input = f.GetCustomAttribute<InputAttribute>();
                    var output = f.GetCustomAttribute<OutputAttribute>();
                    if (input != null) AddPort(f.Name, f.FieldType, NodePort.IO.Input, input.connectionType, input.typeConstraint, false);
                    else if (output != null) AddPort(f.Name, f.FieldType, NodePort.IO.Output, output.connectionType, output.typeConstraint, false);
                }
        }

        // A new node as the serializer leaves an asset's node: defaults filled, but no scene objects (an asset holds
        // none), so the GameObject/Component placeholders put in its fields or in its struct fields are dropped.
        internal static Node New(Type type, NodeGraph graph)
        {
            var node = (Node)Activator.CreateInstance(type, true);
            Serializer.ApplyDefaults(node);
            DropSceneObjects(node, 0);
            node.graph = graph;
            node.name = type.Name;
            return node;
        }

        static object DropSceneObjects(object o, int depth)
        {
            foreach (FieldInfo f in Serializer.SerializedFields(o.GetType()))
            {
                object v = f.GetValue(o);
                if (v is GameObject || v is Component)
                {
                    Object.DestroyImmediate(v as GameObject ?? ((Component)v).gameObject);
                    f.SetValue(o, null);
                }
                else if (v != null && depth < 2 && f.FieldType.IsValueType && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum)
                    f.SetValue(o, DropSceneObjects(v, depth + 1));
            }
            return o;
        }

        // Registers the node and calls Awake/OnEnable (ports, Init), as loading or creating an asset does.
        internal void Wake()
        {
            EngineLoop.RegisterScriptable(this);
            MethodSet m = MessageDispatch.For(GetType());
            CallMessage(m.awake);
            CallMessage(m.onEnable);
        }
    }
}

public class NodeEnumAttribute : PropertyAttribute { }
