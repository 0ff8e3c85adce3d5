using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using pelvotro.sharedlang;

/// <summary>
/// Runs in edit mode too, so the language listener is attached in the editor as well.
/// </summary>
[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
public class Translate : MonoBehaviour
{
	[UnityReference(typeof(LangConfig), typeof(pelvotro.sharedlang.Translation))]
	[SerializeField]
	private string TranslationId = string.Empty;

	[SerializeField]
	private Text Text;

	[SerializeField]
	private string TranslationFallback = string.Empty;

	[SerializeField]
	private bool translationIdIsRandomPrefix = false;

	private string lastTranslation;

	private Dictionary<string, string> replacements;

	/// <summary>
	/// Prefix query results are shared by all instances and never cleared here. Entries stay after
	/// a language change.
	/// </summary>
	private static Dictionary<string, pelvotro.sharedlang.Translation[]> translationsByPrefixes = new Dictionary<string, pelvotro.sharedlang.Translation[]>();

	private void Awake()
	{
		if(Text == null)
		{
			Text = GetComponent<Text>();
		}

		// In editor we are probably pasting translations, make sure fallback is
		// hooked up if empty with the current Text
		if(Application.isPlaying == false && string.IsNullOrEmpty(TranslationFallback))
		{
			// Runs only outside play mode; Text must already be assigned or found by this point.
			TranslationFallback = Text.text;
		}
		
		// Running in build, do a translation
		if(Application.isPlaying)
		{
			DoTranslation();
		}
		
		DeviceSettings.LanguageChanged += HandleLanguageChanged;
	}

	private void OnDestroy()
	{
		DeviceSettings.LanguageChanged -= HandleLanguageChanged;
	}

    private void HandleLanguageChanged(string newLanguage)
    {
    	// Edit mode never translates in Awake, so lastTranslation stays null there and language
    	// changes leave the text alone.
    	if(Text.text != lastTranslation)
    	{
    		// User has changed the text so don't change it behind their back.
    		return;
    	}

        DoTranslation();
    }

	private void DoTranslation()
	{
		if (translationIdIsRandomPrefix) 
		{	
			Translation[] translations; 	// cache the costly query results
			if(!translationsByPrefixes.TryGetValue(TranslationId, out translations))	
			{
				// Case-insensitive prefix match, kept only for ids that have a translation.
				translations = Array.FindAll(LangConfigHandler.Instance.Data.translations, t => t.id.StartsWith(TranslationId, StringComparison.CurrentCultureIgnoreCase) && Lang.HasTran(t));
				translationsByPrefixes[TranslationId] = translations;
			}

			// With no matches the text is left unchanged.
			if(translations != null && translations.Length > 0)
   			{
   				// The upper bound is exclusive, so the index stays within the array.
   				int randomIndex = UnityEngine.Random.Range(0, translations.Length);
   				SetTranslation(Lang.Tran(translations[randomIndex].id, replacements, null));
   			}
		}
		else
		{
			SetTranslation(Lang.Tran(TranslationId, replacements, TranslationFallback)); 
		}

	}


	private void SetTranslation(string textText)
	{
		lastTranslation = textText;

		// If our Text variable is null get it directly from the Unity component.
		if(Text == null)
		{
			Text = GetComponent<Text>();
		}

		Text.text = textText;
	}



	/// <summary>
	/// Can be used to set a Translate components text and update when ids change in edit mode.
	/// </summary>
	public void Tran(string id, string key, string value, string fallback = null)
	{
		string translationId = id;
		Dictionary<string, string> replacements = new Dictionary<string, string> {{ key, value }};

		Tran(translationId, replacements, fallback);
	}

	/// <summary>
	/// Can be used to set a Translate components text and update when ids change in edit mode. 
	/// </summary>
	public void Tran(string id, Dictionary<string, string> replacements, string fallback = null)
	{
		// Assume that a call to Tran implies IsRandomPrefix is false, because if
		// it was true, it makes no sense to call Tran
		this.TranslationId = id;
		// Stored so a later language change re-translates with the same replacements and fallback.
		this.replacements = replacements;
		this.TranslationFallback = fallback;
		this.SetTranslation(Lang.Tran(id, replacements, fallback));
	}
}
