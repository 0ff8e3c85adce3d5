/*
 * Wraps an InputField and keeps the last accepted text in currentValue. Typing enables the confirm
 * button only when the field is non-empty and differs from currentValue. Ending an edit with an
 * empty field restores currentValue. ConfirmChange leaves edit mode and raises TextUpdated with
 * the field's text when that text differs from currentValue.
 */
using System;
using pelvotro.unityui;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class EditableTextField : MonoBehaviour {
        [SerializeField]
        private InputField textField;

        [SerializeField]
        private GameObject validationCheck;
        
        [SerializeField]
        private UIButtonSymbol confirmButton;
        
        private string currentValue;

        private bool editMode;

        /// <summary>
        /// Setting Text also sets currentValue, so the confirm button stays disabled until the user
        /// types something different.
        /// </summary>
        public string Text {
            get => textField.text;
            set {
                textField.text = value;
                currentValue = value;
                OnValueChanged();
            }
        }

        public event Action<string> TextUpdated;

        private void Start () {
            editMode = false;
            textField.onValueChanged.AddListener(delegate(string text) {
                OnValueChanged();
            });
            textField.onEndEdit.AddListener(delegate(string text) {
                OnEndEdit();
            });
        }

        private void OnStartEdit () {
            SetEditMode();
        }

        private void OnValueChanged () {
            if (confirmButton != null) {
                if (textField.text.Length > 0 && currentValue != textField.text) {
                    confirmButton.Interactable = true;
                } else {
                    confirmButton.Interactable = false;
                }
            }
        }

        private void OnEndEdit () {
            if (String.IsNullOrEmpty(textField.text)) {
                textField.text = currentValue;
            }
            editMode = false;
        }

        /// <summary>
        /// Entering edit mode snapshots the current text as the value to compare against and
        /// restore, then focuses and activates the field.
        /// </summary>
        private void SetEditMode () {
            editMode = true;
            currentValue = textField.text;
            textField.Select();
            textField.ActivateInputField();
        }
        
        public void ConfirmChange () {
            if (editMode) {
                textField.DeactivateInputField();
                editMode = false;
            }
            
            if (TextUpdated != null && currentValue != textField.text) {
                TextUpdated(textField.text);
            }
        }
    }
}
