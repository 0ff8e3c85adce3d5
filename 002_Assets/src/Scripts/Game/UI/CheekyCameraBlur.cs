/*
 * Each rendered camera frame is copied through the postEffect material, which receives one source
 * pixel's width as its _PixelDirection x value.
 */
using UnityEngine;

namespace pelvotro.pangolin.ui
{
	public class CheekyCameraBlur : MonoBehaviour
	{
		[SerializeField]
		private Material postEffect;

		private void OnRenderImage (RenderTexture src, RenderTexture dest)
		{
			postEffect.SetVector("_PixelDirection", new Vector4(1f / src.width, 0, 0, 0));
			Graphics.Blit(src, dest, postEffect);
		}
	}
}
