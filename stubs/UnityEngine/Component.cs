// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): components on a
// GameObject, the enabled flag and the script life cycle (Awake, OnEnable, OnDisable), coroutines and
// Invoke. Written for this project.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                (this as MonoBehaviour)?.EnabledChanged();
            }
        }

        public bool isActiveAndEnabled => this is MonoBehaviour mb ? mb.enabledCalled : m_Enabled && go != null && go.activeInHierarchy;
    }

    /// <summary>
    /// A script. Made with `new` it is a plain object (no GameObject, no life cycle); added with
    /// AddComponent it gets Awake/OnEnable when its object is active, Start before its first Update.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, enabledCalled, started;

        internal void ActiveChanged(bool active)
        {
            if (active)
            {
                if (!awoken) { awoken = true; Msg.Send(this, "Awake"); }
                if (enabled && go.live && !enabledCalled && !destroyed) { enabledCalled = true; Msg.Send(this, "OnEnable"); }
            }
            else
            {
                StopAllCoroutines();
                if (enabledCalled) { enabledCalled = false; Msg.Send(this, "OnDisable"); }
            }
        }

        internal void EnabledChanged()
        {
            if (go == null || !go.live || destroyed) return;
            if (enabled && awoken && !enabledCalled) { enabledCalled = true; Msg.Send(this, "OnEnable"); }
            else if (!enabled && enabledCalled) { enabledCalled = false; Msg.Send(this, "OnDisable"); }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Msg.Find(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Coroutines.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName) => Coroutines.Stop(c => ReferenceEquals(c.owner, this) && c.method == methodName);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(c => ReferenceEquals(c.owner, this) && ReferenceEquals(c.routine, routine));
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(c => ReferenceEquals(c, routine));
        public void StopAllCoroutines() => Coroutines.Stop(c => ReferenceEquals(c.owner, this));

        /// <summary>Calls the method (no arguments, any access) after `time` seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            if (Msg.Find(GetType(), methodName) == null)
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
            else
                Coroutines.invokes.Add(new Coroutines.Invocation { owner = this, method = methodName, at = Time.time + time });
        }

        public void CancelInvoke() => Coroutines.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
        public void CancelInvoke(string methodName) => Coroutines.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
    }
}
