// Stand-in for TextMesh Pro's UI widgets: text, input field and dropdown state and events, no rendering.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";
        public string text { get => m_text; set => m_text = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        public SubmitEvent onEndEdit = new SubmitEvent();
        [SerializeField] string m_Text = "";

        public bool isFocused { get; private set; }

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                m_Text = value;
            }
        }

        public void ActivateInputField() => isFocused = true;

        /// <summary>Unfocuses; a field that was focused ends its edit.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        // Enter ends the focused field's edit.
        void Update()
        {
            if (!isFocused || Keyboard.current == null || !Keyboard.current.enterKey.wasPressedThisFrame) return;
            DeactivateInputField();
        }

        void OnDisable() => DeactivateInputField();
    }

    /// <summary>Shares the uGUI dropdown's options, value and event; adds what TMP's adds.</summary>
    public class TMP_Dropdown : Dropdown
    {
        public void AddOptions(List<string> options)
        {
            foreach (string option in options) this.options.Add(new OptionData(option));
        }

        /// <summary>Nothing is drawn here: a no-op.</summary>
        public void RefreshShownValue() { }
    }
}
