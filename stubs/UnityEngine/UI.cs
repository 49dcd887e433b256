// Stands in for UnityEngine.UI: Text, Image, Button, Toggle, ToggleGroup, InputField (state only, no drawing).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;

        /// <summary>Estimated from the text: 0.6 of the font size per narrow (ASCII) character, a full font size per wide one.</summary>
        public float preferredWidth
        {
            get
            {
                float w = 0;
                foreach (char c in text ?? string.Empty)
                    w += c < 128 ? 0.6f * fontSize : fontSize;
                return w;
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        Sprite overrideValue;

        public Sprite overrideSprite
        {
            get { return overrideValue != null ? overrideValue : sprite; }
            set { overrideValue = value; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        public Image image
        {
            get { return GetComponent<Image>(); }
        }

        /// <summary>
        /// Does nothing here. Unity's Select makes this the EventSystem's selected object.
        /// </summary>
        public virtual void Select()
        {
        }

        /// <summary>Like Unity's default controls: an Image on the object and a child GameObject holding a Text.</summary>
        internal void AddLabel(string childName)
        {
            if (GetComponent<Image>() == null)
                gameObject.AddComponent<Image>();
            GameObject label = new GameObject(childName);
            label.AddComponent<Text>();
            label.transform.SetParent(transform, false);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Unity's AddComponent&lt;Button&gt;() adds no Image and no child Text; only the editor's
        /// UI menu builds them, and this stub copies that menu.
        /// </summary>
        internal override void OnAdded()
        {
            AddLabel("Text");
        }
    }

    /// <summary>Turning a toggle on turns the group's other toggles off (their events fire first).</summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        ToggleGroup groupValue;

        internal override void OnAdded()
        {
            AddLabel("Label");
        }

        public bool isOn
        {
            get { return on; }
            set
            {
                // allowSwitchOff is never read. Unity keeps the last toggle of a group on when
                // switching off isn't allowed, but this stub turns it off.
                if (on == value)
                    return;
                on = value;
                if (on && groupValue != null)
                    groupValue.NotifyToggleOn(this);
                onValueChanged.Invoke(on);
            }
        }

        public ToggleGroup group
        {
            get { return groupValue; }
            set
            {
                if (groupValue != null)
                    groupValue.UnregisterToggle(this);
                groupValue = value;
                if (value != null)
                {
                    value.RegisterToggle(this);
                    if (on)
                        value.NotifyToggleOn(this);
                }
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
        readonly List<Toggle> toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
                toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle)
        {
            toggles.Remove(toggle);
        }

        public void NotifyToggleOn(Toggle toggle)
        {
            // Unity throws ArgumentException for a toggle that is not in the group; this stub adds
            // the toggle to the group instead.
            RegisterToggle(toggle);
            toggles.RemoveAll(t => t == null);
            foreach (Toggle t in toggles.ToArray())
                if (!ReferenceEquals(t, toggle))
                    t.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;

        /// <summary>Stand-in only: true once Select or ActivateInputField was called.</summary>
        public bool isFocused { get; private set; }

        public override void Select()
        {
            isFocused = true;
        }

        public void ActivateInputField()
        {
            isFocused = true;
        }
    }
}
