/*
 * Serializes an alliance player record with extra level and highscore fields nested inside the
 * base record. Write emits a type id, then a nested object whose recursive Write sees _rwself set
 * and emits only fields 1 and 2, then the base fields. ReadKey mirrors this by reading the nested
 * object back into this same instance.
 */
using valvivex;

namespace pelvotro.pangolin.model {
	public class PangolinAlliancePlayerTO : pelvotro.alliances.model.AlliancePlayerTO
	{
		public const int _PolymorphicId = 101;
		public int level;
		public long highscore;

		////polymorphic_content_base
		private bool _rwself = false;

		public PangolinAlliancePlayerTO() {}

		public PangolinAlliancePlayerTO(ValvivexRoot root) : base(root) {}

		////read
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// While the flag is set, keys belong to the nested block, and unknown ones are
			// skipped.
			if (_rwself)
			{
				switch (_key)
				{
					case 1:
						level = _input.ReadInt();
						break;
					case 2:
						highscore = _input.ReadLong();
						break;
					default:
						_input.Skip();
						break;
				}
			}
			else if (_key == ValvivexConstants.ReservedFieldNumberPolymorphicContent)
			{
				_rwself = true;
				_input.ReadObject(this);
				_rwself = false;
			}
			else
			{
				base.ReadKey(_key, _input);
			}
		}

		////write
		public override void Write (ProtoOutput _output)
		{
			if (!_rwself)
			{
				_output.Write(ValvivexConstants.ReservedFieldNumberPolymorphicId, _PolymorphicId);
				_rwself = true;
				// Re-enters Write on this instance, where the set flag limits that call to fields
				// 1 and 2.
				_output.Write(ValvivexConstants.ReservedFieldNumberPolymorphicContent, this, true);
				_rwself = false;

				base.Write(_output);
				return;
			}
			_output.Write(1, level);
			_output.Write(2, highscore);
		}
	}
}
