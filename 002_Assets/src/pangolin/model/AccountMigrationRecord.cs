/*
 * Records an account migration stored in the profile: how the login was made, when (in Unix
 * milliseconds), and from which clide. The record is read and written as proto fields 1 to 3.
 * Write leaves out any field still at its default, so a default record writes nothing.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using pelvotro.rpc.userservice;
using valvivex;

namespace pelvotro.pangolin.model {
	/// <summary>A move of this account's login from another account (clide), kept in the profile.</summary>
	public class AccountMigrationRecord : ProtoItem {
		[DefaultValue(LoginBy.UNKNOWN)] public LoginBy loginBy = LoginBy.UNKNOWN;
		/// <summary>
		/// Kept as milliseconds because that is what is serialized; the timestamp property converts
		/// it.
		/// </summary>
		[DefaultValue(0L)] public long timestampMsecs = 0L;
		[DefaultValue("")] public string fromClide = "";

		public AccountMigrationRecord() {}

		/// <summary>
		/// JsonIgnore keeps this DateTime view out of JSON, so only timestampMsecs is stored there.
		/// </summary>
		[JsonIgnore]
		public DateTime timestamp {
			get { return DateUtils.UnixMsToDateTime(timestampMsecs); }
			set { timestampMsecs = DateUtils.DateTimeToUnixMs(value); }
		}

		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				// An int that matches no LoginBy value is still stored as cast.
				this.loginBy = (LoginBy)_input.ReadInt();
				break;
			case 2:
				this.timestampMsecs = _input.ReadLong();
				break;
			case 3:
				this.fromClide = _input.ReadString();
				break;
			default:
				// Unknown keys are skipped, so records with extra fields still read.
				_input.Skip();
				break;
			}
		}

		public override void Write(ProtoOutput _output) {
			// Each field is written only if it differs from its DefaultValue. A null or empty
			// fromClide both read back as the empty default.
			if (this.loginBy != LoginBy.UNKNOWN) _output.Write(1, (int)this.loginBy);
			if (this.timestampMsecs != 0L) _output.Write(2, this.timestampMsecs);
			if (!String.IsNullOrEmpty(this.fromClide)) _output.Write(3, this.fromClide);
		}
	}
}
