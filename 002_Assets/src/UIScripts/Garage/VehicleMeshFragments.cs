/*
 * Draws a sprite as a mesh of quad fragments whose alpha fades in one vertex at a time as a fill
 * progress rises. After deserialization, positionAndThresholds holds twelve points in 0..1 rect
 * space — the four rect corners plus CutPoints — and gives each one a random threshold.
 * OnPopulateMesh refreshes the rect and sprite UV coordinates, then adds the quads of each side
 * enabled in renderSides by point index. Each vertex's alpha comes from how far the padded fill
 * progress has passed its threshold. CutPointToWorldSpace and WorldSpaceToCutPoint convert between
 * that 0..1 space and world space using the same rect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.Garage {
    public class VehicleMeshFragments : MaskableGraphic, ISettableRenderSides, ISerializationCallbackReceiver {

        [System.Flags]
        public enum RenderSidesFlags {
            /// <summary>
            /// Each side is one bit, so several sides can be combined in renderSides and tested
            /// with a bitwise AND.
            /// </summary>
            Centre = 1 << 0,
            Top = 1 << 1,
            Bottom = 1 << 2,
            Left = 1 << 3,
            Right = 1 << 4
        }

        [SerializeField]
        public Sprite sprite;

        private struct VectorAndThreshold {
            public Vector2 position;
            public float threshold;
            public VectorAndThreshold(Vector2 position, float threshold) {
                this.position = position;
                this.threshold = threshold;
            }
        }
        /// <summary>
        /// Index layout: 0 and 1 are the bottom corners, 2 onward are CutPoints in order, and the
        /// last two are the top corners. The quad indices in OnPopulateMesh assume exactly eight
        /// cut points (indices 2 to 9, corners at 10 and 11).
        /// </summary>
        VectorAndThreshold[] positionAndThresholds;
        /// <summary>
        /// origin and size are the rect in local units; spriteOrigin and spriteSize are the
        /// sprite's area in 0..1 texture UV space.
        /// </summary>
        Vector2 origin;
        Vector2 size;
        Vector2 spriteOrigin;
        Vector2 spriteSize;

        public override Texture mainTexture => sprite != null ? sprite.texture : null;

        [SerializeField]
        [EnumFlag]
        RenderSidesFlags renderSides;

        [SerializeField]
        public Vector2[] CutPoints = new Vector2[] {
            new Vector2 (0.3f, 0.1f),
            new Vector2 (0.7f, 0.1f),
            new Vector2 (0.4f, 0.3f),
            new Vector2 (0.6f, 0.3f),
            new Vector2 (0.4f, 0.7f),
            new Vector2 (0.6f, 0.7f),
            new Vector2 (0.3f, 0.9f),
            new Vector2 (0.7f, 0.9f),
        };

        private float paddedFillProgress = 2f; // Greater than 1+transitionWidth -> Nothing omitted.
        [SerializeField]
        private float transitionWidth = 0.05f;
        /// <summary>
        /// This undoes SetFillProgress: with transitionWidth 0.05, SetFillProgress(1) stores 1.05,
        /// and 1.05 / 1.05 gives back 1.
        /// </summary>
        public float FillProgress => this.paddedFillProgress / (1f + this.transitionWidth);

        public void SetFillProgress(float fillProgress) {
            // The padding lets a vertex with a threshold near 1 still reach full alpha at progress
            // 1: (1.05 - 1) / 0.05 = 1. At progress 0 the padded value is 0, so every vertex with
            // a positive threshold is transparent.
            this.paddedFillProgress = fillProgress * (this.transitionWidth + 1f);
            this.SetVerticesDirty();
        }

        public void OnAfterDeserialize() {
            SetupPositionsAndThresholds();
        }

        public void OnBeforeSerialize() {}

        private void SetupPositionsAndThresholds() {
            var rnd = new System.Random();

            // Four corners plus one entry per cut point; each threshold comes from NextDouble, so
            // it lies in [0, 1).
            positionAndThresholds = new VectorAndThreshold[CutPoints.Length + 4];
            int ptIdx = 0;
            positionAndThresholds[ptIdx++] = new VectorAndThreshold(new Vector2(0f, 0f), (float)rnd.NextDouble());
            positionAndThresholds[ptIdx++] = new VectorAndThreshold(new Vector2(1f, 0f), (float)rnd.NextDouble());
            for (int i = 0; i < CutPoints.Length; ++i) {
                positionAndThresholds[ptIdx++] = new VectorAndThreshold(CutPoints[i], (float)rnd.NextDouble());
            }
            positionAndThresholds[ptIdx++] = new VectorAndThreshold(new Vector2(0f, 1f), (float)rnd.NextDouble());
            positionAndThresholds[ptIdx++] = new VectorAndThreshold(new Vector2(1f, 1f), (float)rnd.NextDouble());
        }

        protected override void OnPopulateMesh(VertexHelper vh) {
            SetupCoordinates();
            vh.Clear();

            // Bottom uses the lower corners (0, 1) and the first four cut points (2 to 5).
            if ((this.renderSides & RenderSidesFlags.Bottom) != 0) {
                AddQuad(vh, 0, 2, 3, 1);
                AddQuad(vh, 2, 4, 5, 3);
            }

            if ((this.renderSides & RenderSidesFlags.Left) != 0) {
                AddQuad(vh, 0, 2, 8, 10);
                AddQuad(vh, 2, 4, 6, 8);
            }

            if ((this.renderSides & RenderSidesFlags.Centre) != 0) {
                AddQuad(vh, 4, 6, 7, 5);
            }

            if ((this.renderSides & RenderSidesFlags.Right) != 0) {
                AddQuad(vh, 5, 3, 9, 7);
                AddQuad(vh, 3, 1, 11, 9);
            }

            if ((this.renderSides & RenderSidesFlags.Top) != 0) {
                AddQuad(vh, 6, 8, 9, 7);
                AddQuad(vh, 8, 10, 11, 9);
            }
        }

        // Call before using origin, size, spriteOrigin, spriteSize
        void SetupCoordinates() {
            var rect = rectTransform.rect;
            this.origin = rect.min;
            this.size = rect.size;

            // UV spaces
            if (this.sprite != null) {
                var spriteRect = this.sprite.rect;
                this.spriteOrigin = spriteRect.min;
                this.spriteSize = spriteRect.size;
                // Dividing pixel coordinates by the texture size gives UVs: a 128x256 sprite at
                // (64, 0) in a 512x512 texture gives an origin of (0.125, 0) and a size of (0.25,
                // 0.5).
                this.spriteOrigin.x /= this.mainTexture.width;
                this.spriteOrigin.y /= this.mainTexture.height;
                this.spriteSize.x /= this.mainTexture.width;
                this.spriteSize.y /= this.mainTexture.height;
            }
            else {
                this.spriteOrigin = new Vector2(0f, 0f);
                this.spriteSize = new Vector2(1f, 1f);
            }
        }

        /// <summary>
        /// Adds four vertices and two triangles, (0,1,2) and (2,3,0), which share the 0 to 2
        /// diagonal; the vertex order decides which way the quad faces.
        /// </summary>
        void AddQuad(VertexHelper vh, int vc0, int vc1, int vc2, int vc3) {
            var currentVertCount = vh.currentVertCount;

            AddVert(vh, this.positionAndThresholds[vc0]);
            AddVert(vh, this.positionAndThresholds[vc1]);
            AddVert(vh, this.positionAndThresholds[vc2]);
            AddVert(vh, this.positionAndThresholds[vc3]);

            vh.AddTriangle(currentVertCount, currentVertCount + 1, currentVertCount + 2);
            vh.AddTriangle(currentVertCount + 2, currentVertCount + 3, currentVertCount);
        }

        /// <summary>
        /// This overload takes raw positions and uses the full graphic colour, with no threshold
        /// fade.
        /// </summary>
        void AddQuad(VertexHelper vh, Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3) {
            var currentVertCount = vh.currentVertCount;

            AddVert(vh, v0);
            AddVert(vh, v1);
            AddVert(vh, v2);
            AddVert(vh, v3);

            vh.AddTriangle(currentVertCount, currentVertCount + 1, currentVertCount + 2);
            vh.AddTriangle(currentVertCount + 2, currentVertCount + 3, currentVertCount);
        }

        void AddVert(VertexHelper vh, VectorAndThreshold vt) {
            // Alpha is scaled by clamp01((padded - threshold) / width): a padded value of 0.525
            // and a threshold of 0.5 with width 0.05 give a factor of 0.5.
            var vertColor = new Color(this.color.r, this.color.g, this.color.b, this.color.a * Mathf.Clamp01((this.paddedFillProgress - vt.threshold) / this.transitionWidth));
            // Position and UV use the same normalized point, so the sprite is stretched over the
            // rect without distortion.
            var pos = new Vector2(this.origin.x + vt.position.x * this.size.x,
                                    this.origin.y + vt.position.y * this.size.y);
            var uv0 = new Vector2(this.spriteOrigin.x + vt.position.x * this.spriteSize.x,
                                    this.spriteOrigin.y + vt.position.y * this.spriteSize.y);
            vh.AddVert(pos, vertColor, uv0);
        }

        void AddVert(VertexHelper vh, Vector2 v) {
            var pos = new Vector2(this.origin.x + v.x * this.size.x,
                                    this.origin.y + v.y * this.size.y);
            var uv0 = new Vector2(this.spriteOrigin.x + v.x * this.spriteSize.x,
                                    this.spriteOrigin.y + v.y * this.spriteSize.y);
            vh.AddVert(pos, this.color, uv0);
        }

        /// <summary>
        /// Refreshes the coordinates first so the result follows the current rect: (0.5, 0.5) maps
        /// to the rect centre in world space.
        /// </summary>
        public Vector3 CutPointToWorldSpace(Vector2 v) {
            this.SetupCoordinates();
            var pos = new Vector2(this.origin.x + v.x * this.size.x,
                                    this.origin.y + v.y * this.size.y);
            return this.transform.TransformPoint(pos);
        }

        public Vector2 WorldSpaceToCutPoint(Vector3 w) {
            this.SetupCoordinates();
            w = this.transform.InverseTransformPoint(w);
            return new Vector2((w.x - this.origin.x) / this.size.x, (w.y - this.origin.y) / this.size.y);
        }

        /// <summary>
        /// Marking the vertices dirty makes the graphic run OnPopulateMesh again with the new set
        /// of sides.
        /// </summary>
        public void SetRenderSides(RenderSidesFlags renderSidesFlags) {
            this.renderSides = renderSidesFlags;
            SetVerticesDirty();
        }
    }
}
