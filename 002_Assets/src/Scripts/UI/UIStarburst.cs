/*
 * Draws a filled disc as a fan of triangles around the centre, with segments cycling through
 * vertical stripes of the texture so that alternating wedges form a starburst pattern.
 */
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{    
    [RequireComponent(typeof(CanvasRenderer))]
    public class UIStarburst : MaskableGraphic
    {
        [SerializeField] private Texture2D texture;
        [SerializeField] [Range(3, 1024)] private int numSegments = 32;
        [SerializeField] [Range(1, 16)] private int stripeCount = 2;
        [SerializeField] private float radius = 1;
        [SerializeField] [Range(0, 0.5f)] private float uvBorder = (1/16f);
                
        public override Texture mainTexture { get { return texture; } }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            for (int i = 0; i < numSegments; i++)
            {
                float a = (2 * Mathf.PI) * ((float)i / numSegments);
                float b = (2 * Mathf.PI) * ((float)(i + 1) / numSegments);

                float aY = Mathf.Sin(a) * radius;
                float bY = Mathf.Sin(b) * radius;
                
                float aX = Mathf.Cos(a) * radius;
                float bX = Mathf.Cos(b) * radius;

                // Segment i uses stripe i mod stripeCount. With 2 stripes and uvBorder 1/16, odd
                // segments sample u from 0.53125 to 0.96875, inset from the stripe edges so
                // neighbouring stripes do not bleed in.
                int uvI = i % stripeCount;

                vh.AddVert(new Vector3(0, 0, 0), color, new Vector2((uvI + uvBorder) / stripeCount, uvBorder));
                vh.AddVert(new Vector3(aX, aY, 0), color, new Vector2((uvI + uvBorder) / stripeCount, 1 - uvBorder));
                vh.AddVert(new Vector3(bX, bY, 0), color, new Vector2((uvI + 1 - uvBorder) / stripeCount, 1 - uvBorder));

                // Each segment adds three fresh vertices, so the last three indices are centre, a
                // and b, and they are wound in the order centre, b, a.
                vh.AddTriangle(vh.currentVertCount - 3, vh.currentVertCount - 1, vh.currentVertCount - 2);
            }
        }
    }
}
