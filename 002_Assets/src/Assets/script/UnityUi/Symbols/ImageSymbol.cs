/*
 * Exposes the sprite of an assigned Image as a property; with no Image assigned, reading gives
 * null and writing does nothing.
 */
using pelvotro.unityui;
using UnityEngine;
using UnityEngine.UI;

public class ImageSymbol : MonoBehaviour
{
    public Image ImageObject;

    [UISymbolProperty]
    public Sprite Sprite
    {
        get => ImageObject ? ImageObject.sprite : null;
        set
        {
            if (ImageObject)
            {
                ImageObject.sprite = value;
            }
        }
    }
}
