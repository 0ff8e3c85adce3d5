/*
 * Draws a sprite as a UI mesh split into fragments that fade in as a fill progress rises. Twelve
 * mesh points each get a random threshold when the component is deserialized: the rectangle's four
 * corners and eight cut points given in 0..1 rect space. OnPopulateMesh builds quads between these
 * points for whichever side groups the render flags select. A vertex's alpha ramps from zero to
 * full over transitionWidth as the padded progress passes its threshold. SetFillProgress and
 * SetRenderSides mark the vertices dirty so the mesh is rebuilt, and two helpers convert between
 * cut-point and world coordinates.
 */
namespace pelvotro.pangolin.UI.Garage
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class VehicleMeshFragments : MaskableGraphic, ISettableRenderSides, ISerializationCallbackReceiver
    {
        [SerializeField]
        public Sprite sprite;
        public override Texture mainTexture {
            get { return sprite != null ? sprite.texture : null; }
        }

        /// <summary>
        /// Normalised positions inside the rect, from bottom-left (0,0) to top-right (1,1). The
        /// quad indices in OnPopulateMesh assume exactly eight entries, in left and right pairs
        /// rising from bottom to top.
        /// </summary>
        [SerializeField]
        public Vector2[] CutPoints = new Vector2[] { 
            new Vector2(0.3f, 0.1f),
            new Vector2(0.7f, 0.1f),

            new Vector2(0.4f, 0.3f),
            new Vector2(0.6f, 0.3f),

            new Vector2(0.4f, 0.7f),
            new Vector2(0.6f, 0.7f),

            new Vector2(0.3f, 0.9f),
            new Vector2(0.7f, 0.9f),
        };

        /// <summary>
        /// Indices 0 and 1 are the bottom corners, 2 to 9 are the cut points in order, and 10 and
        /// 11 are the top corners.
        /// </summary>
        private VectorAndThreshold[] positionAndThresholds;

        private Vector2 origin, size;
        private Vector2 spriteOrigin, spriteSize;

        [Flags]
        public enum RenderSidesFlags
        {
            Centre = 1 << 0,
            Top = 1 << 1,
            Bottom = 1 << 2,
            Left = 1 << 3,
            Right = 1 << 4
        }

        /// <summary>
        /// Stored pre-scaled by 1 + transitionWidth. The default of 2 lies above every threshold
        /// plus the ramp, so the mesh starts fully visible.
        /// </summary>
        private float paddedFillProgress = 2f;
        public float FillProgress {
            get { return paddedFillProgress / (1 + this.transitionWidth); }
        }

        [SerializeField]
        private float transitionWidth = 0.05f;

        [SerializeField, EnumFlag]
        private RenderSidesFlags renderSides;

        public void SetFillProgress(float fillProgress)
        {
            // Scaling by 1 + transitionWidth lets a fill of 1 get past every threshold plus the
            // full ramp. With width 0.05 and threshold 0.98, padded progress 1.05 gives (1.05 -
            // 0.98) / 0.05 = 1.4, which clamps to full alpha. A fill of 0 gives zero alpha at
            // every vertex.
            this.paddedFillProgress = fillProgress * (this.transitionWidth + 1);
            this.SetVerticesDirty();
        }

        public void OnAfterDeserialize()
        {
            this.SetupPositionsAndThresholds();
        }

        public void OnBeforeSerialize()
        {

        }

        /// <summary>
        /// Uses an unseeded System.Random, so the thresholds, each in [0, 1), differ from one load
        /// to the next.
        /// </summary>
        private void SetupPositionsAndThresholds()
        {
            System.Random r = new System.Random();
            positionAndThresholds = new VectorAndThreshold[this.CutPoints.Length + 4];
            int i = 0;
            positionAndThresholds[i++] = new VectorAndThreshold(new Vector2(0, 0), (float)r.NextDouble());
            positionAndThresholds[i++] = new VectorAndThreshold(new Vector2(1, 0), (float)r.NextDouble());
            for (int e = 0; e < this.CutPoints.Length; e++)
            {
                positionAndThresholds[i++] = new VectorAndThreshold(this.CutPoints[e], (float)r.NextDouble());
            }
            positionAndThresholds[i++] = new VectorAndThreshold(new Vector2(0, 1), (float)r.NextDouble());
            positionAndThresholds[i++] = new VectorAndThreshold(new Vector2(1, 1), (float)r.NextDouble());
        }

        /// <summary>
        /// Each flag adds its own quads: two each for Bottom, Left, Right and Top, and one for
        /// Centre, so nine quads with all flags set.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            this.SetupCoordinates();
            vh.Clear();
            if ((this.renderSides & RenderSidesFlags.Bottom) != 0)
            {
                this.AddQuad(vh, 0, 2, 3, 1);
                this.AddQuad(vh, 2, 4, 5, 3);
            }
            if ((this.renderSides & RenderSidesFlags.Left) != 0)
            {
                this.AddQuad(vh, 0, 2, 8, 10);
                this.AddQuad(vh, 2, 4, 6, 8);
            }
            if ((this.renderSides & RenderSidesFlags.Centre) != 0)
            {
                this.AddQuad(vh, 4, 6, 7, 5);
            }
            if ((this.renderSides & RenderSidesFlags.Right) != 0)
            {
                this.AddQuad(vh, 5, 3, 9, 7);
                this.AddQuad(vh, 3, 1, 11, 9);
            }
            if ((this.renderSides & RenderSidesFlags.Top) != 0)
            {
                this.AddQuad(vh, 6, 8, 9, 7);
                this.AddQuad(vh, 8, 10, 11, 9);
            }
        }

        /// <summary>
        /// Turns the sprite's pixel rect into UVs by dividing by the texture size. A 128x256 sprite
        /// at (64,0) in a 512x512 texture gives origin (0.125, 0) and size (0.25, 0.5). Without a
        /// sprite, the whole 0..1 UV range is used.
        /// </summary>
        private void SetupCoordinates()
        {
            Rect r = this.rectTransform.rect;
            this.origin = r.min;
            this.size = r.size;

            if (this.sprite != null)
            {
                Rect s = this.sprite.rect;
                this.spriteOrigin = s.min;
                this.spriteSize = s.size;

                this.spriteOrigin.x /= this.mainTexture.width;
                this.spriteOrigin.y /= this.mainTexture.height;
                this.spriteSize.x /= this.mainTexture.width;
                this.spriteSize.y /= this.mainTexture.height;
            }
            else
            {
                this.spriteOrigin = new Vector2();
                this.spriteSize = new Vector2(1, 1);
            }
        }

        /// <summary>
        /// Each quad adds four new vertices and the triangles (0,1,2) and (2,3,0), so neighbouring
        /// quads never share vertices.
        /// </summary>
        private void AddQuad(VertexHelper vh, int vc0, int vc1, int vc2, int vc3)
        {
            int oldCount = vh.currentVertCount;
            this.AddVert(vh, this.positionAndThresholds[vc0]);
            this.AddVert(vh, this.positionAndThresholds[vc1]);
            this.AddVert(vh, this.positionAndThresholds[vc2]);
            this.AddVert(vh, this.positionAndThresholds[vc3]);
            vh.AddTriangle(oldCount, oldCount + 1, oldCount + 2);
            vh.AddTriangle(oldCount + 2, oldCount + 3, oldCount);
        }

        /// <summary>
        /// Same layout with explicit positions and the plain graphic colour, without threshold
        /// fading.
        /// </summary>
        private void AddQuad(VertexHelper vh, Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3)
        {
            int oldCount = vh.currentVertCount;
            this.AddVert(vh, v0);
            this.AddVert(vh, v1);
            this.AddVert(vh, v2);
            this.AddVert(vh, v3);
            vh.AddTriangle(oldCount, oldCount + 1, oldCount + 2);
            vh.AddTriangle(oldCount + 2, oldCount + 3, oldCount);
        }

        private void AddVert(VertexHelper vh, VectorAndThreshold vt)
        {
            // The graphic's alpha is multiplied by the clamped ramp. The position maps the
            // normalised point into the rect, and the UV maps the same point into the sprite's
            // area of the texture.
            Color v = new Color(this.color.r, this.color.g, this.color.b, this.color.a * Mathf.Clamp01((this.paddedFillProgress - vt.threshold) / transitionWidth));
            Vector2 pos = new Vector2(this.origin.x + vt.position.x * this.size.x, this.origin.y + vt.position.y * this.size.y);
            Vector2 uv = new Vector2(this.spriteOrigin.x + vt.position.x * this.spriteSize.x, this.spriteOrigin.y + vt.position.y * this.spriteSize.y);
            vh.AddVert(pos, v, uv);
        }

        private void AddVert(VertexHelper vh, Vector2 v)
        {
            vh.AddVert(new Vector2(this.origin.x + v.x * this.size.x, this.origin.y + v.y * this.size.y), this.color, new Vector2(this.spriteOrigin.x + v.x * this.spriteSize.x, this.spriteOrigin.y + v.y * this.spriteSize.y));
        }

        /// <summary>
        /// Rereads the rect first, so it works before any mesh rebuild; WorldSpaceToCutPoint is its
        /// inverse.
        /// </summary>
        public Vector3 CutPointToWorldSpace(Vector2 v)
        {
            this.SetupCoordinates();
            Vector2 newV = new Vector2(this.origin.x + v.x * this.size.x, this.origin.y + v.y * this.size.y);
            return this.transform.TransformPoint(newV);
        }

        public Vector2 WorldSpaceToCutPoint(Vector3 w)
        {
            this.SetupCoordinates();
            w = this.transform.InverseTransformPoint(w);
            return new Vector2((w.x - this.origin.x) / this.size.x, (w.y - this.origin.y) / this.size.y);
        }

        /// <summary>
        /// Replaces all flags at once rather than adding to them.
        /// </summary>
        public void SetRenderSides(RenderSidesFlags renderSidesFlags)
        {
            this.renderSides = renderSidesFlags;
            this.SetVerticesDirty();
        }

        private struct VectorAndThreshold
        {
            public Vector2 position;
            public float threshold;

            public VectorAndThreshold(Vector2 position, float threshold)
            {
                this.position = position;
                this.threshold = threshold;
            }
        }
    }
}
