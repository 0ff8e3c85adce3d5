/*
 * Holds the presentation data for a vault theme: localized texts referenced by id, sprites chosen
 * by fill level, dialog thresholds and a list of race counts. Each *_id string is the serialized
 * form. The matching JsonIgnore property resolves it through LangConfig.GetTranslationById on
 * demand and caches the Translation, and its setter writes the id back so both stay consistent.
 * ReadKey and Write share keys 1 to 11, and the nested VaultSprite and VaultDialogTriggerThreshold
 * arrays go through those types' own serialization.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using Random = UnityEngine.Random;
using valvivex;
using JsonFx.Json;
using pelvotro.sharedlang;

namespace pelvotro.pangolin.config
{
	public class VaultTheme : ValvivexItem
	{
		#pragma warning restore 0414

		/// <summary>
		/// Caches for the Translation properties below. Each is paired with the *_id field of the
		/// same stem and refreshed from it by the getter.
		/// </summary>
		private Translation _name;
		private Translation _description;
		private Translation _descriptionNowOpenable;
		private Translation _descriptionFull;
		private Translation _descriptionNewlyStarted;
		private Translation _descriptionFilledRetrigger;
		private Translation _bonusLabel;

		public string id = string.Empty;
		[DefaultValue("")]
		public string name_id = string.Empty;
		[DefaultValue("")]
		public string description_id = string.Empty;
		/// <summary>
		/// These start as empty arrays rather than null, so callers can iterate before any data is
		/// read. A read replaces the whole array.
		/// </summary>
		public VaultSprite[] images = new VaultSprite[0];
		public VaultDialogTriggerThreshold[] thresholdDialogTriggers = new VaultDialogTriggerThreshold[0];
		[DefaultValue("")]
		public string descriptionNowOpenable_id = string.Empty;
		[DefaultValue("")]
		public string descriptionFull_id = string.Empty;
		[DefaultValue("")]
		public string descriptionNewlyStarted_id = string.Empty;
		/// <summary>
		/// Read with ReadLongZs and written with WriteZ, so both sides use the same long encoding.
		/// </summary>
		public long[] repromptAfterNumRaces = new long[0];
		[DefaultValue("")]
		public string descriptionFilledRetrigger_id = string.Empty;
		[DefaultValue("")]
		public string bonusLabel_id = string.Empty;

		public VaultTheme()
		{}

		public VaultTheme(ValvivexRoot root) : base(root)
		{}


		[JsonIgnore]
		public Translation name
		{
			get
			{
				// The lookup runs only when _IsPropertyDirty(_name, name_id) holds; otherwise the
				// cached Translation is returned as is. The other text properties follow the same
				// pattern.
				if (_IsPropertyDirty(_name, name_id))
				{
					_name = GetDb<LangConfig>().GetTranslationById(name_id);
				}
				return _name;
			}
			set
			{
				// A null value stores string.Empty, which Write then omits, so clearing a text
				// drops key 2 from the output.
				name_id = (value != null ? value.id : string.Empty);
				_name = value;
			}
		}

		[JsonIgnore]
		public Translation description
		{
			get
			{
				if (_IsPropertyDirty(_description, description_id))
				{
					_description = GetDb<LangConfig>().GetTranslationById(description_id);
				}
				return _description;
			}
			set
			{
				description_id = (value != null ? value.id : string.Empty);
				_description = value;
			}
		}

		[JsonIgnore]
		public Translation descriptionNowOpenable
		{
			get
			{
				if (_IsPropertyDirty(_descriptionNowOpenable, descriptionNowOpenable_id))
				{
					_descriptionNowOpenable = GetDb<LangConfig>().GetTranslationById(descriptionNowOpenable_id);
				}
				return _descriptionNowOpenable;
			}
			set
			{
				descriptionNowOpenable_id = (value != null ? value.id : string.Empty);
				_descriptionNowOpenable = value;
			}
		}

		[JsonIgnore]
		public Translation descriptionFull
		{
			get
			{
				if (_IsPropertyDirty(_descriptionFull, descriptionFull_id))
				{
					_descriptionFull = GetDb<LangConfig>().GetTranslationById(descriptionFull_id);
				}
				return _descriptionFull;
			}
			set
			{
				descriptionFull_id = (value != null ? value.id : string.Empty);
				_descriptionFull = value;
			}
		}

		[JsonIgnore]
		public Translation descriptionNewlyStarted
		{
			get
			{
				if (_IsPropertyDirty(_descriptionNewlyStarted, descriptionNewlyStarted_id))
				{
					_descriptionNewlyStarted = GetDb<LangConfig>().GetTranslationById(descriptionNewlyStarted_id);
				}
				return _descriptionNewlyStarted;
			}
			set
			{
				descriptionNewlyStarted_id = (value != null ? value.id : string.Empty);
				_descriptionNewlyStarted = value;
			}
		}

		[JsonIgnore]
		public Translation descriptionFilledRetrigger
		{
			get
			{
				if (_IsPropertyDirty(_descriptionFilledRetrigger, descriptionFilledRetrigger_id))
				{
					_descriptionFilledRetrigger = GetDb<LangConfig>().GetTranslationById(descriptionFilledRetrigger_id);
				}
				return _descriptionFilledRetrigger;
			}
			set
			{
				descriptionFilledRetrigger_id = (value != null ? value.id : string.Empty);
				_descriptionFilledRetrigger = value;
			}
		}

		[JsonIgnore]
		public Translation bonusLabel
		{
			get
			{
				if (_IsPropertyDirty(_bonusLabel, bonusLabel_id))
				{
					_bonusLabel = GetDb<LangConfig>().GetTranslationById(bonusLabel_id);
				}
				return _bonusLabel;
			}
			set
			{
				bonusLabel_id = (value != null ? value.id : string.Empty);
				_bonusLabel = value;
			}
		}

		/// <summary>
		/// Keys without a case are skipped, leaving those fields at their current values.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: id = _input.ReadString(); break;
				case 2: name_id = _input.ReadString(); break;
				case 3: description_id = _input.ReadString(); break;
				case 4: images = (VaultSprite[])_input.ReadObjects(typeof(VaultSprite)); break;
				case 5: thresholdDialogTriggers = (VaultDialogTriggerThreshold[])_input.ReadObjects(typeof(VaultDialogTriggerThreshold)); break;
				case 6: descriptionNowOpenable_id = _input.ReadString(); break;
				case 7: descriptionFull_id = _input.ReadString(); break;
				case 8: descriptionNewlyStarted_id = _input.ReadString(); break;
				case 9: repromptAfterNumRaces = _input.ReadLongZs(); break;
				case 10: descriptionFilledRetrigger_id = _input.ReadString(); break;
				case 11: bonusLabel_id = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			// id is always written, even when empty. The optional text ids follow only when they
			// are non-empty.
			_output.Write(1, (string)id);
			if (!String.IsNullOrEmpty(name_id))
			{
				_output.Write(2, (string)name_id);
			}
			if (!String.IsNullOrEmpty(description_id))
			{
				_output.Write(3, (string)description_id);
			}
			// Null arrays are omitted, but an empty array is still passed to Write.
			if (images != null)
			{
				_output.Write(4, (ProtoItem[])images);
			}
			if (thresholdDialogTriggers != null)
			{
				_output.Write(5, (ProtoItem[])thresholdDialogTriggers);
			}
			if (!String.IsNullOrEmpty(descriptionNowOpenable_id))
			{
				_output.Write(6, (string)descriptionNowOpenable_id);
			}
			if (!String.IsNullOrEmpty(descriptionFull_id))
			{
				_output.Write(7, (string)descriptionFull_id);
			}
			if (!String.IsNullOrEmpty(descriptionNewlyStarted_id))
			{
				_output.Write(8, (string)descriptionNewlyStarted_id);
			}
			// Unlike the other collections, repromptAfterNumRaces is written with no null check.
			_output.WriteZ(9, (long[])repromptAfterNumRaces);
			if (!String.IsNullOrEmpty(descriptionFilledRetrigger_id))
			{
				_output.Write(10, (string)descriptionFilledRetrigger_id);
			}
			if (!String.IsNullOrEmpty(bonusLabel_id))
			{
				_output.Write(11, (string)bonusLabel_id);
			}
		}
	}
}
