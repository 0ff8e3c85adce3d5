/*
 * Configures one vault: its enabled flag, the currencies it collects, and the ids of its theme,
 * requirements and shop item. The id fields are what get serialized. The JsonIgnore properties
 * resolve those ids into objects through GameConfig on demand and cache the result, and their
 * setters keep id and cache in step. Nested VaultCurrency records are read and written through
 * their own ReadKey and Write.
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
	public class VaultTemplate : ValvivexItem
	{
		#pragma warning restore 0414

		private VaultTheme _theme;
		private Requirement[] _requireAll;
		private ShopItemTemplate _shopItem;

		[DefaultValue(false)]
		public bool enabled;

		public string id = string.Empty;
		[DefaultValue("")]
		public string theme_id = string.Empty;
		public VaultCurrency[] collectCurrencies = new VaultCurrency[0];
		public string[] requireAll_id = new string[0];
		[DefaultValue("")]
		public string shopItem_id = string.Empty;

		public VaultTemplate()
		{}

		public VaultTemplate(ValvivexRoot root) : base(root)
		{}


		[JsonIgnore]
		public VaultTheme theme
		{
			get
			{
				// The GameConfig lookup runs only when _IsPropertyDirty(_theme, theme_id) holds;
				// otherwise the cached theme is returned as is.
				if (_IsPropertyDirty(_theme, theme_id))
				{
					_theme = GetDb<GameConfig>().GetVaultThemeById(theme_id);
				}
				return _theme;
			}
			set
			{
				// A null value stores string.Empty, which Write then omits, so clearing the theme
				// drops key 3 from the output.
				theme_id = (value != null ? value.id : string.Empty);
				_theme = value;
			}
		}

		[JsonIgnore]
		public Requirement[] requireAll
		{
			get
			{
				// Only a null cache triggers the lookup. Once the array is loaded, later direct
				// edits to requireAll_id are not reflected here, while assigning through the
				// setter updates both.
				if (_requireAll == null)
				{
					_requireAll = GetDb<GameConfig>().GetRequirementDatabaseList(requireAll_id);
				}
				return _requireAll;
			}
			set
			{
				requireAll_id = _GetListIds(value, (Requirement o) => o.id);
				_requireAll = value;
			}
		}

		[JsonIgnore]
		public ShopItemTemplate shopItem
		{
			get
			{
				if (_IsPropertyDirty(_shopItem, shopItem_id))
				{
					_shopItem = GetDb<GameConfig>().GetShopItemById(shopItem_id);
				}
				return _shopItem;
			}
			set
			{
				shopItem_id = (value != null ? value.Id : string.Empty);
				_shopItem = value;
			}
		}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: id = _input.ReadString(); break;
				case 2: enabled = _input.ReadBool(); break;
				case 3: theme_id = _input.ReadString(); break;
				case 4: collectCurrencies = (VaultCurrency[])_input.ReadObjects(typeof(VaultCurrency)); break;
				case 5: requireAll_id = _input.ReadStrings(); break;
				case 6: shopItem_id = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			// id and requireAll_id are written unconditionally. The other fields are dropped when
			// empty or false.
			_output.Write(1, (string)id);
			if (enabled)
			{
				_output.Write(2, (bool)enabled);
			}
			if (!String.IsNullOrEmpty(theme_id))
			{
				_output.Write(3, (string)theme_id);
			}
			if (collectCurrencies != null)
			{
				_output.Write(4, (ProtoItem[])collectCurrencies);
			}
			_output.Write(5, (string[])requireAll_id);
			if (!String.IsNullOrEmpty(shopItem_id))
			{
				_output.Write(6, (string)shopItem_id);
			}
		}
	}
}
