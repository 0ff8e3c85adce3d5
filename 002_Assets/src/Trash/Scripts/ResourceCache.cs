/*
 * Caches Unity objects loaded by resource path, keyed first by Scope, then by requested type, then
 * by path. Load and LoadAsync check the Permanent cache and then the Scene cache, and otherwise
 * call Resources.Load. For Sprite and Texture2D requests with no such asset, they decode a JPEG
 * stored as a TextAsset at path + ".jpg", merge an optional path + ".alpha.jpg" into it as alpha,
 * and wrap the texture in a sprite when a sprite was asked for. Results, including null ones, are
 * stored under the requested scope. Clear drops one scope's entries and, in play mode, destroys
 * that scope's cached sprites.
 */
using System;
using System.Collections.Generic;
using System.IO;
using pelvotro.jpeg;
using pelvotro.pangolin;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class ResourceCache
{
	public class ResourceTypeMap : Dictionary<Type, ResourceTypeMap.ResourceTypeCache>
	{
		public ResourceTypeMap()
		{
		}

		/// <summary>
		/// Never returns null: on a miss it adds an empty path cache for the type and returns that.
		/// </summary>
		public ResourceTypeCache GetOrCreate(Type t)
		{
			ResourceTypeCache result;
			if (!TryGetValue(t, out result))
			{
				Add(t, result = new ResourceTypeCache());
			}
			return result;
		}

		public class ResourceTypeCache : Dictionary<string, Object>
		{
			public ResourceTypeCache()
			{
			}
		}
	}

	private const string JPEG_SUFFIX = ".jpg";

	private const string JPEG_ALPHA_SUFFIX = ".alpha.jpg";

	/// <summary>
	/// Has one slot per Scope value, indexed by (int)scope; GetMap fills each slot on first use.
	/// </summary>
	private static ResourceTypeMap[] resourceTypeMap = new ResourceTypeMap[Enum.GetNames(typeof(Scope)).Length];

	public enum Scope
	{
		Permanent,
		Scene
	}

	private static ResourceTypeMap GetMap(Scope scope)
	{
		return resourceTypeMap[(int)scope] ?? (resourceTypeMap[(int)scope] = new ResourceTypeMap());
	}

	public static void Clear(Scope scope)
	{
		// Reads the array slot directly, so clearing a scope that was never used creates no map.
		ResourceTypeMap resourceTypeMap = ResourceCache.resourceTypeMap[(int)scope];
		if (resourceTypeMap != null)
		{
			// Sprites are destroyed only during play; in edit mode the entries are just dropped.
			// Only entries under the Sprite type are destroyed; cached textures and other objects
			// are removed from the map without being destroyed.
			if (Application.isPlaying)
			{
				ResourceTypeMap.ResourceTypeCache orCreate = resourceTypeMap.GetOrCreate(typeof(Sprite));
				foreach (KeyValuePair<string, Object> item in orCreate)
				{
					Sprite sprite = item.Value as Sprite;
					if (sprite != null)
					{
						MaybeReleaseSprite(sprite, scope, item.Key);
					}
				}
			}
			resourceTypeMap.Clear();
		}
	}

	private static void MaybeReleaseSprite(Sprite sprite, Scope scope, string key)
	{
		// A Scene sprite is kept when the Permanent Sprite cache holds a non-null object under the
		// same path, so a sprite shared by both scopes is left alone here.
		if (scope == Scope.Scene)
		{
			ResourceTypeMap map = GetMap(Scope.Permanent);
			ResourceTypeMap.ResourceTypeCache orCreate = map.GetOrCreate(typeof(Sprite));
			orCreate.TryGetValue(key, out var value);
			if (value == null)
			{
				GameObjectUtils.Destroy(sprite);
			}
		}
		else
		{
			GameObjectUtils.Destroy(sprite);
		}
	}

	public static void ClearAllScopes()
	{
		// Scene goes first so MaybeReleaseSprite can still see the Permanent entries. In the other
		// order, the Permanent map would already be empty, and a sprite shared by both scopes
		// would be destroyed by both passes.
		Clear(Scope.Scene);
		Clear(Scope.Permanent);
	}

	public static void LoadSpriteIntoImage(string resourcePath, Image img)
	{
		LoadSpriteIntoImage(resourcePath, img, Scope.Permanent);
	}

	/// <summary>
	/// Does nothing when img is null or the path is empty. If the load returns null, img keeps its
	/// current sprite, but any JpegLoader on it has still been disabled.
	/// </summary>
	public static void LoadSpriteIntoImage(string resourcePath, Image img, Scope scope)
	{
		if (img != null && !string.IsNullOrEmpty(resourcePath))
		{
			JpegLoader component = img.GetComponent<JpegLoader>();
			if (component != null)
			{
				component.enabled = false;
			}
			Sprite sprite = Load<Sprite>(resourcePath, scope);
			if (sprite != null)
			{
				img.sprite = sprite;
			}
		}
	}

	public static void LoadSpriteIntoImage(string resourcePath, Image[] imgs, Scope scope)
	{
		if (imgs != null)
		{
			foreach (Image img in imgs)
			{
				LoadSpriteIntoImage(resourcePath, img, scope);
			}
		}
	}

	public static Texture2D LoadProcessedImage(string resourcePath, Material processor, Scope scope)
	{
		UnityEngine.Object value;
		Texture2D texture2D = null;
		// The cache key joins the path and the material name, so "ui/bg" with a material named
		// "Blur" is stored as "ui/bg-Blur". Two materials with the same name share one entry.
		string resourcePath2 = resourcePath + "-" + processor.name;
		if (TryGetValue(resourcePath2, typeof(Texture2D), scope, out value))
		{
			texture2D = (value as Texture2D);
		}
		else
		{
			// The source texture is loaded in Permanent scope, but the processed result is stored
			// under the requested scope. If the source is missing, nothing is stored and null is
			// returned.
			Texture2D texture2D2 = Load<Texture2D>(resourcePath);
			if (texture2D2)
			{
				texture2D = ProcessImage(texture2D2, processor);
				StoreValue(scope, resourcePath2, texture2D, typeof(Texture2D));
			}
		}
		return texture2D;
	}

	/// <summary>
	/// Renders source through the material into a temporary render texture of the same size, then
	/// copies the pixels back into a new Texture2D. ReadPixels reads from the active render
	/// texture, which is why that texture is made active before the copy and the previous one is
	/// restored afterwards.
	/// </summary>
	public static Texture2D ProcessImage(Texture2D source, Material material)
	{
		RenderTexture temporary = RenderTexture.GetTemporary(source.width, source.height);
		RenderTexture active = RenderTexture.active;
		RenderTexture.active = temporary;
		Graphics.Blit(source, temporary, material);
		Texture2D texture2D = new Texture2D(source.width, source.height);
		texture2D.ReadPixels(new Rect(0f, 0f, source.width, source.height), 0, 0);
		texture2D.Apply();
		RenderTexture.active = active;
		temporary.Release();
		return texture2D;
	}

	/// <summary>
	/// Load a resource at the given path.
	/// </summary>
	/// <param name="resourcePath">Path of the resource, relative to its containing resource directory.</param>
	/// <param name="scope">Whether the resource should expire on scene change or not.</param>
	/// <returns>The found resource, or null if it doesn't exist or failed to load.</returns>
	public static T Load<T>(string resourcePath, Scope scope) where T : Object
	{
		return (T)Load(resourcePath, typeof(T), scope);
	}

	/// <summary>
	/// While Finished is false the load is still running and Result is not set; the state with
	/// Finished true carries the loaded object, which may be null.
	/// </summary>
	public struct ResourceCacheLoadState
	{
		public Object Result;

		public bool Finished;

		public ResourceCacheLoadState(bool finished)
		{
			Result = null;
			Finished = finished;
		}

		public ResourceCacheLoadState(Object result)
		{
			Result = result;
			Finished = true;
		}
	}

	public struct ResourceCacheLoadState<T> where T : Object
	{
		public T Result;

		public bool Finished;

		public ResourceCacheLoadState(bool finished)
		{
			Result = null;
			Finished = finished;
		}

		public ResourceCacheLoadState(T result)
		{
			Result = result;
			Finished = true;
		}
	}

	/// <summary>
	/// Wraps the non-generic LoadAsync in Permanent scope and casts the result. It ends right after
	/// the first finished state, and yields nothing when the path is null or empty, because the
	/// inner sequence is then empty.
	/// </summary>
	public static IEnumerator<ResourceCacheLoadState<T>> LoadAsync<T>(string resourcePath) where T : Object
	{
		IEnumerator<ResourceCacheLoadState> loadAsync = LoadAsync(resourcePath, typeof(T), Scope.Permanent);
		while (loadAsync.MoveNext())
		{
			ResourceCacheLoadState status = loadAsync.Current;
			if (status.Finished)
			{
				yield return new ResourceCacheLoadState<T>((T)status.Result);
				break;
			}
			yield return new ResourceCacheLoadState<T>(finished: false);
		}
	}

	/// <summary>
	/// Load a resource at the given path.
	/// </summary>
	/// <param name="resourcePath">Path of the resource, relative to its containing resource directory.</param>
	/// <returns>The found resource, or null if it doesn't exist or failed to load.</returns>
	public static T Load<T>(string resourcePath) where T : Object
	{
		return (T)Load(resourcePath, typeof(T), Scope.Permanent);
	}

	/// <summary>
	/// Load a resource at the given path.
	/// </summary>
	/// <param name="resourcePath">Path of the resource, relative to its containing resource directory.</param>
	/// <param name="resourceType">Type of the resource to load.</param>
	/// <returns>The found resource, or null if it doesn't exist or failed to load.</returns>
	public static UnityEngine.Object Load(string resourcePath, Type resourceType)
	{
		return Load(resourcePath, resourceType, Scope.Permanent);
	}

	/// <summary>
	/// Checks Permanent before Scene. An entry that holds null counts as found, so a path that
	/// failed to load earlier keeps returning null during play without another attempt.
	/// </summary>
	internal static bool TryGetValue(string resourcePath, Type resourceType, out UnityEngine.Object value)
	{
		bool found = TryGetValue(resourcePath, resourceType, Scope.Permanent, out value);
		if (!found)
		{
			found = TryGetValue(resourcePath, resourceType, Scope.Scene, out value);
		}
		return found;
	}

	private static bool TryGetValue(string resourcePath, Type resourceType, Scope scope, out UnityEngine.Object value)
	{
		ResourceTypeMap map = GetMap(scope);
		ResourceTypeMap.ResourceTypeCache orCreate = map.GetOrCreate(resourceType);
		return orCreate.TryGetValue(resourcePath, out value);
	}

	private static ResourceTypeMap.ResourceTypeCache GetOrCreate(Scope scope, Type resourceType)
	{
		ResourceTypeMap map = GetMap(scope);
		return map.GetOrCreate(resourceType);
	}

	/// <summary>
	/// Storing in Permanent also writes null under the same path in the Scene cache, so a later
	/// Clear(Scene) finds no object at that path to destroy.
	/// </summary>
	internal static void StoreValue(Scope scope, string resourcePath, UnityEngine.Object value, Type resourceType)
	{
		ResourceTypeMap.ResourceTypeCache orCreate = GetOrCreate(scope, resourceType);
		orCreate[resourcePath] = value;
		if (scope == Scope.Permanent)
		{
			orCreate = GetOrCreate(Scope.Scene, resourceType);
			orCreate[resourcePath] = null;
		}
	}

	/// <summary>
	/// Loads a resource asynchronously.
	///
	/// Each step yields a state object representing the state of the load.
	/// Once Finished is set, Result holds the loaded resource.
	/// </summary>
	/// <param name="resourcePath">Path of the resource, relative to its containing resource directory.</param>
	/// <param name="resourceType">Type of the resource to load.</param>
	/// <returns>The sequence of load states; empty if the path is null or empty.</returns>
	public static IEnumerator<ResourceCacheLoadState> LoadAsync(string resourcePath, Type resourceType, Scope scope)
	{
		if (string.IsNullOrEmpty(resourcePath))
		{
			yield break;
		}

		UnityEngine.Object value = null;
		// During play, any cached entry is returned as it is, even a null one. Outside play mode,
		// a null or destroyed cached object forces a reload.
		if (!TryGetValue(resourcePath, resourceType, out value) || (!Application.isPlaying && !value))
		{
			ResourceRequest request = Resources.LoadAsync(resourcePath, resourceType);
			// Each MoveNext before the request completes yields one unfinished state.
			while (!request.isDone)
			{
				yield return new ResourceCacheLoadState(finished: false);
			}
			value = request.asset;
			bool isSprite = resourceType == typeof(Sprite);
			bool isTexture = resourceType == typeof(Texture2D);
			// The JPEG fallback runs only for Sprite or Texture2D requests that found no asset.
			if (!value && (isSprite || isTexture))
			{
				Texture2D colour = null;
				ResourceTypeMap.ResourceTypeCache textureMap = null;
				// A sprite request first reuses a texture cached for the same path and scope under
				// the Texture2D type, which saves decoding the JPEG again.
				if (isSprite)
				{
					textureMap = GetOrCreate(scope, typeof(Texture2D));
					if (textureMap.TryGetValue(resourcePath, out var cachedTexture))
					{
						colour = (Texture2D)cachedTexture;
					}
				}
				if (!colour)
				{
					// For "cars/red" this reads "cars/red.jpg" and then "cars/red.alpha.jpg". When
					// both exist, the two source textures are destroyed straight away, and only
					// the combined texture is kept.
					colour = LoadTextureFromBytes(resourcePath + ".jpg");
					if (colour)
					{
						// Unfinished states between the decoding steps spread the work over
						// several MoveNext calls.
						yield return new ResourceCacheLoadState(finished: false);
						Texture2D alpha = LoadTextureFromBytes(resourcePath + ".alpha.jpg");
						if (alpha)
						{
							yield return new ResourceCacheLoadState(finished: false);
							Texture2D texture2D = TextureUtils.CombineTexture2D(colour, alpha);
							UnityEngine.Object.DestroyImmediate(colour);
							UnityEngine.Object.DestroyImmediate(alpha);
							colour = texture2D;
							// Outside play mode the generated texture is marked DontSaveInEditor,
							// so it is not saved with the scene.
							if (Application.isEditor && !Application.isPlaying)
							{
								colour.hideFlags = HideFlags.DontSaveInEditor;
							}
						}
					}
					// Caches the decoded texture under Texture2D, even when it is null, so that
					// later sprite requests for the same path can reuse it. Texture requests get
					// stored under Texture2D by the final StoreValue anyway.
					if (isSprite)
					{
						StoreValue(scope, resourcePath, colour, typeof(Texture2D));
					}
				}
				if (colour)
				{
					colour.name = resourcePath;
					if (isSprite)
					{
						// The sprite covers the whole texture, with a centre pivot and 100 pixels
						// per unit.
						value = Sprite.Create(colour, new Rect(0f, 0f, colour.width, colour.height), new Vector2(0.5f, 0.5f), 100f);
						if (Application.isEditor && !Application.isPlaying)
						{
							value.hideFlags = HideFlags.DontSaveInEditor;
						}
						value.name = resourcePath;
					}
					else
					{
						value = colour;
					}
				}
			}
		}
		// Stores the result even when it is null, which is what stops later play-mode lookups from
		// retrying.
		StoreValue(scope, resourcePath, value, resourceType);
		yield return new ResourceCacheLoadState(value);
	}

	/// <summary>
	/// Load a resource at the given path.
	/// </summary>
	/// <param name="resourcePath">Path of the resource, relative to its containing resource directory.</param>
	/// <param name="resourceType">Type of the resource to load.</param>
	/// <param name="scope">Whether the resource should expire on scene change or not.</param>
	/// <returns>The found resource, or null if it doesn't exist or failed to load.</returns>
	public static UnityEngine.Object Load(string resourcePath, Type resourceType, Scope scope)
	{
		// The same steps as LoadAsync, run synchronously with Resources.Load and without the
		// intermediate states.
		if (string.IsNullOrEmpty(resourcePath))
		{
			return null;
		}

		UnityEngine.Object value = null;
		if (!TryGetValue(resourcePath, resourceType, out value) || (!Application.isPlaying && !value))
		{
			value = Resources.Load(resourcePath, resourceType);
			bool isSprite = resourceType == typeof(Sprite);
			bool isTexture = resourceType == typeof(Texture2D);
			if (!value && (isSprite || isTexture))
			{
				Texture2D colour = null;
				ResourceTypeMap.ResourceTypeCache textureMap = null;
				if (isSprite)
				{
					textureMap = GetOrCreate(scope, typeof(Texture2D));
					if (textureMap.TryGetValue(resourcePath, out var cachedTexture))
					{
						colour = (Texture2D)cachedTexture;
					}
				}
				if (!colour)
				{
					colour = LoadTextureFromBytes(resourcePath + ".jpg");
					if (colour)
					{
						Texture2D alpha = LoadTextureFromBytes(resourcePath + ".alpha.jpg");
						if (alpha)
						{
							Texture2D texture2D = TextureUtils.CombineTexture2D(colour, alpha);
							UnityEngine.Object.DestroyImmediate(colour);
							UnityEngine.Object.DestroyImmediate(alpha);
							colour = texture2D;
							if (Application.isEditor && !Application.isPlaying)
							{
								colour.hideFlags = HideFlags.DontSaveInEditor;
							}
						}
					}
					if (isSprite)
					{
						StoreValue(scope, resourcePath, colour, typeof(Texture2D));
					}
				}
				if (colour)
				{
					colour.name = resourcePath;
					if (isSprite)
					{
						value = Sprite.Create(colour, new Rect(0f, 0f, colour.width, colour.height), new Vector2(0.5f, 0.5f), 100f);
						if (Application.isEditor && !Application.isPlaying)
						{
							value.hideFlags = HideFlags.DontSaveInEditor;
						}
						value.name = resourcePath;
					}
					else
					{
						value = colour;
					}
				}
			}
		}
		// Stores the result even when it is null; during play, later lookups then return null
		// without loading again.
		StoreValue(scope, resourcePath, value, resourceType);
		return value;
	}

	/// <summary>
	/// When the precaching preference is CacheToDisk, the method first reads a file in
	/// temporaryCachePath named after the path with '/' changed to '-', so "cars/red.jpg" becomes
	/// "cars-red.jpg". The file holds width, height, texture format and byte count as Int32 values,
	/// followed by the raw pixel bytes.
	/// </summary>
	private static Texture2D LoadTextureFromBytes(string resourcePath)
	{
		Texture2D texture2D = null;
		if (PlayerPrefKeys.PrecachingValueCached == PlayerPrefKeys.PrecachingTypes.CacheToDisk)
		{
			string path = Path.Combine(Application.temporaryCachePath, resourcePath.Replace('/', '-'));
			if (File.Exists(path))
			{
				using (FileStream input = File.OpenRead(path))
				{
					using (BinaryReader binaryReader = new BinaryReader(input))
					{
						int width = binaryReader.ReadInt32();
						int height = binaryReader.ReadInt32();
						TextureFormat textureFormat = (TextureFormat)binaryReader.ReadInt32();
						int count = binaryReader.ReadInt32();
						byte[] data = binaryReader.ReadBytes(count);
						texture2D = new Texture2D(width, height, textureFormat, mipmap: false, linear: false);
						texture2D.LoadRawTextureData(data);
						texture2D.Apply();
						texture2D.name = resourcePath;
						if (Application.isEditor && !Application.isPlaying)
						{
							texture2D.hideFlags = HideFlags.DontSaveInEditor;
						}
					}
				}
			}
		}
		// If there is no cache file, the method decodes the TextAsset's bytes. The texture is
		// created at 1x1, and LoadImage resizes it to the image. Passing false keeps the pixels
		// readable, which GetRawTextureData needs for the disk write below.
		if (!texture2D)
		{
			TextAsset textAsset = Resources.Load<TextAsset>(resourcePath);
			if (textAsset)
			{
				texture2D = new Texture2D(1, 1, TextureFormat.ARGB4444, mipmap: false, linear: false);
				texture2D.LoadImage(textAsset.bytes, false);
				texture2D.name = resourcePath;
				if (Application.isEditor && !Application.isPlaying)
				{
					texture2D.hideFlags = HideFlags.DontSaveInEditor;
				}
				if (PlayerPrefKeys.PrecachingValueCached == PlayerPrefKeys.PrecachingTypes.CacheToDisk)
				{
					string path2 = Path.Combine(Application.temporaryCachePath, resourcePath.Replace('/', '-'));
					using (FileStream output = File.OpenWrite(path2))
					{
						using (BinaryWriter binaryWriter = new BinaryWriter(output))
						{
							// Writes the same layout that the read branch above expects: width,
							// height, format, byte count, then the bytes.
							binaryWriter.Write(texture2D.width);
							binaryWriter.Write(texture2D.height);
							binaryWriter.Write((int)texture2D.format);
							byte[] rawTextureData = texture2D.GetRawTextureData();
							binaryWriter.Write(rawTextureData.Length);
							binaryWriter.Write(rawTextureData);
							binaryWriter.Close();
							Logger.InfoCh("res", resourcePath, " saved as ", texture2D.width, "x", texture2D.height, texture2D.format, texture2D.mipmapCount, texture2D.filterMode, "TO CACHE", path2);
						}
					}
				}
			}
		}
		return texture2D;
	}

	/// <summary>
	/// The check is case-sensitive, so "a.JPG" returns false.
	/// </summary>
	public static bool IsJpeg(string newResourcePath)
	{
		return newResourcePath.EndsWith(".jpg");
	}

	/// <summary>
	/// "bg/sky.jpg" becomes "bg/sky"; a path without the suffix is returned unchanged.
	/// </summary>
	public static string RemoveJpegSuffix(string newResourcePath)
	{
		if (IsJpeg(newResourcePath))
		{
			newResourcePath = newResourcePath.Substring(0, newResourcePath.Length - ".jpg".Length);
		}
		return newResourcePath;
	}
}
