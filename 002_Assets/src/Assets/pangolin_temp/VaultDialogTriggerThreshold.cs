/*
 * Holds a single float percentage threshold under key 1. It is left out of the output when it is
 * exactly 0, and other keys on input are skipped.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using Random = UnityEngine.Random;
using valvivex;
using pelvotro.sharedlang;

namespace pelvotro.pangolin.config
{
	public class VaultDialogTriggerThreshold : ValvivexItem
	{
		#pragma warning restore 0414

		[DefaultValue(0f)]
		public float percentThreshold;

		public VaultDialogTriggerThreshold()
		{}

		public VaultDialogTriggerThreshold(ValvivexRoot root) : base(root)
		{}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: percentThreshold = _input.ReadFloat(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (percentThreshold != 0f)
			{
				_output.Write(1, (float)percentThreshold);
			}
		}
	}
}
