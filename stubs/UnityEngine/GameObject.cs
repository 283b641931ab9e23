// Stand-in for the Unity engine (UnityEngine.GameObject): name, tag, active flags, components and the
// lookups by name, path and tag. Written for this project.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeFlag = true;
        internal bool live;      // activeInHierarchy as the life cycle last saw it
        internal bool prefab;    // a root kept outside every scene (Prefab.New, or a copy being built)
        internal bool ddol;      // a root kept through scene loads
        internal bool dying;
        internal bool loading;   // a root made while its scene is being built: no life cycle until the build ends
        string m_Tag = "Untagged";

        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { if (loading = SceneManagement.SceneManager.Building) SceneManagement.SceneManager.built.Add(this); Engine.roots.Add(this); Refresh(); }
        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            this.prefab = prefab;
            transform = new RectTransform();
            Attach(transform);
        }

        public GameObject gameObject => this;
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || dying || !activeFlag) return false;
                var p = transform.parent;
                return p == null ? !prefab && !loading : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Refresh();
        }

        // Runs the life cycle of this object and its children when activeInHierarchy has changed:
        // Awake (first time) and OnEnable on activation, OnDisable (and coroutines stopped) on deactivation.
        internal void Refresh()
        {
            bool now = activeInHierarchy;
            if (now != live)
            {
                live = now;
                foreach (var c in comps.ToArray())
                {
                    if (live != now) return;     // a callback changed it again; that call did the rest
                    if (c is MonoBehaviour mb && !mb.destroyed) mb.ActiveChanged(now);
                }
            }
            foreach (var child in transform.children.ToArray()) child.gameObject.Refresh();
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
                if (live) mb.ActiveChanged(true);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return transform;
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            return Attach((Component)Activator.CreateInstance(componentType, true));
        }

        public Component GetComponent(Type type) => comps.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => comps.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            found.AddRange(g.GetComponents<T>());
            foreach (var child in g.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>An active object by name, or by a path "a/b" (the last names of its hierarchy; a leading '/' means from a root).</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool fromRoot = name.StartsWith("/");
            if (fromRoot) parts = parts.Skip(1).ToArray();
            return Engine.Live().FirstOrDefault(g =>
            {
                var t = g.transform;
                for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                    if (t == null || t.name != parts[i]) return false;
                return !fromRoot || t == null;
            });
        }

        public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().FirstOrDefault(g => g.tag == tag);
    }
}
