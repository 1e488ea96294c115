// Stand-in for Unity UI's controls (UnityEngine.UI): Button, Toggle, Slider, InputField with their events.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Unity also returns false when a parent CanvasGroup turns interaction off; no group is
        /// read here.
        /// </summary>
        public virtual bool IsInteractable() => interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // A tap: only an active, interactable button answers, as in Unity.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is not read here or in Toggle; Unity's Button and Toggle ignore any
            // pointer button but the left one.
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;

        public ToggleEvent onValueChanged = new ToggleEvent();

        // Setting a different value raises onValueChanged, as in Unity.
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float max = 1f, current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float maxValue { get => max; set { max = value; Set(current); } }
        // Kept within 0..maxValue; a change raises onValueChanged.
        public virtual float value { get => current; set => Set(value); }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, 0f, max);
            if (current == v) return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        string content = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get => content;
            set
            {
                string v = value ?? "";
                if (content == v) return;
                content = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
