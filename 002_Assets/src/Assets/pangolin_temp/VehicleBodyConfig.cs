/*
 * Describes one vehicle body: its numeric id, asset names such as prefab, armor, specular, livery
 * mask and UI material, weapon mount and hardpoint overrides, an attachment cost, a colour skin
 * reference and several localized texts. Text ids resolve through LangConfig and the colour id
 * through GameConfig. These lookups happen in JsonIgnore properties that cache the found object,
 * and whose setters rewrite the id. ReadKey and Write share keys 1 to 13 and 16 to 18, and nested
 * objects and arrays go through their own ProtoItem serialization.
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
	public class VehicleBodyConfig : ValvivexItem
	{
		#pragma warning restore 0414

		public uint id;
		private Translation _name;
		/// <summary>
		/// The single nested objects stay null until key 5 or 7 is read, and Write omits them while
		/// they are null.
		/// </summary>
		[DefaultValue((string)null)]
		public WeaponSystemMountPositionOverride weaponSystemPositionOverride;
		[DefaultValue((string)null)]
		public Resource attachmentCost;
		private Translation _unlockDescription;
		/// <summary>
		/// Nullable so that an absent skin reference is distinct from any id. A null value means no
		/// skin lookup is made.
		/// </summary>
		[DefaultValue(0)]
		public uint? colours_id;
		private SkinConfig _colours;
		private Translation _lockedText;
		private Translation _infoText;

		[DefaultValue("")]
		public string name_id = string.Empty;
		[DefaultValue("")]
		public string prefab = string.Empty;
		[DefaultValue("")]
		public string armorPrefab = string.Empty;
		public WeaponSystemHardpointOverride[] hardpointOverrides = new WeaponSystemHardpointOverride[0];
		[DefaultValue("")]
		public string unlockDescription_id = string.Empty;
		[DefaultValue("")]
		public string specular = string.Empty;
		[DefaultValue("")]
		public string liveryMask = string.Empty;
		[DefaultValue("")]
		public string uiMaterial = string.Empty;
		[DefaultValue("")]
		public string soundClipName = string.Empty;
		[DefaultValue("")]
		public string lockedText_id = string.Empty;
		[DefaultValue("")]
		public string infoText_id = string.Empty;
		/// <summary>
		/// Defaults to true, which makes it the only flag here that is written when false rather
		/// than when true.
		/// </summary>
		[DefaultValue(true)]
		public bool hiddenWhenLocked = true;

		public VehicleBodyConfig()
		{}

		public VehicleBodyConfig(ValvivexRoot root) : base(root)
		{}

		[JsonIgnore]
		public Translation name
		{
			get
			{
				if (_IsPropertyDirty(_name, name_id))
				{
					_name = GetDb<LangConfig>().GetTranslationById(name_id);
				}
				return _name;
			}
			set
			{
				name_id = (value != null ? value.id : string.Empty);
				_name = value;
			}
		}

		[JsonIgnore]
		public Translation unlockDescription
		{
			get
			{
				if (_IsPropertyDirty(_unlockDescription, unlockDescription_id))
				{
					_unlockDescription = GetDb<LangConfig>().GetTranslationById(unlockDescription_id);
				}
				return _unlockDescription;
			}
			set
			{
				unlockDescription_id = (value != null ? value.id : string.Empty);
				_unlockDescription = value;
			}
		}

		[JsonIgnore]
		public SkinConfig colours
		{
			get
			{
				// When colours_id is null, the cache becomes null without touching GameConfig.
				// Otherwise the uint is unwrapped and passed to GetSkinConfigById.
				if (_IsPropertyDirty(_colours, colours_id))
				{
					_colours = colours_id != null ? GetDb<GameConfig>().GetSkinConfigById((uint)colours_id) : null;
				}
				return _colours;
			}
			set
			{
				// Stores the skin's id, or null when clearing, which keeps colours_id and _colours
				// consistent.
				colours_id = (value != null ? (uint?)(value.id) : null);
				_colours = value;
			}
		}

		[JsonIgnore]
		public Translation lockedText
		{
			get
			{
				if (_IsPropertyDirty(_lockedText, lockedText_id))
				{
					_lockedText = GetDb<LangConfig>().GetTranslationById(lockedText_id);
				}
				return _lockedText;
			}
			set
			{
				lockedText_id = (value != null ? value.id : string.Empty);
				_lockedText = value;
			}
		}

		[JsonIgnore]
		public Translation infoText
		{
			get
			{
				if (_IsPropertyDirty(_infoText, infoText_id))
				{
					_infoText = GetDb<LangConfig>().GetTranslationById(infoText_id);
				}
				return _infoText;
			}
			set
			{
				infoText_id = (value != null ? value.id : string.Empty);
				_infoText = value;
			}
		}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: id = _input.ReadUint(); break;
				case 2: name_id = _input.ReadString(); break;
				case 3: prefab = _input.ReadString(); break;
				case 4: armorPrefab = _input.ReadString(); break;
				case 5: weaponSystemPositionOverride = (WeaponSystemMountPositionOverride)_input.ReadObject(typeof(WeaponSystemMountPositionOverride)); break;
				case 6: hardpointOverrides = (WeaponSystemHardpointOverride[])_input.ReadObjects(typeof(WeaponSystemHardpointOverride)); break;
				case 7: attachmentCost = (Resource)_input.ReadObject(typeof(Resource)); break;
				case 8: unlockDescription_id = _input.ReadString(); break;
				// Reading key 9 always yields a non-null id, even when the value is 0.
				case 9: colours_id = _input.ReadUint(); break;
				case 10: specular = _input.ReadString(); break;
				case 11: liveryMask = _input.ReadString(); break;
				case 12: uiMaterial = _input.ReadString(); break;
				case 13: soundClipName = _input.ReadString(); break;
				case 16: lockedText_id = _input.ReadString(); break;
				case 17: infoText_id = _input.ReadString(); break;
				case 18: hiddenWhenLocked = _input.ReadBool(); break;
				default: _input.Skip(); break;
			}
		}

		/// <summary>
		/// id is always written, even when it is 0.
		/// </summary>
		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, (uint)id);
			if (!String.IsNullOrEmpty(name_id))
			{
				_output.Write(2, (string)name_id);
			}
			if (!String.IsNullOrEmpty(prefab))
			{
				_output.Write(3, (string)prefab);
			}
			if (!String.IsNullOrEmpty(armorPrefab))
			{
				_output.Write(4, (string)armorPrefab);
			}
			if (weaponSystemPositionOverride != null)
			{
				// The extra true argument is passed for both single nested objects, keys 5 and 7,
				// but not for the hardpoint array.
				_output.Write(5, (ProtoItem)weaponSystemPositionOverride, true);
			}
			if (hardpointOverrides != null)
			{
				_output.Write(6, (ProtoItem[])hardpointOverrides);
			}
			if (attachmentCost != null)
			{
				_output.Write(7, (ProtoItem)attachmentCost, true);
			}
			if (!String.IsNullOrEmpty(unlockDescription_id))
			{
				_output.Write(8, (string)unlockDescription_id);
			}
			// Both null and 0 are left out. For example, a colours_id of 0 read from input is not
			// written back, so a later reader sees null.
			if (colours_id != null && (uint)colours_id != 0)
			{
				_output.Write(9, (uint)colours_id);
			}
			if (!String.IsNullOrEmpty(specular))
			{
				_output.Write(10, (string)specular);
			}
			if (!String.IsNullOrEmpty(liveryMask))
			{
				_output.Write(11, (string)liveryMask);
			}
			if (!String.IsNullOrEmpty(uiMaterial))
			{
				_output.Write(12, (string)uiMaterial);
			}
			if (!String.IsNullOrEmpty(soundClipName))
			{
				_output.Write(13, (string)soundClipName);
			}
			if (!String.IsNullOrEmpty(lockedText_id))
			{
				_output.Write(16, (string)lockedText_id);
			}
			if (!String.IsNullOrEmpty(infoText_id))
			{
				_output.Write(17, (string)infoText_id);
			}
			// Written only when false. With the default true nothing is emitted and a reader keeps
			// its initial true; writing false makes the reader read it back as false.
			if (!hiddenWhenLocked)
			{
				_output.Write(18, (bool)hiddenWhenLocked);
			}
		}
	}
}
