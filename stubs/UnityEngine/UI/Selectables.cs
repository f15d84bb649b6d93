// Stand-in for UnityEngine.UI selectables (Selectable, Button, Slider, Toggle, Scrollbar) and Navigation: state and events, nothing drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        /// <summary>
        /// Holds only two of Unity's modes, with Unity's numbers. Unity also has Horizontal (1),
        /// Vertical (2) and Explicit (4).
        /// </summary>
        public enum Mode { None = 0, Automatic = 3 }

        [SerializeField] Mode m_Mode;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] Navigation m_Navigation = new Navigation { mode = Navigation.Mode.Automatic };
        [SerializeField] bool m_Interactable = true;

        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }

        // Turning it off drops the EventSystem's selection of it.
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        public void Select()
        {
            if (EventSystem.current == null || EventSystem.current.selecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        void Press()
        {
            // Checks only this component's own interactable flag. Unity's check also requires
            // every CanvasGroup above to allow interaction.
            if (!isActiveAndEnabled || !interactable) return;
            m_OnClick.Invoke();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        // Clamped to min/max (rounded for whole numbers); listeners hear of a change only.
        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; m_OnValueChanged.Invoke(value); } }
        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public void SetIsOnWithoutNotify(bool value) => m_IsOn = value;

        /// <summary>
        /// As in Press, CanvasGroups above are not consulted here, unlike Unity.
        /// </summary>
        void Flip() { if (isActiveAndEnabled && interactable) isOn = !isOn; }
        public void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Flip(); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable { }
}
