using UnityEngine;

/// <summary>
/// Texture helpers: joining a colour image with a separate alpha image, and setting up the car paint material.
/// </summary>
public static class TextureUtils
{
	// The paint material's mask texture (its channels pick the three paint colours) and colours.
	private const string MaskTexture = "_MaskTex";
	private static readonly string[] ColourNames = { "_Color1", "_Color2", "_Color3" };

	// A texture with colour's RGB and alpha's grey level as its alpha, at colour's size.
	public static Texture2D CombineTexture2D(Texture2D colour, Texture2D alpha)
	{
		int width = colour.width;
		int height = colour.height;
		Color[] pixels = colour.GetPixels();
		bool sameSize = alpha.width == width && alpha.height == height;
		Color[] alphaPixels = sameSize ? alpha.GetPixels() : null;

		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				int i = y * width + x;
				Color a = sameSize ? alphaPixels[i] : alpha.GetPixel(x * alpha.width / width, y * alpha.height / height);
				pixels[i].a = a.grayscale;
			}
		}

		var combined = new Texture2D(width, height, TextureFormat.RGBA32, false);
		combined.name = colour.name;
		combined.SetPixels(pixels);
		combined.Apply();
		return combined;
	}

	public static void UpdateCustomMaterial(Material material, Texture mask, Color colour1, Color colour2, Color colour3)
	{
		if (!material)
		{
			return;
		}

		material.SetTexture(MaskTexture, mask);
		material.SetColor(ColourNames[0], colour1);
		material.SetColor(ColourNames[1], colour2);
		material.SetColor(ColourNames[2], colour3);
	}
}
