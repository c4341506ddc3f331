// Stand-in for Unity UI's controls (UnityEngine.UI): Selectable, Button, Toggle, ToggleGroup, Slider,
// Dropdown, InputField. They hold their values and react to the pointer events the EventSystem sends:
// a press selects the control and shows the pressed sprite/trigger (SpriteSwap/Animation transitions;
// ColorTint draws nothing); Button.onClick fires on click while interactable (its own flag and every
// CanvasGroup above); Toggle flips on click; Slider follows the pointer along its rectangle; Dropdown's
// Show builds a "Dropdown List" of buttons over a full-screen "Blocker", as Unity names them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        /// <summary>
        /// Only the pressed sprite exists in this stub, unlike Unity's SpriteState, which also
        /// holds highlighted, selected and disabled sprites.
        /// </summary>
        public Sprite pressedSprite;
    }

    /// <summary>
    /// Unlike Unity's Selectable, pointer enter/exit and move events are not handled, so there is
    /// no highlighted look and no keyboard navigation.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        public Transition transition = Transition.ColorTint;
        public SpriteState spriteState;

        /// <summary>
        /// Only stores the flag here, unlike Unity, which also drops the EventSystem selection from
        /// a selected control made non-interactable.
        /// </summary>
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>Unset, it is the Graphic on the same object, as the editor would have assigned.</summary>
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        public Animator animator { get { return GetComponent<Animator>(); } }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.interactable) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsInteractable()) return;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            DoStateTransition(true);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) DoStateTransition(false);
        }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }

        private void DoStateTransition(bool pressed)
        {
            if (transition == Transition.SpriteSwap && image != null) image.overrideSprite = pressed ? spriteState.pressedSprite : null;
            var a = animator;
            if (transition == Transition.Animation && a != null) a.SetTrigger(pressed ? "Pressed" : "Normal");
        }
    }

    /// <summary>
    /// No ISubmitHandler here, unlike Unity's Button, so a submit key does not click it.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // Setting false here turns off even the group's only toggle that is on when
                // switch-off is disallowed, unlike Unity, which keeps it on; only OnPointerClick
                // guards that case.
                if (value && m_Group != null) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group { get { return m_Group; } set { m_Group = value; if (m_IsOn && value != null) value.NotifyToggleOn(this); } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff && m_Group.ActiveCount() <= 1) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        private IEnumerable<Toggle> Toggles()
        {
            foreach (var t in FindObjectsOfType<Toggle>()) if (t.group == this) yield return t;
        }

        /// <summary>Turns every other toggle of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            // Membership of toggle is not checked, unlike Unity, which throws ArgumentException
            // for a toggle outside the group.
            foreach (var t in Toggles()) if (t != toggle) t.isOn = false;
        }

        internal int ActiveCount()
        {
            int n = 0;
            foreach (var t in Toggles()) if (t.isOn) n++;
            return n;
        }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        public float value { get { return m_Value; } set { Set(value, true); } }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (wholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable()) Follow(eventData);
        }

        public void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }

        public void OnDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) Follow(eventData);
        }

        // Left to right along the slider's own rectangle.
        private void Follow(PointerEventData eventData)
        {
            var rt = transform as RectTransform;
            Vector2 local;
            if (rt == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, null, out local)) return;
            // Maps along the slider's own rectangle, unlike Unity, which uses the fill or handle
            // area, honours direction and keeps the grab offset on the handle.
            normalizedValue = Mathf.InverseLerp(rt.rect.xMin, rt.rect.xMax, local.x);
        }
    }

    /// <summary>
    /// Holds no text and takes no typing in this stub, unlike Unity's InputField; it acts only as a
    /// plain Selectable.
    /// </summary>
    public class InputField : Selectable
    {
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData() { }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public Text captionText;
        public Image captionImage;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();
        public float itemHeight = 40f;
        [NonSerialized] private GameObject m_List;
        [NonSerialized] private GameObject m_Blocker;

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }

        /// <summary>Clamped to the options; ignored while there are none. Sends onValueChanged on change.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        void Start() { RefreshShownValue(); }

        public void RefreshShownValue()
        {
            var data = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : new OptionData();
            if (captionText != null) captionText.text = data.text ?? "";
            if (captionImage != null) { captionImage.sprite = data.image; captionImage.enabled = data.image != null; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Show();
        }

        /// <summary>Opens the list: a "Blocker" covering the root canvas (click closes) under a "Dropdown List"
        /// hanging below the dropdown with one button per option (click selects it and closes).</summary>
        public void Show()
        {
            var canvas = GetComponentInParent<Canvas>();
            if (m_List != null || !IsActive() || !IsInteractable() || canvas == null) return;
            m_Blocker = NewChild("Blocker", canvas.rootCanvas.transform, 29999, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero);
            m_Blocker.AddComponent<Image>().color = Color.clear;
            m_Blocker.AddComponent<Button>().onClick.AddListener(Hide);
            // Built in code from plain Buttons, unlike Unity, which clones the dropdown's template
            // and fills it with Toggle items.
            m_List = NewChild("Dropdown List", transform, 30000, Vector2.zero, new Vector2(1f, 0f), new Vector2(0.5f, 1f), Vector2.zero, new Vector2(0f, itemHeight * m_Options.Count));
            m_List.AddComponent<Image>();
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                var item = NewChild("Item " + i + ": " + m_Options[i].text, m_List.transform, -1, new Vector2(0f, 1f), Vector2.one, new Vector2(0.5f, 1f), new Vector2(0f, -itemHeight * i), new Vector2(0f, itemHeight));
                item.AddComponent<Image>().sprite = m_Options[i].image;
                item.AddComponent<Button>().onClick.AddListener(() => { value = index; Hide(); });
                var label = NewChild("Item Label", item.transform, -1, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero).AddComponent<Text>();
                label.text = m_Options[i].text ?? "";
                label.raycastTarget = false;
            }
        }

        public void Hide()
        {
            // Destroys the list at once, unlike Unity, which fades it out first.
            if (m_List != null) Destroy(m_List);
            if (m_Blocker != null) Destroy(m_Blocker);
            m_List = m_Blocker = null;
        }

        private static GameObject NewChild(string name, Transform parent, int sortingOrder, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector2 position, Vector2 size)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            rt.SetParent(parent, false);
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            rt.pivot = pivot;
            rt.anchoredPosition = position;
            rt.sizeDelta = size;
            if (sortingOrder >= 0)
            {
                var c = go.AddComponent<Canvas>();
                c.overrideSorting = true;
                c.sortingOrder = sortingOrder;
            }
            return go;
        }
    }
}
