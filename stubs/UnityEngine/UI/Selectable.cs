// Stand-in for the Unity engine: UnityEngine.UI Selectable (interactable state and its color tint), ColorBlock,
// AnimationTriggers, Button (onClick fires when tapped), Toggle and ToggleGroup (a built toggle has its check mark, an
// Image; a tap flips isOn; the group keeps one on), Slider (a built slider has its fill and handle, each with an Image),
// Scrollbar and InputField (a built input field has its text and its placeholder, each a Text).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_HighlightedColor;
        [SerializeField] private Color m_PressedColor;
        [SerializeField] private Color m_SelectedColor;
        [SerializeField] private Color m_DisabledColor;
        [SerializeField] private float m_ColorMultiplier;
        [SerializeField] private float m_FadeDuration;

        public Color normalColor
        {
            get => m_NormalColor;
            set => m_NormalColor = value;
        }

        public Color highlightedColor
        {
            get => m_HighlightedColor;
            set => m_HighlightedColor = value;
        }

        public Color pressedColor
        {
            get => m_PressedColor;
            set => m_PressedColor = value;
        }

        public Color selectedColor
        {
            get => m_SelectedColor;
            set => m_SelectedColor = value;
        }

        public Color disabledColor
        {
            get => m_DisabledColor;
            set => m_DisabledColor = value;
        }

        public float colorMultiplier
        {
            get => m_ColorMultiplier;
            set => m_ColorMultiplier = value;
        }

        public float fadeDuration
        {
            get => m_FadeDuration;
            set => m_FadeDuration = value;
        }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            m_NormalColor = new Color32(255, 255, 255, 255),
            m_HighlightedColor = new Color32(245, 245, 245, 255),
            m_PressedColor = new Color32(200, 200, 200, 255),
            m_SelectedColor = new Color32(245, 245, 245, 255),
            m_DisabledColor = new Color32(200, 200, 200, 128),
            m_ColorMultiplier = 1f,
            m_FadeDuration = 0.1f,
        };
    }

    /// <summary>The animator triggers of the states, as the editor names them.</summary>
    [Serializable]
    public class AnimationTriggers
    {
        /// <summary>
        /// Each name here is fixed and read-only, and there is no selected trigger; in Unity these
        /// are settable properties with the same defaults, plus a selectedTrigger.
        /// </summary>
        public string normalTrigger => "Normal";

        public string highlightedTrigger => "Highlighted";

        public string pressedTrigger => "Pressed";

        public string disabledTrigger => "Disabled";
    }

    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled,
        }

        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [NonSerialized] private bool m_IsPointerDown;
        [NonSerialized] private bool m_HasSelection;

        public Transition transition
        {
            get => m_Transition;
            set
            {
                m_Transition = value;
                OnSetProperty();
            }
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set
            {
                m_Colors = value;
                OnSetProperty();
            }
        }

        public AnimationTriggers animationTriggers { get; } = new AnimationTriggers();

        public Graphic targetGraphic => m_TargetGraphic;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && ReferenceEquals(EventSystem.current.currentSelectedGameObject, gameObject))
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
                OnSetProperty();
            }
        }

        public Animator animator => GetComponent<Animator>();

        /// <summary>
        /// Only the component's own flag counts here; Unity also returns false when a parent
        /// CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                if (m_IsPointerDown)
                {
                    return SelectionState.Pressed;
                }
                // No hover is tracked, so Highlighted never arises here; Unity returns it while
                // the pointer is over the selectable.
                return m_HasSelection ? SelectionState.Selected : SelectionState.Normal;
            }
        }

        private void OnSetProperty() => DoStateTransition(currentSelectionState, false);

        protected override void Awake()
        {
            if ((object)m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (EventSystem.current != null && ReferenceEquals(EventSystem.current.currentSelectedGameObject, gameObject))
            {
                m_HasSelection = true;
            }
            m_IsPointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            m_IsPointerDown = false;
            m_HasSelection = false;
            // This stub clears to the normal color, while Unity's disable resets a color tint to
            // white.
            DoStateTransition(SelectionState.Normal, true);
            base.OnDisable();
        }

        /// <summary>Tints the target graphic with the state's color.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // Only a color tint is done here; Unity also swaps sprites or fires animator triggers
            // for its other transitions.
            if (!gameObject.activeInHierarchy || m_Transition != Transition.ColorTint || m_TargetGraphic == null)
            {
                return;
            }
            var tintColor = state switch
            {
                SelectionState.Highlighted => m_Colors.highlightedColor,
                SelectionState.Pressed => m_Colors.pressedColor,
                SelectionState.Selected => m_Colors.selectedColor,
                SelectionState.Disabled => m_Colors.disabledColor,
                _ => m_Colors.normalColor,
            };
            m_TargetGraphic.CrossFadeColor(tintColor * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Every pointer button counts here; Unity's Selectable ignores pointer down and up
            // from any button but the left one.
            if (IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
            m_IsPointerDown = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            m_IsPointerDown = false;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            m_HasSelection = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            m_HasSelection = false;
            DoStateTransition(currentSelectionState, false);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }

        /// <summary>
        /// Any button clicks here; Unity's Button and Toggle act only on a left click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Press();

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            // The pressed tint stays here; Unity's button fades back to its current state after
            // the fade duration.
            DoStateTransition(SelectionState.Pressed, false);
        }

        internal override string DumpInfo() => IsInteractable() ? "Button" : "Button, not interactable";
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [BuildChild] public Graphic graphic;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                SetToggleGroup(value, true);
                PlayEffect(true);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value);
        }

        protected override void OnDestroy()
        {
            if (m_Group != null)
            {
                m_Group.EnsureValidState();
            }
            base.OnDestroy();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
            PlayEffect(true);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        protected override void Start() => PlayEffect(true);

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            if (setMemberValue)
            {
                m_Group = newGroup;
            }
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
            }
            if (newGroup != null && m_IsOn && IsActive())
            {
                newGroup.NotifyToggleOn(this);
            }
        }

        private void Set(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                // The group here never lets its last toggle go off; Unity allows that when the
                // group's allowSwitchOff is set.
                if (m_IsOn || !m_Group.AnyTogglesOn())
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            PlayEffect(false);
            onValueChanged.Invoke(m_IsOn);
        }

        private void PlayEffect(bool instant)
        {
            if (graphic == null)
            {
                return;
            }
            graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData) => InternalToggle();

        internal override string DumpInfo() => "Toggle " + (m_IsOn ? "on" : "off") + (IsInteractable() ? "" : ", not interactable");
    }

    [DisallowMultipleComponent]
    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] private readonly List<Toggle> m_Toggles = new List<Toggle>();

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }

        protected override void OnEnable()
        {
            EnsureValidState();
            base.OnEnable();
        }

        /// <summary>Turns every other toggle of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            // A toggle outside the group is accepted here; Unity throws an ArgumentException for
            // it.
            foreach (var t in m_Toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        public void EnsureValidState()
        {
            if (!AnyTogglesOn() && m_Toggles.Count != 0)
            {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0]);
            }
        }

        public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        // As the editor's slider is made: a fill and a handle, each with its Image.
        [SerializeField] [BuildChild(typeof(Image))] private RectTransform m_FillRect;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect => m_FillRect;

        public float value
        {
            get => m_Value;
            set
            {
                var newValue = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == newValue)
                {
                    return;
                }
                m_Value = newValue;
                UpdateVisuals();
                m_OnValueChanged.Invoke(newValue);
            }
        }

        public SliderEvent onValueChanged => m_OnValueChanged;

        /// <summary>The fill rect's anchors follow the normalized value (left to right).</summary>
        private void UpdateVisuals()
        {
            if (m_FillRect == null)
            {
                return;
            }
            m_FillRect.anchorMin = Vector2.zero;
            // Only the fill moves here, and only left to right; Unity also places the handle and
            // follows the slider's direction.
            m_FillRect.anchorMax = new Vector2(Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value), 1f);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight = 0,
            BottomToTop = 2,
        }

        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_Value;

        public Direction direction => m_Direction;

        public float value
        {
            get => m_Value;
            // Only the clamped value is stored here; Unity's scrollbar also moves its handle and
            // invokes onValueChanged.
            set => m_Value = Mathf.Clamp01(value);
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] [BuildChild] private Text m_TextComponent;
        [SerializeField] [BuildChild(As = typeof(Text))] private Graphic m_Placeholder;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private string m_Text = string.Empty;

        public Graphic placeholder => m_Placeholder;

        public bool readOnly => m_ReadOnly;

        public SubmitEvent onEndEdit => m_OnEndEdit;

        /// <summary>The text shows in the text component; the placeholder shows while it is empty.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                // No event fires on a change here; Unity's input field invokes onValueChanged when
                // its text changes.
                m_Text = value ?? string.Empty;
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = m_Text;
                }
                if (m_Placeholder != null)
                {
                    m_Placeholder.enabled = m_Text.Length == 0;
                }
            }
        }

        /// <summary>What a user typing the text and confirming would do: the value changes, then editing ends.</summary>
        internal void Enter(string value)
        {
            text = value;
            m_OnEndEdit.Invoke(m_Text);
        }

        internal override string DumpInfo() => "InputField \"" + m_Text + "\"";
    }
}
