/*
 * Forces text typed into the InputField on the same GameObject to upper case, listening only while
 * this component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputForceUppercase : MonoBehaviour
{
    private InputField _inputField;

    private void Awake()
    {
        _inputField = GetComponent<InputField>();
    }

    private void OnEnable()
    {
        _inputField.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnDisable()
    {
        _inputField.onValueChanged.RemoveListener(OnValueChanged);
    }

    private void OnValueChanged(string value)
    {
        _inputField.text = value.ToUpper(SALang.Culture);
    }
}
