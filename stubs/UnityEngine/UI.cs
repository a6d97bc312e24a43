// Stand-in for UnityEngine.UI: graphics and controls as plain state; buttons, toggles and dropdowns fire their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// Empty, and Image does not override it here, so on an Image nothing changes. Unity's
        /// Image sets its size to the sprite's.
        /// </summary>
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get; set; }
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        internal bool Clickable => IsActive() && m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick ??= new ButtonClickedEvent(); set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so any button counts. Unity's Button and Toggle respond only
            // to the left button.
            if (Clickable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleGroup m_Group;
        ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => m_OnValueChanged ??= new ToggleEvent(); set => m_OnValueChanged = value; }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (IsActive()) m_Group?.Toggles.Remove(this);
                m_Group = value;
                if (IsActive()) Register();
            }
        }

        /// <summary>Setting it fires onValueChanged on a change. In a group that does not allow switching off, the
        /// last toggle on stays on; turning one on turns the others of its group off.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                bool was = m_IsOn;
                m_IsOn = value;
                if (m_Group != null && m_Group.IsActive() && IsActive())
                {
                    if (m_IsOn || (!m_Group.AnyOtherOn(this) && !m_Group.allowSwitchOff))
                    {
                        m_IsOn = true;
                        m_Group.TurnOthersOff(this);
                    }
                }
                if (was != m_IsOn) onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Clickable) isOn = !isOn;
        }

        void Register()
        {
            if (m_Group == null) return;
            if (!m_Group.Toggles.Contains(this)) m_Group.Toggles.Add(this);
            if (m_IsOn) m_Group.TurnOthersOff(this);
        }

        protected override void OnEnable() => Register();
        protected override void OnDisable() => m_Group?.Toggles.Remove(this);
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] List<Toggle> m_Toggles;
        internal List<Toggle> Toggles => m_Toggles ??= new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal bool AnyOtherOn(Toggle t) => Toggles.Exists(o => o != t && o.isOn);

        internal void TurnOthersOff(Toggle on)
        {
            foreach (var t in Toggles.ToArray())
                if (t != on && t.isOn) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        float m_MinValue, m_MaxValue = 1f, m_Value;
        /// <summary>
        /// Setting value fires no event here. Unity's Slider invokes onValueChanged on a change.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Math.Clamp(value, m_MinValue, m_MaxValue); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        int m_Value;
        List<OptionData> m_Options = new List<OptionData>();
        DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options ??= new List<OptionData>(); set => m_Options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged ??= new DropdownEvent(); set => m_OnValueChanged = value; }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options) this.options.Add(new OptionData(o));
        }

        /// <summary>The selected option index; a change fires onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Math.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        /// <summary>
        /// Empty, as are both LayoutRebuilder methods below. In Unity these resize and lay out the
        /// rects, so sizes and positions here never change through layout.
        /// </summary>
        public virtual void SetLayoutHorizontal() { }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
