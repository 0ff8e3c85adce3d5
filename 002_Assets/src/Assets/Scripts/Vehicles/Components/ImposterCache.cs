/*
 * Renders UI prefabs offscreen into textures and caches them, so each card or drone image is
 * captured once per key. Each public loader builds a key from the template id and display values,
 * then passes LoadImposter a capture prefab path and a callback that configures the instance. On a
 * cache miss, LoadImposter instantiates the prefab and renders its camera into a temporary render
 * texture, optionally filtering it through a material. It then reads the pixels into a new
 * Texture2D and stores it in the given ResourceCache scope.
 */
using System;
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.View
{
	public static class ImposterCache
	{
		/// <summary>
		/// Candidate formats in order of preference; the first one the device supports is used.
		/// </summary>
		static RenderTextureFormat[] tryAlphaRenderTextureFormats = new RenderTextureFormat[] {
		RenderTextureFormat.ARGB4444,
		RenderTextureFormat.ARGB2101010,
		RenderTextureFormat.ARGB1555,
		RenderTextureFormat.ARGB32,
		RenderTextureFormat.BGRA32,
		RenderTextureFormat.ARGBHalf,
		RenderTextureFormat.ARGB64,
		RenderTextureFormat.RGBAUShort,
		RenderTextureFormat.BGRA10101010_XR,
		RenderTextureFormat.ARGBFloat,
		RenderTextureFormat.ARGBInt,
	};

		static TextureFormat[] tryAlphaTextureFormats = new TextureFormat[] {
		TextureFormat.RGBA32,
		TextureFormat.ARGB32,
		TextureFormat.BGRA32,
		TextureFormat.RGBAHalf,
		TextureFormat.RGBAFloat,
	};

		/// <summary>
		/// Null until the first probe, then holds the chosen format, including the fallback, so
		/// SystemInfo is asked only once.
		/// </summary>
		static RenderTextureFormat? alphaRenderTextureFormat;
		static TextureFormat? alphaTextureFormat;

		public static Texture2D LoadImposterCard(RawImage target, RaceBoostTemplate raceBoostTemplate, Material postEffect, ResourceCache.Scope scope)
		{
			// The capture size comes from the target RawImage's rect, and the resulting texture is
			// assigned back to that RawImage.
			var tex = LoadImposter(target.rectTransform.rect.size, scope, "IMPOSTER-RACEBOOST-" + raceBoostTemplate.id + "-card-texture", "UIPrefabs/BoostRewardDisplayCardCapture", postEffect,
				delegate (GameObject instance) 
				{
					var card = instance.GetComponent<global::UI.HUD.RaceBoost.RaceBoostCard>();
					card.Setup(raceBoostTemplate);
				}
			);
			target.texture = tex;

			return tex;
		}

		public static Texture2D LoadImposterBlurredDrone(Vector2 size, DroneTemplate droneTemplate, Material postEffect, int stars, int level, ResourceCache.Scope scope)
		{
			// Stars and level are part of the key, so each combination gets its own captured
			// texture.
			var tex = LoadImposter(size, scope, "IMPOSTER-BLURDRONE-" + droneTemplate.id + "-" + stars + "-" + level, "UIPrefabs/SpinnerDroneItemCapture", postEffect,
				delegate (GameObject instance)
				{
					var card = instance.GetComponent<DroneItem>();
					card.Setup(droneTemplate, stars, level, false);
				}
			);

			return tex;
		}

		static RenderTextureFormat GetAlphaRenderTextureFormat()
		{
			if (alphaRenderTextureFormat == null) {
				foreach (var format in tryAlphaRenderTextureFormats)
				{
					if (SystemInfo.SupportsRenderTextureFormat(format))
					{
						alphaRenderTextureFormat = format;
						return format;
					}
				}

				alphaRenderTextureFormat = RenderTextureFormat.Default;
			}

			return alphaRenderTextureFormat.Value;
		}

		static TextureFormat GetAlphaTextureFormat()
		{
			if (alphaTextureFormat == null) {
				foreach (var format in tryAlphaTextureFormats)
				{
					if (SystemInfo.SupportsTextureFormat(format))
					{
						Debug.Log("Using alpha texture format: " + format);
						alphaTextureFormat = format;
						return format;
					}
				}
				alphaTextureFormat = TextureFormat.ARGB4444;
			}

			return alphaTextureFormat.Value;
		}

		static Texture2D LoadImposter(Vector2 rectSize, ResourceCache.Scope scope, string resourcePath, string capturePrefabPath, Material postEffect, Action<GameObject> setupCapture)
		{

			Texture2D tex = null;

			UnityEngine.Object obj;

			if (ResourceCache.TryGetValue(resourcePath, typeof(Texture2D), out obj))
			{
				tex = obj as Texture2D;
			}
			
			if (tex == null) {
				var prefab = ResourceCache.Load<GameObject>(capturePrefabPath);
				var instance = GameObject.Instantiate(prefab);
				instance.SetActive(true);

				// Forces UI layout to be computed now rather than later in the frame, before setup
				// and rendering.
				LayoutRebuilder.ForceRebuildLayoutImmediate(instance.transform as RectTransform);

				setupCapture(instance);

				var cam = instance.GetComponent<Camera>();

				// Fractional rect sizes are rounded to whole pixels, so 120.4 x 80.6 becomes 120 x
				// 81.
				int x = Mathf.RoundToInt(rectSize.x);
				int y = Mathf.RoundToInt(rectSize.y);

				// Initialize and render
				var alphaRenderTextureFormat = GetAlphaRenderTextureFormat();
				var alphaTextureFormat = GetAlphaTextureFormat();

				Logger.Info(Logger.Start()
					.Write("LoadImposter ").Write(resourcePath)
					.Write(" using ").Write(capturePrefabPath)
					.Write(" ").Write(rectSize.x, 2).Write("x").Write(rectSize.y, 2)
					.Write(" -> ").Write(x).Write("x").Write(y)
					.Write(" clear=").Write(cam.clearFlags.ToString())
					.Write(" alphaRenderTextureFormat=").Write(alphaRenderTextureFormat.ToString())
					.Write(" alphaTextureFormat=").Write(alphaTextureFormat.ToString())
					, "Imposter"
				);

				var rt = RenderTexture.GetTemporary(x, y, 0, alphaRenderTextureFormat);
				var active = RenderTexture.active;
				// ReadPixels below copies from the active render texture, so the target is made
				// active and the previous one is kept for restoring.
				RenderTexture.active = rt;
				cam.targetTexture = rt;

				cam.Render();

				// With a post effect, the render is blitted through the material into a second
				// texture, which becomes both the active source for ReadPixels and the rt released
				// in cleanup.
				if (postEffect)
				{
					var filters = RenderTexture.GetTemporary(x, y, 0, alphaRenderTextureFormat);
					RenderTexture.active = filters;
					Graphics.Blit(rt, filters, postEffect);
					rt.Release();
					rt = filters;
				}

				tex = new Texture2D (x, y, alphaTextureFormat,false);
				tex.ReadPixels(new Rect(0.0f, 0.0f, x, y), 0, 0);
				tex.Apply();

				// Cleanup
				RenderTexture.active = active;
				rt.Release();
				instance.SetActive(false);
				GameObject.Destroy(instance);
				ResourceCache.StoreValue(scope, resourcePath, tex, typeof(Texture2D));
			}

			return tex;
		}
	}
}
