// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform, RectTransformUtility): parent and
// children, local and world position (world = the parents' positions added), euler rotation, scale, and
// the UI rectangle (sizeDelta, anchoredPosition, rect, centred). Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 m_Position, m_Euler;
        Vector3 m_Scale = Vector3.one;

        public Vector3 localPosition { get => m_Position; set => m_Position = value; }
        public Vector3 position
        {
            get => parentT == null ? m_Position : parentT.position + m_Position;
            set => m_Position = parentT == null ? value : value - parentT.position;
        }

        public Vector3 localEulerAngles { get => m_Euler; set => m_Euler = Normalize(value); }
        public Vector3 eulerAngles
        {
            get => parentT == null ? m_Euler : Normalize(parentT.eulerAngles + m_Euler);
            set => m_Euler = Normalize(parentT == null ? value : value - parentT.eulerAngles);
        }
        public Quaternion localRotation { get => Quaternion.Euler(m_Euler); set => localEulerAngles = value.eulerAngles; }
        public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }
        public Vector3 localScale { get => m_Scale; set => m_Scale = value; }

        /// <summary>Adds the angles to the local euler angles.</summary>
        public void Rotate(Vector3 eulers) => localEulerAngles = m_Euler + eulers;

        static Vector3 Normalize(Vector3 v) => new Vector3(Angle(v.x), Angle(v.y), Angle(v.z));
        static float Angle(float a) { a %= 360f; return a < 0 ? a + 360f : a; }

        public Transform parent { get => parentT; set => SetParent(value); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentT)) return;
            for (var p = parent; p != null; p = p.parentT)
                if (ReferenceEquals(p, this)) { Debug.LogError("Can't set the parent of '" + name + "' to one of its own children."); return; }
            bool wasRoot = parentT == null;
            Attach(parent, worldPositionStays);
            if (wasRoot) Engine.roots.Remove(gameObject);
            if (parent == null) Engine.roots.Add(gameObject); else gameObject.ddol = false;
            gameObject.Refresh();
        }

        // The structural part of SetParent (no life cycle, no scene root list).
        internal void Attach(Transform parent, bool worldPositionStays)
        {
            var worldPos = position;
            var worldEuler = eulerAngles;
            parentT?.children.Remove(this);
            parentT = parent;
            parent?.children.Add(this);
            if (worldPositionStays) { position = worldPos; eulerAngles = worldEuler; }
        }

        internal Transform Root() => parentT == null ? this : parentT.Root();

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>A child by name, or a descendant by a path "a/b" (inactive ones too).</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }
    }

    /// <summary>Every GameObject's transform is one. Anchors and pivot sit at the centre.</summary>
    public class RectTransform : Transform
    {
        Vector2 m_SizeDelta = new Vector2(100, 100);

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Rect rect => new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y);
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen pixels are world units here (an overlay canvas), so the local point is the offset from the rectangle's position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
