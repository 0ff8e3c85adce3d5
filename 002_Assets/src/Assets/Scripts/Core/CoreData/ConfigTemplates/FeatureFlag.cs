/*
 * Serializes a feature flag as up to three keyed fields: id always, enabled only when true, and
 * the nested requirement only when it is non-null.
 */
using valvivex;
using JsonFx.Json;
using System.ComponentModel;

namespace pelvotro.pangolin.config
{
	public class FeatureFlag : ValvivexItem
	{
		public string id = string.Empty;
		
		[DefaultValue(false)]
		public bool enabled = false;
		
		[DefaultValue(null)]
		public Requirement requirement = null;

		public FeatureFlag()
		{}

		public FeatureFlag(ValvivexRoot root) : base(root)
		{}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key)
			{
				case 1:
				{
					id = _input.ReadString();
					return;
				}
				case 2:
				{
					enabled = _input.ReadBool();
					return;
				}
				case 3:
				{
					// Requirement.ReadAndCreate builds the nested object from the stream, unlike
					// the typed ReadObject calls used for other nested items.
					requirement = Requirement.ReadAndCreate(_input);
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
			_output.Write(1, id);

			if(enabled != false)
			{
				_output.Write(2, enabled);
			}

			if(requirement != null)
			{
				_output.Write(3, requirement, true);
			}
		}
	}
}
