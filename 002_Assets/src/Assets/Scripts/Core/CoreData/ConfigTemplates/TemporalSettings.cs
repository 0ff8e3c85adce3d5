/*
 * Holds an explosion's range, damage and a delay range as keyed binary fields. Each field is
 * written only when it differs from its initializer, so an all-default object writes no keys and
 * reads back as the same defaults.
 */
using System;
using valvivex;
using JsonFx.Json;
using System.ComponentModel;

namespace pelvotro.pangolin.config
{
	public class ExplodeSettings : ValvivexItem
	{
		[DefaultValue(0.0f)]
		public float Range = 0f;
		
		[DefaultValue(0.0f)]
		public float Damage = 0f;
		
		[DefaultValue(3)]
		public int MinDelayDamage = 3;
		
		[DefaultValue(10)]
		public int MaxDelayDamage = 10;

		public ExplodeSettings()
		{}

		public ExplodeSettings(ValvivexRoot root) : base(root)
		{}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key)
			{
				case 1:
				{
					Range = _input.ReadFloat();
					return;
				}
				case 2:
				{
					Damage = _input.ReadFloat();
					return;
				}
				case 3:
				{
					// ReadIntZ pairs with the WriteZ calls in Write, so the reader and writer for
					// keys 3 and 4 must change together.
					MinDelayDamage = _input.ReadIntZ();
					return;
				}
				case 4:
				{
					MaxDelayDamage = _input.ReadIntZ();
					return;
				}
				default:
				{
					_input.Skip();
					return;
				}
			}
		}
		
		public override void Write(ProtoOutput _output)
		{
			if(Range != 0)
			{
				_output.Write(1, Range);
			}

			if(Damage != 0)
			{
				_output.Write(2, Damage);
			}

			// Compares against 3, the initializer, so a stored 3 is omitted and reads back as 3.
			// The DefaultValue, the initializer and this constant must stay equal.
			if(MinDelayDamage != 3)
			{
				_output.WriteZ(3, MinDelayDamage);
			}

			if(MaxDelayDamage != 10)
			{
				_output.WriteZ(4, MaxDelayDamage);
			}
		}
	}
}
