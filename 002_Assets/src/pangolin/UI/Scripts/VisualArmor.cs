/*
 * Holds the UI image, sprite renderer and per-level sprites for one armor section.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ArmorSection
{
    public Image SpriteUI;
    public SpriteRenderer SpriteRenderer;
    public Sprite[] Levels;
}
