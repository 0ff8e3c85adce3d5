/*
 * Button component that writes text into a UITextSymbol on the same GameObject, using a text id
 * and a fallback string, and exposes the button's colour and sound event as symbol properties. The
 * text is pushed on enable and again whenever TextId or FallbackText is set. In play mode, with
 * either string present, the text goes through Lang.Tran; otherwise only a non-empty fallback is
 * written.
 */
using UnityEngine;
using UnityEngine.UI;
using pelvotro.unityui;

public class ButtonSymbol : UIButtonSymbol
{
    [SerializeField] protected ButtonSound ButtonSound;
    [SerializeField]
    private string textId;
    [SerializeField]
    private string fallbackText;
    /// <summary>
    /// Looked up lazily by GetTextSymbol and retried on each call while still null; with no
    /// UITextSymbol on the GameObject, text updates do nothing.
    /// </summary>
    private UITextSymbol textSymbolCache;
    
    public Button Button
    {
        get
        {
            return ButtonObject;
        }
    }
    
    private UITextSymbol GetTextSymbol()
    {
        if (textSymbolCache == null)
        {
            textSymbolCache = GetComponent<UITextSymbol>();
        }

        return textSymbolCache;
    }

    [UISymbolProperty]
    public string FallbackText
    {
        get
        {
            return fallbackText;
        }
        set
        {
            fallbackText = value;
            UpdateText();
        }
    }

    [UISymbolProperty]
    public string TextId
    {
        get
        {
            return textId;
        }
        set
        {
            textId = value;
            UpdateText();
        }
    }

    private void OnEnable()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        var textSymbol = GetTextSymbol();
        if (textSymbol != null)
        {
            // Outside play mode Lang.Tran is not called, so the raw fallback is shown; with both
            // strings empty the current text is left unchanged.
            if (Application.isPlaying && (!string.IsNullOrEmpty(textId) || !string.IsNullOrEmpty(FallbackText)))
            {
                textSymbol.Text = Lang.Tran(textId, FallbackText);
            }
            else if (!string.IsNullOrEmpty(FallbackText))
            {
                textSymbol.Text = FallbackText;
            }
        }
    }

    [UISymbolProperty]
    public Color Color
    {
        get
        {
            // Returns white, and the setter ignores writes, when there is no button or target
            // graphic.
            return (ButtonObject != null && ButtonObject.targetGraphic != null) ? ButtonObject.targetGraphic.color : Color.white;
        }
        set
        {
            if (ButtonObject != null && ButtonObject.targetGraphic != null)
            {
                ButtonObject.targetGraphic.color = value;
            }
        }
    }

    [UISymbolProperty]
    public string SFX
    {
        get
        {
            return ButtonSound != null ? ButtonSound.Event : string.Empty;
        }
        set
        {
            if(ButtonSound != null)
            {
                ButtonSound.Event = value;
            }
        }
    }
}
