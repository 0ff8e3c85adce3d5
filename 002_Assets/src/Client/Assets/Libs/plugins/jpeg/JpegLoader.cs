/*
 * Loads one resource path into an Image sprite, a RawImage texture and/or a Renderer material
 * texture slot. Whichever targets are set get filled. It runs once, at Start, in the editor as
 * well as in play.
 */
using UnityEngine;
using UnityEngine.UI;


namespace pelvotro.jpeg
{
	/// <summary>
	/// ExecuteInEditMode makes Awake and Start run in the editor too, so the texture also shows in
	/// edit mode.
	/// </summary>
	[ExecuteInEditMode]
	public class JpegLoader : MonoBehaviour
	{
		[SerializeField] private Image targetImage;
		[SerializeField] private RawImage targetRawImage;
		[SerializeField] private Renderer renderer;
		[SerializeField] private string rendererTextureName;
		[JpegPath(), SerializeField] private string jpegPath;

		private void Awake()
		{
			RunWakeup();
		}

		private void RunWakeup()
		{
			// Falls back to components on the same GameObject only when the inspector left a
			// target unset; both an Image and a RawImage can be filled at once.
			if (!targetImage)
			{
				targetImage = GetComponent<Image>();
			}

			if (!targetRawImage)
			{
				targetRawImage = GetComponent<RawImage>();
			}
		}

		private void Start()
		{
			Load();
		}

		private void Load()
		{
			if (!string.IsNullOrEmpty(jpegPath))
			{
				if (targetImage != null)
				{
					var texAsSprite = ResourceCache.Load<Sprite>(jpegPath);
					targetImage.sprite = texAsSprite;
				}

				if (targetRawImage != null)
				{
					var texAsImage2 = ResourceCache.Load<Texture2D>(jpegPath);
					targetRawImage.texture = texAsImage2;
				}

				if (renderer && !string.IsNullOrEmpty(rendererTextureName))
				{
					var texAsImage2 = ResourceCache.Load<Texture2D>(jpegPath);
					
					// Outside play mode the shared material is edited, because Renderer.material
					// would create a material instance in edit mode; in play each renderer gets
					// its own material copy.
					if (Application.isEditor && !Application.isPlaying)
						renderer.sharedMaterial.SetTexture(rendererTextureName, texAsImage2);
					else
						renderer.material.SetTexture(rendererTextureName, texAsImage2);
				}
			}

		}
	}

	/// <summary>
	/// Marker attribute on jpegPath; it carries no data.
	/// </summary>
	public class JpegPathAttribute : PropertyAttribute
	{
		public JpegPathAttribute()
		{
		}
	}
}
