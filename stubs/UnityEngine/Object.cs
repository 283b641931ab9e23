// Stand-in for the Unity engine (UnityEngine.Object): names, instance ids, Unity's null for destroyed
// objects, Instantiate (a deep copy of a GameObject hierarchy), Destroy, DontDestroyOnLoad, FindObjectOfType.
// Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Gives objects Unity's identity and null rules, where a destroyed object equals null and is
    /// false as a bool, and queues Destroy for the end of the frame. For Instantiate it clones a
    /// GameObject hierarchy: it builds fresh objects, maps each original to its copy, then copies
    /// the serializable fields and points any references into the hierarchy at the copies through
    /// that map.
    /// </summary>
    public class Object
    {
        [NonSerialized] string m_Name = "";
        [NonSerialized] readonly int m_Id = ++Engine.lastId;
        [NonSerialized] internal bool destroyed;

        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : m_Name; }
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else m_Name = value ?? ""; }
        }

        public int GetInstanceID() => m_Id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => m_Id;
        public override bool Equals(object other) => other == null ? destroyed : ReferenceEquals(this, other);

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            return la && lb ? ReferenceEquals(a, b) : la == lb;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Destroys the object at the end of the frame (OnDisable, then OnDestroy).</summary>
        public static void Destroy(Object obj)
        {
            if (obj && !Engine.toDestroy.Contains(obj)) Engine.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its whole root hierarchy as kept here, unlike Unity, which logs
            // a warning and keeps nothing when the target is not a root GameObject or a component
            // on one.
            if (go != null) go.transform.Root().gameObject.ddol = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.Find(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T)).Cast<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Copy(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Copy(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => Copy(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Copy(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Copy(original, parent, false, position, rotation);

        // A copy is built outside every scene (no life cycle), its fields copied with references into the
        // hierarchy pointed at the copies, then it is placed and activated as Unity does.
        static T Copy<T>(T original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation) where T : Object
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            // Any Object other than a GameObject or Component, such as a ScriptableObject, throws
            // here, unlike Unity, which clones it.
            if (!src) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
            copy.name = src.name + "(Clone)";
            var t = copy.transform;
            if (parent != null) t.Attach(parent, false);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else if (parent == null || worldStays) { t.position = src.transform.position; t.eulerAngles = src.transform.eulerAngles; }
            copy.prefab = false;
            if (parent == null) Engine.roots.Add(copy);
            copy.Refresh();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, map.Count == 0) { tag = src.tag, activeFlag = src.activeSelf };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.comps)
                if (!(c is Transform)) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in src.transform.children)
                CopyTree(child.gameObject, map).transform.Attach(go.transform, false);
            return go;
        }

        // Unity's serialization rule: public or [SerializeField] fields (all the engine's own), not [NonSerialized].
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (var type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && type.Assembly != typeof(Object).Assembly && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (CloneValue(f.GetValue(from), map, depth, out var value)) f.SetValue(to, value);
                }
        }

        static bool CloneValue(object v, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null string or a null field of a serializable class stays null in the copy, unlike
            // Unity, whose serializer turns them into an empty string and a new instance.
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            if (v is UnityEventBase e) { result = e.CloneFor(map); return true; }
            var type = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (CloneValue(a.GetValue(i), map, depth, out var x)) na.SetValue(x, i);
                result = na;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) nl.Add(CloneValue(item, map, depth, out var x) ? x : null);
                result = nl;
                return true;
            }
            bool serializable = type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type)
                && !(type.Namespace ?? "").StartsWith("System") && depth < 10;
            if (!serializable) return false;
            // The copy keeps the value's runtime type, unlike Unity without SerializeReference,
            // which serializes by the field's declared type.
            var n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
            CopyFields(v, n, map, depth + 1);
            result = n;
            return true;
        }
    }

    /// <summary>The engine's object lists (all objects live in one process, so the state is static).</summary>
    internal static class Engine
    {
        internal static int lastId;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> toDestroy = new List<Object>();

        /// <summary>Active objects, scene ones first, then DontDestroyOnLoad ones, depth first.</summary>
        internal static IEnumerable<GameObject> Live()
        {
            foreach (bool ddol in new[] { false, true })
                foreach (var r in roots.ToArray())
                    if (r.ddol == ddol)
                        foreach (var g in Tree(r)) yield return g;
        }

        static IEnumerable<GameObject> Tree(GameObject g)
        {
            if (!g.activeInHierarchy) yield break;
            yield return g;
            foreach (var c in g.transform.children.ToArray())
                foreach (var x in Tree(c.gameObject)) yield return x;
        }

        internal static IEnumerable<Object> Find(Type type)
        {
            foreach (var g in Live())
                foreach (var c in g.comps.ToArray())
                    if (type.IsInstanceOfType(c)) yield return c;
        }

        internal static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                g.dying = true;
                g.Refresh();
                Kill(g);
                var t = g.transform;
                if (t.parent != null) t.parent.children.Remove(t); else roots.Remove(g);
                t.parentT = null;
            }
            else if (o is Transform)
                Debug.LogError("Can't destroy Transform component of '" + o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb) { mb.ActiveChanged(false); mb.CancelInvoke(); if (mb.awoken) Msg.Send(mb, "OnDestroy"); }
                c.destroyed = true;
                c.gameObject.comps.Remove(c);
            }
            else o.destroyed = true;
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void Kill(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); if (mb.awoken) Msg.Send(mb, "OnDestroy"); }
            foreach (var child in g.transform.children.ToArray()) Kill(child.gameObject);
            foreach (var c in g.comps) c.destroyed = true;
            g.destroyed = true;
        }
    }

    /// <summary>Calls Unity's messages (Awake, Start, Update, ...) by name, logging their exceptions as Unity does.</summary>
    internal static class Msg
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (cache.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return cache[key] = m;
        }

        internal static object Send(Component target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }
    }
}
