/*
 * Hides itself when its language is missing or disabled, switches the device language when
 * pressed, and eases its scale toward 1.3 while its language is current, else toward 1.0.
 */
using pelvotro.sharedlang;
using UnityEngine;

public class UISetLanguage : MonoBehaviour
{
	public string Language = "en";
	private Vector3 ScaleVelocity;

	private void Awake()
	{
		LanguageConfig config = LangConfigHandler.Instance.Data.GetLanguageById(Language);
		bool enabled  = (config != null && Lang.IsEnabled(config));
		gameObject.SetActive(enabled);
	}

	public void SetLanguage()
	{
		if(DeviceSettings.Language != Language)
		{
			DeviceSettings.SetLanguage(Language);
			PangolinAnalytics.TrackUserProperties ();
		}
	}

	public void Update()
	{
		transform.localScale = Vector3.SmoothDamp(transform.localScale, (DeviceSettings.Language == Language ? 1.3f: 1.0f) * Vector3.one, ref ScaleVelocity, 0.08f);	
	}
}
