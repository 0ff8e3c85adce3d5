using UnityEngine;


namespace pelvotro.pangolin.ui
{
	public class CheekyCameraBlur : MonoBehaviour
	{
		[SerializeField] Material postEffect;

		void OnRenderImage(RenderTexture src, RenderTexture dest)
		{
			// Samples one texel apart horizontally and none vertically.
			postEffect.SetVector("_Direction", new Vector4(1f / src.width, 0f, 0f, 0f));

			// Execute the blur shader and pass the results to the screen
			Graphics.Blit(src, dest, postEffect);
		}
	}
}
