/*
 * Picks a device-specific UI config from the game config data. It matches first by exact device
 * model name, then by the screen's height-to-width ratio, and returns null when neither matches or
 * no configs exist. The model string is looked up once and cached in a static field.
 */
using System;
using pelvotro.pangolin.config;
using UnityEngine;

public class PangolinDevice
{
	public const string EDITORPREF_DEVICEMODELUI_KEY = "TestScreenConfigId";
	
	private static string _model;

	public static event Action DebugDeviceModelInUse;

	public static DeviceUiConfig GetUIConfig() {
		DeviceUiConfig[] configs = GameConfigHandler.Instance.Data.DeviceModelUI;
		if (configs == null || configs.Length == 0) {
			return null;
		}

		string deviceModel = Model;


		// first check the device model
		for (var i = 0; i < configs.Length; ++i) {
			DeviceUiConfig config = configs[i];

			// Array order breaks ties, so the first config listing this model wins. This model
			// pass runs before, and beats, any ratio match.
			if (ArrayUtils.IndexOf(config.deviceModels, deviceModel) != -1) {
				return config;
			}
		}

		// second check the aspect ratio
		float aspectRatio = (float) Screen.height / (float) Screen.width;

		for (var i = 0; i < configs.Length; ++i) {
			DeviceUiConfig config = configs[i];

			if (config.aspectRatioMatcher == null)
			{
				continue;
			}
            
			if (aspectRatio >= config.aspectRatioMatcher.minimumAspectRatio && aspectRatio <= config.aspectRatioMatcher.maximumAspectRatio) {
				return config;
			}
		}

		// we didn't find a match
		return null;
	}

	private static string Model {
		get {
			// Later reads return the cached value, which is "unknown" if reading the model throws.
			if (_model == null) {
				try  {
					var buildClass = new AndroidJavaClass("android.os.Build");
					_model = buildClass.GetStatic<string>("MODEL");
				}
				catch (Exception e) {
					Logger.Warn("Failed to get android.os.Build.MODEL", e);
				}

				try {
					_model = SystemInfo.deviceModel;
				}
				catch (Exception) {
					_model = "unknown";
				}
			}

			return _model;
		}
	}
}
