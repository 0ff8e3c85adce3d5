/*
 * Tints vehicle, drone and weapon sprites through shader properties. Every overload leads to the
 * Color overload of SetupColours. That overload writes into the caller's target material, or into
 * a new copy of the source material. The string overloads turn hex strings into colours, with
 * empty meaning white. The skin path loads the mask and specular textures from ResourceCache paths
 * and fills missing colours from the first one. The renderer overloads assign the result to the
 * sprite or image. The livery helpers read a skin's liveries bit mask.
 */
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Paints vehicle, drone and weapon sprites: a copy of the material with the livery mask, the specular map, the
/// three colours and the brightness of a skin (SkinConfig) or colour set (ColorTemplate).
/// </summary>
public static class VehicleSpriteUtil
{
	/// <summary>
	/// These shader property names must match the ones in the sprite shader, or the Set calls below
	/// have no visible effect.
	/// </summary>
	public const string MaskTexture = "_MainTex";
	public const string SpecularTexture = "_SpecTex";
	public const string Colour1 = "_Color1";
	public const string Colour2 = "_Color2";
	public const string Colour3 = "_Color3";
	public const string Brightness = "_Brightness";

	public static LiverySlot[] GetValidLiveries(SkinConfig skin)
	{
		// Tries every LiverySlot value except None against the skin's bit mask. A null skin gives
		// an empty array.
		return System.Enum.GetValues(typeof(LiverySlot)).Cast<LiverySlot>().Where(l => l != LiverySlot.None && IsLiveryValid(skin, l)).ToArray();
	}

	public static bool IsLiveryValid(this SkinConfig skin, LiverySlot livery)
	{
		// A slot whose int value is 3 tests bit 1<<3 = 8. So liveries = 10 (bits 8 and 2) contains
		// it, and liveries = 5 does not.
		return skin != null && (skin.liveries & (1 << (int)livery)) != 0;
	}

	public static bool HasLivery(VehicleTemplate template, LiverySlot livery)
	{
		// template.liveries must be non-null; only whether a slot is listed counts, not what its
		// mask is.
		return template != null && template.liveries.Any(l => l.slot == livery);
	}

	public static Material SetupColours(Material material, Texture mask, Texture specular, Color colour1, Color colour2, Color colour3, float brightness, Material target = null)
	{
		if (material == null)
			return null;

		// Without a target, the shared source material is copied, so other renderers that use it
		// keep their look. With a target, the target is overwritten in place, and none of the
		// source material's settings are copied into it.
		var result = target != null ? target : new Material(material);
		// A null mask or specular leaves whatever texture the result already had, rather than
		// clearing it.
		if (mask != null)
			result.SetTexture(MaskTexture, mask);
		if (specular != null)
			result.SetTexture(SpecularTexture, specular);
		result.SetColor(Colour1, colour1);
		result.SetColor(Colour2, colour2);
		result.SetColor(Colour3, colour3);
		result.SetFloat(Brightness, brightness);
		return result;
	}

	public static Material SetupColours(Material material, Texture mask, Texture specular, string colour1, string colour2, string colour3, float brightness, Material target = null)
	{
		return SetupColours(material, mask, specular, ToColour(colour1), ToColour(colour2), ToColour(colour3), brightness, target);
	}

	private static Color ToColour(string hex)
	{
		// A null or empty hex string gives white.
		return string.IsNullOrEmpty(hex) ? Color.white : StringUtils.GetColorFromHexString(hex);
	}

	private static Material SetupColours(Material material, string maskPath, string specularPath, SkinConfig skin, Material target)
	{
		// A skin with colours ["A"] tints all three channels A, ["A","B"] gives A, B, A, and no
		// skin or an empty list gives three nulls, which become white.
		var colours = skin != null ? skin.colours : new string[0];
		string first = colours.ElementAtOrDefault(0);
		string second = colours.Length >= 2 ? colours[1] : first;
		string third = colours.Length >= 3 ? colours[2] : first;
		// With no skin the brightness is 1.
		return SetupColours(material, Load(maskPath), Load(specularPath), first, second, third, skin != null ? skin.brightness : 1f, target);
	}

	private static Texture Load(string path)
	{
		// A null or empty path gives a null texture, which the Color overload then skips.
		return string.IsNullOrEmpty(path) ? null : ResourceCache.Load<Texture>(path);
	}

	public static Material SetupColours(Material material, VehicleBodyConfig bodyConfig, Material target = null)
	{
		// bodyConfig must not be null; its colours follow the same fill rule as a skin's.
		return SetupColours(material, bodyConfig.liveryMask, bodyConfig.specular, bodyConfig.colours, target);
	}

	public static Material SetupColours(Material material, VehicleTemplate template, SkinConfig skin = null, LiverySlot? livery = null, Material target = null)
	{
		// A null livery means the template's default livery. If no livery entry matches the slot,
		// no mask is set. A null skin means the template's default skin.
		var slot = livery ?? template.defaultLivery;
		var liveryTemplate = template.liveries.FirstOrDefault(l => l.slot == slot);
		return SetupColours(material, liveryTemplate != null ? liveryTemplate.mask : null, template.specular, skin ?? template.defaultSkin, target);
	}

	public static Material SetupColours(Material material, ColorTemplate colors, Material target = null)
	{
		// Null colours return the source material itself, not a copy. The renderer overloads then
		// assign that same material back.
		if (colors == null)
			return material;
		return SetupColours(material, Load(colors.Livery), Load(colors.Specular), colors.ColorA, colors.ColorB, colors.ColorC, colors.Brightness, target);
	}

	public static void SetupColours(SpriteRenderer sprite, VehicleTemplate template, uint skinId, LiverySlot livery)
	{
		if (sprite == null || template == null)
			return;
		// The skin is looked up by id. The livery is always given, so the template's default
		// livery is not used here.
		var material = SetupColours(sprite.sharedMaterial, template, GameConfigHandler.Instance.Data.GetSkinConfigById(skinId), livery);
		if (material != null)
			sprite.material = material;
	}

	public static void SetupColours(SpriteRenderer sprite, ColorTemplate colors)
	{
		if (sprite == null || colors == null)
			return;
		var material = SetupColours(sprite.sharedMaterial, colors);
		if (material != null)
			sprite.material = material;
	}

	public static void SetupColours(Image image, ColorTemplate colors)
	{
		if (image == null || colors == null)
			return;
		// The image's material is the source here, not a shared one. Each call still creates a new
		// copy unless a target is given.
		var material = SetupColours(image.material, colors);
		if (material != null)
			image.material = material;
	}

	public static IEnumerator<Material> SetupColoursAsync(Material material, VehicleBodyConfig bodyConfig, Material target = null)
	{
		// Both async forms do their work on the first MoveNext and yield exactly one material.
		yield return SetupColours(material, bodyConfig, target);
	}

	public static IEnumerator<Material> SetupColoursAsync(Material material, VehicleTemplate template, SkinConfig skin, LiverySlot livery, Material target = null)
	{
		yield return SetupColours(material, template, skin, livery, target);
	}
}
