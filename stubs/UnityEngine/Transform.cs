// Stand-in for UnityEngine.Transform and RectTransform (Unity engine API, not available here): parent, children, local and world pose.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        Transform m_Parent;

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform Root => m_Parent == null ? this : m_Parent.Root;

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value);
        }

        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        Vector3 LossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.LossyScale, localScale);

        Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(localRotation) * ((m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - localPosition);
            return Vector3.Scale(local, Inverse(localScale));
        }

        static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0f ? 0f : 1f / s.x, s.y == 0f ? 0f : 1f / s.y, s.z == 0f ? 0f : 1f / s.z);

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        // Keeps the world position, rotation and scale, as Unity does.
        public void SetParent(Transform newParent)
        {
            if (newParent == m_Parent)
                return;
            for (Transform t = newParent; t != null; t = t.m_Parent)
                if (t == this)
                    return;
            Vector3 p = position, s = LossyScale;
            Quaternion r = rotation;
            bool wasLive = gameObject.IsLive;
            SceneData scene = gameObject.RootScene;
            if (m_Parent == null && scene != null)
                scene.m_Roots.Remove(gameObject);
            SetParentRaw(newParent);
            if (newParent == null && scene != null)
                scene.m_Roots.Add(gameObject);
            gameObject.m_Scene = newParent == null ? scene : null;
            position = p;
            rotation = r;
            localScale = newParent == null ? s : Vector3.Scale(s, Inverse(newParent.LossyScale));
            if (!wasLive && gameObject.IsLive)
                EngineLoop.Activate(gameObject);
            else if (wasLive && !gameObject.IsLive)
                EngineLoop.Deactivate(gameObject);
        }

        internal void SetParentRaw(Transform newParent)
        {
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            m_Parent = newParent;
            if (newParent != null)
                newParent.m_Children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // This stub writes the size straight into sizeDelta. Unity subtracts the anchors'
            // share of the parent's size first, so the two agree only when the anchors meet.
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }

        // Unity swaps the Transform of a GameObject for a RectTransform when one is added.
        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            Transform parent = old.parent;
            int index = parent == null ? -1 : parent.m_Children.IndexOf(old);
            old.SetParentRaw(null);
            if (parent != null)
            {
                SetParentRaw(parent);
                parent.m_Children.Remove(this);
                parent.m_Children.Insert(index, this);
            }
            foreach (Transform child in old.m_Children.ToArray())
                child.SetParentRaw(this);
        }
    }
}
