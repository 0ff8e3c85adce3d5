/*
 * Swaps a Text's font for the one FontSwitcherConfig maps to its original font, and nudges glyphs
 * drawn with a fallback font. Awake caches the original font and style and subscribes to
 * FontSetChanged. The swap runs again on each enable in play mode and whenever the font set
 * changes. As a mesh effect, ModifyMesh shifts the vertices of ASCII letters and digits by the
 * config's fallback offset scaled by font size. It applies the same shift to each extra copy of
 * the text in the vertex stream.
 */
using pangolin;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
    public class FontSwitcher : BaseMeshEffect
    {
        /// <summary>
        /// Reused buffer so each mesh rebuild does not allocate a new list.
        /// </summary>
        List<UIVertex> output = new List<UIVertex>();
        private Font originalFont;
        private FontStyle originalFontStyle;
        private Text text;

        /// <summary>
        /// Offset in font-size units. Zero means no shift is applied.
        /// </summary>
        private Vector2 fallbackFontOffset;

        protected override void Awake()
        {
            // Originals are cached once, so every later swap maps from the original font and not
            // from an already swapped one.
            this.text = this.GetComponent<Text>();
            this.originalFont = text.font;
            this.originalFontStyle = text.fontStyle;

            FontSwitcherConfig.Instance.FontSetChanged += DoFontSwap;
        }

        protected override void OnDestroy()
        {
            FontSwitcherConfig.Instance.FontSetChanged -= DoFontSwap;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (Application.isPlaying)
            {
                DoFontSwap();
            }
        }

        private void DoFontSwap()
        {
            text.fontStyle = FontSwitcherConfig.Instance.GetActualFontStyle(originalFont, originalFontStyle);
            text.font = FontSwitcherConfig.Instance.GetActualFont(originalFont);

            fallbackFontOffset = FontSwitcherConfig.Instance.GetFallbackFontOffset(originalFont);
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!this.IsActive() || fallbackFontOffset == Vector2.zero || string.IsNullOrEmpty(text.text))
            {
                return;
            }

            if (text.text.Length == 0)
            {
                return;
            }

            this.output.Clear();
            vh.GetUIVertexStream(this.output);

            if (this.output.Count == 0)
            {
                return;
            }

            // Counts how many copies of the text the stream holds. For example, "ab" with a shadow
            // gives 24 vertices: 24 / 6 / 2 = 2.
            var vertsPerCharacter = this.output.Count / 6 / text.text.Length;

            bool wasTextModified = false;
            // Offset scales with font size: size 20 with offset y 0.1 moves glyphs 2 units.
            float deltaY = text.fontSize * this.fallbackFontOffset.y;
            float deltaX = text.fontSize * this.fallbackFontOffset.x;
            
            for (var i = 0; i < text.text.Length; ++i)
            {
                var c = text.text[i];
                // Only ASCII letters and digits move; all other characters keep their positions.
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                {
                    var vertexIndex = i * 6;
                    var vertexIndex2 = vertexIndex + 6;

                    // Apply shift for first primitive vertices.
                    ApplyFontShift(this.output, vertexIndex, vertexIndex2, deltaX, deltaY);
                    wasTextModified = true;

                    // Apply offset for vertices associated with shadow.
                    for (var j = 1; j < vertsPerCharacter; ++j)
                    {
                        var offset = text.text.Length * 6 * j;
                        ApplyFontShift(this.output, vertexIndex + offset, vertexIndex2 + offset, deltaX, deltaY);
                    }
                }
            }

            // The mesh is rebuilt only when something moved.
            if (wasTextModified)
            {
                vh.Clear();
                vh.AddUIVertexTriangleStream(this.output);
            }
        }

        private void ApplyFontShift(List<UIVertex> verts, int start, int end, float x, float y)
        {
            for (var i = start; i < end; i++)
            {
                // Stops at the end of the stream instead of indexing past it.
                if (i >= verts.Count)
                    break;

                var uiVertex = verts[i];
                var tmp = uiVertex.position;
                tmp.x += x;
                tmp.y += y;
                uiVertex.position = tmp;
                verts[i] = uiVertex;
            }
        }
    }
}
