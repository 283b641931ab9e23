// Stand-in for the Unity engine (attributes SerializeField and RequireComponent, Camera, Canvas,
// Collider/BoxCollider, Animation with its AnimationState and WrapMode). Written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Instantiate copies private fields that carry it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>AddComponent adds the required components first when they are missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }

    public sealed class Camera : Behaviour
    {
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>Null for an overlay canvas (screen pixels are world units).</summary>
        public Camera worldCamera { get; set; }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        /// <summary>A disabled collider gets no OnMouseDown/OnMouseUp from the console's click.</summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class BoxCollider : Collider { }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationState
    {
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>Keeps each clip's state (speed, wrap mode); nothing is animated.</summary>
    public sealed class Animation : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { name = name };
                return s;
            }
        }
    }
}
