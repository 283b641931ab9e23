// Stand-in for the Unity engine's UI (UnityEngine.UI: Graphic, Text, Image, RawImage, Selectable,
// Button, Toggle, ToggleGroup, InputField, Dropdown, GraphicRaycaster). Nothing is drawn; the values
// and events behave as Unity's do, and the console's click/type/select commands drive them.
// Written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : Graphic
    {
        Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        /// <summary>Sizes the rectangle to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (m_Sprite != null) rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : Graphic
    {
        Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        internal bool Usable => isActiveAndEnabled && m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>
        /// Any pointer button triggers the click in this stub, since eventData is ignored; Unity's
        /// Button reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (Usable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleGroup m_Group;
        ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Raises onValueChanged when it changes. In a group: turning on turns the others off;
        /// the last one on stays on unless the group allows switching off.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && m_Group.toggles.Contains(this) && (m_IsOn || (!m_Group.allowSwitchOff && !m_Group.AnyTogglesOn())))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                if (m_IsOn == value) onValueChanged.Invoke(m_IsOn);
            }
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.toggles.Remove(this);
                m_Group = value;
                if (isActiveAndEnabled) Join();
            }
        }

        void Join()
        {
            if (m_Group == null) return;
            if (!m_Group.toggles.Contains(this)) m_Group.toggles.Add(this);
            if (m_IsOn) m_Group.NotifyToggleOn(this);
        }

        void OnEnable() => Join();
        void OnDisable() => m_Group?.toggles.Remove(this);

        /// <summary>
        /// The pressed button is not checked here either, whereas Unity's Toggle flips only on a
        /// left-button click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (Usable) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        bool m_AllowSwitchOff;
        [NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToArray())
                if (!ReferenceEquals(t, toggle)) t.isOn = false;
        }

        // As Unity's group starts: with switching off not allowed, one toggle is on.
        void Start()
        {
            if (!m_AllowSwitchOff && !AnyTogglesOn() && toggles.Count > 0) toggles[0].isOn = true;
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        /// <summary>Null means empty; a change raises onValueChanged.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;
        Text m_CaptionText;
        DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Clamped to the options; a change shows the option's text and raises onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                value = Math.Max(0, Math.Min(value, m_Options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }

        public void RefreshShownValue()
        {
            // With no options the caption keeps its old text in this stub; Unity's Dropdown sets
            // the caption to an empty string in that case.
            if (m_CaptionText != null && m_Value < m_Options.Count) m_CaptionText.text = m_Options[m_Value].text;
        }

        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) => AddOptions(options.Select(s => new OptionData(s)).ToList());
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
    }

    /// <summary>Finds the graphics of its canvas under a screen point (screen pixels are world units),
    /// topmost first.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var hits = gameObject.GetComponentsInChildren<Graphic>()
                .Where(g => g.isActiveAndEnabled && g.raycastTarget && Contains(g.rectTransform, eventData.position))
                .Reverse();
            foreach (var g in hits) resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
        }

        /// <summary>
        /// Rotation and scale are ignored: the rectangle is sizeDelta centred on the world
        /// position, whereas Unity tests the point against the rectangle's transformed corners.
        /// </summary>
        static bool Contains(RectTransform t, Vector2 point)
        {
            var p = t.position;
            var size = t.sizeDelta;
            return Math.Abs(point.x - p.x) <= size.x / 2 && Math.Abs(point.y - p.y) <= size.y / 2;
        }
    }
}
