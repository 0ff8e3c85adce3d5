/*
 * Describes one vehicle livery option by its slot plus mask and icon names, read from and written
 * to keys 1 to 3.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using Random = UnityEngine.Random;
using valvivex;
using pelvotro.sharedlang;

namespace pelvotro.pangolin.config
{
	public class VehicleLiveryTemplate : ValvivexItem
	{
		#pragma warning restore 0414

		[DefaultValue(LiverySlot.None)]
		public LiverySlot slot;
		[DefaultValue("")]
		public string mask = string.Empty;
		[DefaultValue("")]
		public string icon = string.Empty;

		public VehicleLiveryTemplate()
		{}

		public VehicleLiveryTemplate(ValvivexRoot root) : base(root)
		{}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: slot = (LiverySlot)_input.ReadUint(); break;
				case 2: mask = _input.ReadString(); break;
				case 3: icon = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			// A slot whose underlying value is 0 is not written, so a reader leaves slot at its
			// default of 0. Empty mask or icon strings are likewise omitted.
			if (slot != 0)
			{
				_output.Write(1, (uint)slot);
			}
			if (!String.IsNullOrEmpty(mask))
			{
				_output.Write(2, (string)mask);
			}
			if (!String.IsNullOrEmpty(icon))
			{
				_output.Write(3, (string)icon);
			}
		}
	}
}
