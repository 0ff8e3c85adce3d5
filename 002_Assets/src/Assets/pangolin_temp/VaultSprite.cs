/*
 * Pairs an image name with the minimum fill percentage it applies from, serialized under keys 1
 * and 2; a zero percentage is not written.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using Random = UnityEngine.Random;
using valvivex;
using pelvotro.sharedlang;

namespace pelvotro.pangolin.config
{
	public class VaultSprite : ValvivexItem
	{
		#pragma warning restore 0414

		[DefaultValue(0f)]
		public float minimumPercentFull;
		[DefaultValue("")]
		public string image = string.Empty;

		public VaultSprite()
		{}

		public VaultSprite(ValvivexRoot root) : base(root)
		{}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: minimumPercentFull = _input.ReadFloat(); break;
				case 2: image = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (minimumPercentFull != 0f)
			{
				_output.Write(1, (float)minimumPercentFull);
			}
			// A null or empty image is not written, so reading the data back leaves the initial
			// string.Empty.
			if (!String.IsNullOrEmpty(image))
			{
				_output.Write(2, (string)image);
			}
		}
	}
}
