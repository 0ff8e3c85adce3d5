/*
 * Holds named sets of font replacements as a Resources asset and applies one set at a time.
 * Instance loads the asset on first access and selects the set named by the current language.
 * SetSet rebuilds three lookups from that set: replacement font, per-font style remapping and
 * fallback offset, each keyed by original font. It then raises FontSetChanged so listeners can
 * re-query. Each getter returns its input unchanged, or zero for the offset, when there is no
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
	public class FontSwitcherConfig : ScriptableObject
	{
        #region overrides

	    [Serializable]
	    internal class FontStyleReplacement
	    {
	        [SerializeField]
	        internal FontStyle originalStyle;
	        [SerializeField]
	        internal FontStyle replacementStyle;
	    }

		[Serializable]
		internal class FontReplacement
		{
		    [SerializeField]
		    internal Font original;
		    [SerializeField]
		    internal Font replacement;
            [SerializeField]
            internal Vector2 fallbackOffset;

		    [SerializeField] 
		    internal FontStyleReplacement[] styleReplacements;
		}

		[Serializable]
		internal class FontReplacementSet
		{
		    [SerializeField]
		    internal string key;
		    [SerializeField]
		    internal FontReplacement[] replacements = new FontReplacement[0];
		}

		#endregion 

        #region Instance

        /// <summary>
        /// These start empty, so until SetSet runs every lookup passes its input through unchanged.
        /// </summary>
        private Dictionary<Font, Font> replacementsByOriginal = new Dictionary<Font, Font>();
	    private Dictionary<Font, Dictionary<FontStyle, FontStyle>> replacementFontStyle = new Dictionary<Font, Dictionary<FontStyle, FontStyle>>();
        private Dictionary<Font, Vector2> fallbackOffsetsByOriginal = new Dictionary<Font, Vector2>();
        public event Action FontSetChanged;

        #endregion

		#region Config

		[SerializeField]
		private FontReplacementSet[] sets;

		#endregion

		#region Singleton

		private static FontSwitcherConfig instance;

		public static FontSwitcherConfig Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Resources.Load<FontSwitcherConfig>("FontSwitcherConfig");
                    instance.SetSet(Lang.CurrentLanguage);
				}
				return instance;
			}
		}

		#endregion

        #region API

		public void SetSet(string key)
	    {
	        var set = sets.Find(s => s.key == key);
	        if (set != null)
	        {
	            // The Where keeps only entries whose original font is set, using Unity's object
	            // truth test. Two entries with the same original font in one set make ToDictionary
	            // throw.
	            replacementsByOriginal = set.replacements.Where(r => r.original).ToDictionary(r => r.original, r => r.replacement);
	            // Only fonts with at least one style mapping get an inner dictionary; a duplicate
	            // originalStyle within one font throws.
	            replacementFontStyle = set.replacements.Where(r => r.original != null && r.styleReplacements != null && r.styleReplacements.Length > 0).ToDictionary(r => r.original, r => r.styleReplacements.ToDictionary(sr => sr.originalStyle, sr => sr.replacementStyle));
	            fallbackOffsetsByOriginal = set.replacements.Where(r => r.original).ToDictionary(r => r.original, r => r.fallbackOffset);
	        }
	        else
	        {
	            // With no matching key the lookups become null, and each getter then returns its
	            // input, or zero for the offset.
	            replacementsByOriginal = null;
	            replacementFontStyle = null;
                fallbackOffsetsByOriginal = null;
	        }
	        if (FontSetChanged != null)
	        {
	            FontSetChanged();
	        }
	    }

        public Font GetActualFont(Font original)
		{
            Font replacement;
            if (replacementsByOriginal == null || !replacementsByOriginal.TryGetValue(original, out replacement))
            {
                replacement = original;
            }
			return replacement;
		}

        public FontStyle GetActualFontStyle(Font originalFont, FontStyle originalFontStyle)
        {
            FontStyle actualStyle = originalFontStyle;
            if (replacementFontStyle != null)
            {
                Dictionary<FontStyle, FontStyle> styleReplacements;
                if (replacementFontStyle.TryGetValue(originalFont, out styleReplacements))
                {
                    if (styleReplacements != null)
                    {
                        // TryGetValue sets actualStyle to its default when the key is missing, so
                        // the original style has to be put back.
                        if (!styleReplacements.TryGetValue(originalFontStyle, out actualStyle))
                        {
                            actualStyle = originalFontStyle;
                        }
                    }
                }
            }
            return actualStyle;
        }

        public Vector2 GetFallbackFontOffset(Font original)
        {
            Vector2 fallbackOffset = Vector2.zero;
            if (fallbackOffsetsByOriginal != null)
            {
                if (!fallbackOffsetsByOriginal.TryGetValue(original, out fallbackOffset))
                {
                    fallbackOffset = Vector2.zero;
                }
            }
            return fallbackOffset;
        }

        #endregion
	}
}
