// Stand-in for UnityEngine.Transform and RectTransform: hierarchy and position/rotation/scale math, nothing drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos, localScl = Vector3.one;
        internal Quaternion localRot = Quaternion.identity;

        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public int childCount => children.Count;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = Quaternion.Normalize(value); }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentTr == null ? localPos : parentTr.TransformPoint(localPos);
            set => localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTr == null ? localRot : parentTr.rotation * localRot;
            set => localRot = Quaternion.Normalize(parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value);
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies scales axis by axis and ignores rotation. Unity derives lossyScale from the
        /// full world matrix, so the two can differ under a rotated, unevenly scaled parent.
        /// </summary>
        public Vector3 lossyScale => parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRot * Vector3.Scale(localScl, p) + localPos;
            return parentTr == null ? v : parentTr.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentTr == null ? p : parentTr.InverseTransformPoint(p);
            return Vector3.Scale(Quaternion.Inverse(localRot) * (v - localPos), Inv(localScl));
        }

        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 r = localRot * Vector3.Scale(localScl, v);
            return parentTr == null ? r : parentTr.TransformVector(r);
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 r = parentTr == null ? v : parentTr.InverseTransformVector(v);
            return Vector3.Scale(Quaternion.Inverse(localRot) * r, Inv(localScl));
        }

        static Vector3 Inv(Vector3 s) => new Vector3(s.x != 0f ? 1f / s.x : 0f, s.y != 0f ? 1f / s.y : 0f, s.z != 0f ? 1f / s.z : 0f);

        public void Rotate(Vector3 eulers) => localRotation = localRot * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parentTr) if (t == parent) return true;
            return false;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == parentTr) return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent of " + name + " to one of its own children.");
                return;
            }
            Link(p, worldPositionStays);
            EngineLoop.RefreshActive(go);
        }

        // Moves under p (null: a root of its scene), keeping the world pose if asked; the subtree takes p's scene.
        internal void Link(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (parentTr != null) { parentTr.children.Remove(this); parentTr = null; }
            else EngineLoop.RemoveRoot(go);
            if (p == null) EngineLoop.AddRoot(go.sceneData, go);
            else
            {
                parentTr = p;
                p.children.Add(this);
                if (go.sceneData != p.go.sceneData) EngineLoop.SetSceneRecursive(go, p.go.sceneData);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScl = p == null ? ws : Vector3.Scale(ws, Inv(p.lossyScale));
            }
        }

        List<Transform> Siblings => parentTr != null ? parentTr.children : go.sceneData?.roots;

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        // AddComponent<RectTransform>: the RectTransform takes this Transform's place, pose and links.
        internal RectTransform ReplaceWithRect()
        {
            var rt = new RectTransform { localPos = localPos, localRot = localRot, localScl = localScl, parentTr = parentTr };
            rt.children.AddRange(children);
            foreach (Transform c in children) c.parentTr = rt;
            var sibs = Siblings;
            if (sibs != null) sibs[sibs.IndexOf(this)] = rt;
            int i = go.comps.IndexOf(this);
            rt.go = go;
            go.comps[i] = rt;
            go.tr = rt;
            rt.awoken = awoken;
            EngineLoop.RegisterComponent(rt);
            destroyed = true;
            return rt;
        }
    }

    // Partial: the UI part of the stand-in adds its members in its own file.
    public partial class RectTransform : Transform
    {
        /// <summary>
        /// Stored apart from localPosition here. In Unity, setting anchoredPosition moves the
        /// transform's local position, and moving the transform changes anchoredPosition.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
