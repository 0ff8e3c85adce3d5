using pelvotro.pangolin.config;
using pelvotro.unityui;
using UnityEngine;


	public static class SAUIScreenConfigExtension
	{
		/// <summary>
		/// Converts a CMS <see cref="DeviceUiConfig"/> into a Unity usable UI config <see cref="SAUIScreenConfig"/>
		/// </summary>
		public static SAUIScreenConfig[] ToScreenConfigList(this DeviceUiConfig instance)
		{
			// A null config or a null orientation list gives an empty array, never null.
			var length = instance != null && instance.orientationConfig != null ? instance.orientationConfig.Length : 0;
			var arr = new SAUIScreenConfig[length];
			for (int i = 0; i < length; i++)
			{
				// A null entry in the list becomes a null element here, because ToScreenConfig
				// returns null for it.
				arr[i] = instance.orientationConfig[i].ToScreenConfig();
			}
			return arr;
		}
		
		/// <summary>
		/// Converts a CMS <see cref="DeviceUiScreenOrientationConfig"/> into a Unity usable UI config <see cref="SAUIScreenConfig"/>
		/// </summary>
		public static SAUIScreenConfig ToScreenConfig(this DeviceUiScreenOrientationConfig instance)
		{
			if (instance == null) return null;
			var config = new SAUIScreenConfig();
			// RectOffset takes left, right, top, bottom, so the safe-region fields must stay in
			// this order.
			config.Offset = new RectOffset(instance.safeRegionLeft, instance.safeRegionRight, instance.safeRegionTop, instance.safeRegionBottom);
			// instance.ScreenOrientation must not be null, or this line throws.
			config.ScreenOrientations = new ScreenOrientation[instance.ScreenOrientation.Length];
			for (int i = 0; i < instance.ScreenOrientation.Length; i++)
			{
				config.ScreenOrientations[i] = instance.ScreenOrientation[i].ToUnityScreenOrientation();
			}
			config.ScalerMatchWidthOrHeight = instance.scalerMatchWidthOrHeight;
			return config;
		}
		
		/// <summary>
		/// Converts a CMS <see cref="UiConfigScreenOrientation"/> into a UnityEngine usable <see cref="ScreenOrientation"/>
		/// </summary>
		public static ScreenOrientation ToUnityScreenOrientation(this UiConfigScreenOrientation instance)
		{
			switch (instance)
			{
				case UiConfigScreenOrientation.Portrait:
					return ScreenOrientation.Portrait;
				case UiConfigScreenOrientation.PortraitUpsideDown:
					return ScreenOrientation.PortraitUpsideDown;
				case UiConfigScreenOrientation.Landscape:
					return ScreenOrientation.Landscape;
				case UiConfigScreenOrientation.LandscapeLeft:
					return ScreenOrientation.LandscapeLeft;
				case UiConfigScreenOrientation.LandscapeRight:
					return ScreenOrientation.LandscapeRight;
				case UiConfigScreenOrientation.AutoRotation:
					return ScreenOrientation.AutoRotation;
				default:
					// Values without a case, such as Unknown, become the enum's zero value and not
					// a real orientation.
					return default(ScreenOrientation);
			}
		}
		
		/// <summary>
		/// Converts a UnityEngine <see cref="ScreenOrientation"/> into a CMS usable <see cref="UiConfigScreenOrientation"/>
		/// </summary>
		public static UiConfigScreenOrientation ToCmsScreenOrientation(this ScreenOrientation instance)
		{
			// In Unity, Landscape and LandscapeLeft share one value, so only one case can exist. A
			// left-landscape device maps to the CMS Landscape.
			switch (instance)
			{
				case ScreenOrientation.Portrait:
					return UiConfigScreenOrientation.Portrait;
				case ScreenOrientation.PortraitUpsideDown:
					return UiConfigScreenOrientation.PortraitUpsideDown;
				case ScreenOrientation.Landscape:
					return UiConfigScreenOrientation.Landscape;
				case ScreenOrientation.LandscapeRight:
					return UiConfigScreenOrientation.LandscapeRight;
				case ScreenOrientation.AutoRotation:
					return UiConfigScreenOrientation.AutoRotation;
				default:
					// Unmatched orientations become Unknown. That only finds a config if an entry
					// lists Unknown.
					return UiConfigScreenOrientation.Unknown;
			}
		}
		
		/// <summary>
		/// Gets the device UI config for a specific orientation
		///
		/// This method is a little complicated as the CMS config settings can have multiple entries for each
		/// orientation.
		/// </summary>
		/// <param name="orientation">The strongly typed UnityEngine orientation value</param>
		public static DeviceUiScreenOrientationConfig GetOrientationConfig(this DeviceUiConfig config, ScreenOrientation orientation)
		{
			if (config == null || config.orientationConfig == null || config.orientationConfig.Length == 0) return null;
			UiConfigScreenOrientation orientationType = orientation.ToCmsScreenOrientation();
			DeviceUiScreenOrientationConfig result = null;
			// The first entry whose list contains the orientation wins, so array order decides
			// between overlapping entries.
			for (int i = 0; i < config.orientationConfig.Length; i++)
			{
				result = config.orientationConfig[i];
				if (ArrayUtils.IndexOf(result.ScreenOrientation, orientationType) != -1)
				{
					return result;
				}
			}
			return null;
		}
	}
