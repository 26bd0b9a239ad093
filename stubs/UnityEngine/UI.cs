// Stand-in for Unity's UI, not Unity's code: the controls' values and events, drawn nowhere. A host
// program plays the event system and calls their events.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Image image;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        public float minValue = 0;
        public float maxValue = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Clamped to the range; a value that changes calls the listeners.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                value = Math.Clamp(value, minValue, maxValue);
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
