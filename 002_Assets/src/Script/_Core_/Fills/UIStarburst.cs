/*
 * Builds a fan of numSegments triangles around the local origin, each made from the centre and two
 * consecutive points on a circle of the given radius. The wedges cycle through stripeCount
 * vertical bands of the texture, and each band is inset by uvBorder on every side.
 */
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.UI {
    /// <summary>
    /// Renders a squiggly circle.
    /// </summary>

    [RequireComponent(typeof(CanvasRenderer))]
    public class UIStarburst : MaskableGraphic
    {
        [SerializeField]
        private Texture2D texture;

		[SerializeField]
		[Range(3, 1024)]
		private int numSegments = 32;

        [SerializeField]
        [Range(1, 16)]
		private int stripeCount = 2;

        [SerializeField]
        private float radius = 1f;

		[SerializeField]
		[Range(0, 0.5f)]
		private float uvBorder = 0.0625f;

		public override Texture mainTexture { get { return texture; } }

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();

			for (int i = 0; i < numSegments; i++)
			{
				float a1 = 2 * Mathf.PI * i / numSegments;
				float a2 = 2 * Mathf.PI * (i + 1) / numSegments;
				float y1 = Mathf.Sin(a1) * radius;
				float y2 = Mathf.Sin(a2) * radius;
				float x1 = Mathf.Cos(a1) * radius;
				float x2 = Mathf.Cos(a2) * radius;

				// With stripeCount 2 and uvBorder 0.0625, even wedges sample u from 0.03125 to
				// 0.46875 and odd wedges from 0.53125 to 0.96875. No vertex is shared between
				// wedges, so 32 segments make 96 vertices.
				int stripeIndex = i % stripeCount;
				vh.AddVert(new Vector3(0, 0), color, new Vector2((stripeIndex + uvBorder) / stripeCount, uvBorder));
				vh.AddVert(new Vector3(x1, y1), color, new Vector2((stripeIndex + uvBorder) / stripeCount, 1f - uvBorder));
				vh.AddVert(new Vector3(x2, y2), color, new Vector2((stripeIndex + 1- uvBorder) / stripeCount, 1f - uvBorder));				

				vh.AddTriangle(vh.currentVertCount - 3, vh.currentVertCount - 1, vh.currentVertCount - 2);
			}
		}
    }
}
