/*
 * Base for in-game overlays. Init stores the session, preloads the required UIAnimSequence and
 * deactivates the object, and ShowOverlay reactivates it. Subclasses call base.Init before
 * subscribing to session events, since GameSession is unset until then.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RequireComponent guarantees that GetComponent in Init finds a UIAnimSequence.
/// </summary>
[RequireComponent(typeof(UIAnimSequence))]
public class OverlayWidget : MonoBehaviour
{
    protected GameSessionModel GameSession;
    protected UIAnimSequence AnimationSequence;

    public virtual void Init(GameSessionModel gameSession)
    {
        GameSession = gameSession;
        AnimationSequence = GetComponent<UIAnimSequence>();
        AnimationSequence.PreloadSequence(true);
        this.gameObject.SetActive(false);
    }

    protected void FindAndPrepareTexts()
    {
        var texts = this.gameObject.GetComponentsInChildren<Text>();
        PrecacheTexts(texts);
    }

    protected static void PrecacheTexts(Text[] texts)
    {
        for (var i = 0; i < texts.Length; i++)
        {
            var resultText = texts[i];
            PrecacheText(resultText, resultText.text);
        }
    }

    protected static void PrecacheText(Text textWidget, string textText)
    {
        // Rasterises the string's characters into the font texture at the widget's size and style
        // before they are displayed.
        textWidget.font.RequestCharactersInTexture(textText, textWidget.fontSize, textWidget.fontStyle);
    }

    public virtual void ShowOverlay()
    {
        this.gameObject.SetActive(true);
    }
}
