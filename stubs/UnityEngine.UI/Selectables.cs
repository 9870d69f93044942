/*
 * Stand-in for the engine UI library's controls (UnityEngine.UI) as this project customised it:
 * Selectable, Button, Toggle, ToggleGroup, InputField and ScrollRect. Besides their stock work
 * (a toggle in a group switches the others off, an input field holds its text), the controls
 * send the project's UI events to the nearest IUIEventListener: "Down"/"Up" from every
 * interactable control, "Click" from buttons and toggles, "Change" when a toggle changes (from its
 * group, with the toggle as item, when it is switched on in a group) and when an input field ends
 * editing. ToggleGroup adds SelectItemById/GetSelectedItem and remembers each group's selection
 * in the private s_sel_map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Transition transition { get; set; }
        public Graphic targetGraphic { get; set; }

        public virtual bool IsInteractable()
        {
            return m_Interactable && IsActive();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable()) SendUIEvent("Down", eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (IsInteractable()) SendUIEvent("Up", eventData);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable()) return;
            SendUIEvent("Click", eventData);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        /// <summary>
        /// Enabled toggles, so a group can find members that are not below it.
        /// </summary>
        internal static readonly HashSet<Toggle> s_active = new HashSet<Toggle>();

        bool m_IsOn;
        ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }
        public bool isOn { get { return m_IsOn; } set { Set(value); } }

        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (value && m_Group != null) m_Group.NotifyToggleOn(this);
            onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable()) return;
            SendUIEvent("Click", eventData);
            if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff) return;
            isOn = !m_IsOn;
            if (m_Group == null) SendUIEvent("Change", eventData, this);
            else if (m_IsOn) m_Group.SendChange(this, eventData);
        }

        protected override void OnEnable() { s_active.Add(this); }
        protected override void OnDisable() { s_active.Remove(this); }
    }

    public class ToggleGroup : UIBehaviour
    {
        /// <summary>
        /// Last selected toggle name by group path; cleared all at once by the UI helpers.
        /// </summary>
        static IDictionary s_sel_map = new Dictionary<string, string>();

        public bool allowSwitchOff;

        /// <summary>
        /// Members of the group: toggles below it (active or not) and enabled toggles elsewhere.
        /// </summary>
        List<Toggle> Toggles()
        {
            var list = new List<Toggle>();
            GetComponentsInChildren(true, list);
            foreach (var t in Toggle.s_active)
                if (!list.Contains(t)) list.Add(t);
            list.RemoveAll(t => t.group != this);
            return list;
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in Toggles())
                if (t != toggle) t.isOn = false;
            s_sel_map[gameObject.GetPath()] = toggle.name;
        }

        internal void SendChange(Toggle toggle, PointerEventData eventData)
        {
            SendUIEvent("Change", eventData, toggle);
        }

        public Toggle GetSelectedItem()
        {
            return Toggles().Find(t => t.isOn);
        }

        /// <summary>
        /// Switches on the member toggle with that name.
        /// </summary>
        public void SelectItemById(string id)
        {
            var t = Toggles().Find(x => x.name == id);
            if (t != null) t.isOn = true;
            else Debug.LogError("ToggleGroup.SelectItemById, not found:" + id + ", group:" + name);
        }

        /// <summary>
        /// Restores the selection this group had when it was last used.
        /// </summary>
        protected override void OnEnable()
        {
            var id = s_sel_map[gameObject.GetPath()] as string;
            var t = id != null ? Toggles().Find(x => x.name == id) : null;
            if (t != null) t.isOn = true;
        }
    }

    public class InputField : Selectable, ITextOwner
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        public Text textComponent;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        /// <summary>
        /// The text; the text component shows it.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (textComponent != null) textComponent.text = value;
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Ends editing: raises onEndEdit and sends "Change".
        /// </summary>
        public void DeactivateInputField()
        {
            onEndEdit.Invoke(m_Text);
            SendUIEvent("Change", null, this);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }
}
