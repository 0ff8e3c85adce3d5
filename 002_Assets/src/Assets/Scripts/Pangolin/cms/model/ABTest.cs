using valvivex;
using System;
using System.ComponentModel;

namespace pelvotro.cms.model
{
	/// <summary>Represents an A/B test (CMS experiment)</summary>
	public class ABTest : ProtoItem
	{
		/// <summary>timestamp in msec
		/// A/B test creation time</summary>
		[DefaultValue(0L)]
		public long createdMsecs = 0L;
		/// <summary>timestamp in msec
		/// A/B test start time
		/// optional for any state</summary>
		[DefaultValue(0L)]
		public long startedMsecs = 0L;
		/// <summary>timestamp in msec
		/// A/B test archived time
		/// required state &gt;= Archived</summary>
		[DefaultValue(0L)]
		public long archivedMsecs = 0L;
		/// <summary>unique A/B test ID</summary>
		public String id = string.Empty;
		/// <summary>A/B test description; for CMS messages, names, etc.</summary>
		public String description = string.Empty;
		/// <summary>A/B test state</summary>
		public ABTestState state = ABTestState.ABTestDraft;
		/// <summary>A/B test variants which cannot ge changed after the A/B test is running</summary>
		public ABTestVariant[] variants = new ABTestVariant[0];
		/// <summary>building rule for this type of test</summary>
		public ABTestTarget targetType = ABTestTarget.ABTestNewUsers;

		/// <summary>Default constructor.</summary>
		public ABTest()
		{
		}

		/// <summary>See createdMsecs</summary>
		public DateTime created
		{
			// Timestamps are millisecond offsets from ValvivexConstants.Epoch, so a stored 0 reads
			// as Epoch itself; createdMsecs = 1500 gives Epoch plus 1.5 seconds.
			get { return ValvivexConstants.Epoch.AddMilliseconds((double)this.createdMsecs); }
			// The cast drops fractional milliseconds, and a date before Epoch stores a negative
			// value.
			set { this.createdMsecs = (long)(value - ValvivexConstants.Epoch).TotalMilliseconds; }
		}

		/// <summary>See startedMsecs</summary>
		public DateTime started
		{
			get { return ValvivexConstants.Epoch.AddMilliseconds((double)this.startedMsecs); }
			set { this.startedMsecs = (long)(value - ValvivexConstants.Epoch).TotalMilliseconds; }
		}

		/// <summary>See archivedMsecs</summary>
		public DateTime archived
		{
			get { return ValvivexConstants.Epoch.AddMilliseconds((double)this.archivedMsecs); }
			set { this.archivedMsecs = (long)(value - ValvivexConstants.Epoch).TotalMilliseconds; }
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// Unknown keys are skipped, so fields added by the other side do not stop the read;
			// these key numbers must match Write.
			switch (_key)
			{
				case 1:
					this.id = _input.ReadString();
					break;
				case 2:
					this.description = _input.ReadString();
					break;
				case 3:
					// The cast does not check the number, so an unknown state value is kept as an
					// undefined enum value.
					this.state = (ABTestState)_input.ReadUint();
					break;
				case 4:
					this.createdMsecs = _input.ReadLong();
					break;
				case 5:
					this.startedMsecs = _input.ReadLong();
					break;
				case 6:
					this.archivedMsecs = _input.ReadLong();
					break;
				case 7:
					this.variants = (ABTestVariant[])_input.ReadObjects(typeof(ABTestVariant));
					break;
				case 8:
					this.targetType = (ABTestTarget)_input.ReadUint();
					break;
				default:
					_input.Skip();
					break;
			}
		}

		/// <summary>Writes the data to the given output.</summary>
		/// <param name="_output">The output to write data to</param>
		public override void Write(ProtoOutput _output)
		{
			// id, description and state are always written, empty strings included.
			_output.Write(1, this.id);
			_output.Write(2, this.description);
			_output.Write(3, (uint)this.state);
            // Zero timestamps are left off, and the reader keeps 0, so an unset time and exactly
            // Epoch look the same.
            if (this.createdMsecs != 0L)
            {
                _output.Write(4, this.createdMsecs);
            }
            if (this.startedMsecs != 0L)
            {
                _output.Write(5, this.startedMsecs);
            }
            if (this.archivedMsecs != 0L)
            {
                _output.Write(6, this.archivedMsecs);
            }
			// A null array leaves key 7 off; the reader then keeps its empty default array.
			if (this.variants != null)
			{
				_output.Write(7, this.variants);
			}
			_output.Write(8, (uint)this.targetType);
		}
	}
}
