// Stand-in for TextMesh Pro's TMP_InputField: keeps its text and fires its events; the host types into it with Type and presses Return with Submit (TextMesh Pro is not available here).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected int m_CharacterLimit;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();

        [NonSerialized] private bool _focused;

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                SetText(m_Text, false);
            }
        }

        public bool isFocused
        {
            get { return _focused; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public SubmitEvent onSubmit
        {
            get { return m_OnSubmit; }
            set { m_OnSubmit = value; }
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        /// <summary>
        /// The field is focused at once here, whereas TextMesh Pro's field only becomes focused on
        /// its next update.
        /// </summary>
        public void ActivateInputField()
        {
            _focused = true;
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!_focused)
            {
                return;
            }
            _focused = false;
            m_OnEndEdit.Invoke(m_Text);
            if (clearSelection)
            {
                EventSystem system = EventSystem.current;
                if (system != null && system.currentSelectedGameObject == gameObject)
                {
                    system.SetSelectedGameObject(null);
                }
            }
        }

        public void Type(string text)
        {
            if (text == null)
            {
                return;
            }
            _focused = true;
            foreach (char c in text)
            {
                if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit)
                {
                    break;
                }
                SetText(m_Text + c, true);
            }
        }

        // A focused field takes the keyboard: Return submits it.
        private void Update()
        {
            // Only Return is read here and other keys are not typed in, whereas TextMesh Pro's
            // field takes each key from keyboard events while it is selected.
            if (_focused && Input.GetKeyDown(KeyCode.Return))
            {
                Submit();
            }
        }

        public void Submit()
        {
            m_OnSubmit.Invoke(m_Text);
            _focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        internal override void HandleSelect()
        {
            ActivateInputField();
        }

        internal override void HandleDeselect()
        {
            DeactivateInputField();
        }

        private void SetText(string value, bool sendCallback)
        {
            string next = value ?? "";
            if (m_CharacterLimit > 0 && next.Length > m_CharacterLimit)
            {
                next = next.Substring(0, m_CharacterLimit);
            }
            if (next == m_Text)
            {
                return;
            }
            m_Text = next;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }
}
