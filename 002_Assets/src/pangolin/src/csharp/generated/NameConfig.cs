/*
 * Holds the limits and lists used for names: minimum and maximum character counts,
 * equivalent-character strings and WordSanitizations entries, serialized under keys 1 to 4.
 */
namespace pelvotro.pangolin.config {
	using System.ComponentModel;
	using JsonFx.Json;
	using valvivex;

	public class NameConfig : valvivex.ValvivexItem {
		//
		// Public Fields (properties backed by storage fields)
		//
		[DefaultValue(3)]
		public int MinimumCharacters = 3;
		[DefaultValue(12)]
		public int MaximumCharacters = 12;
		public string[] EquivalentCharacters = new string[0];
		
		public WordSanitizations[] BadWords = new WordSanitizations[0];
		public NameConfig() {
		}
		public NameConfig(valvivex.ValvivexRoot root) : base(root) {
		}
		//
		// Protected Methods
		//
		protected override void ReadKey(int _key, valvivex.ProtoInput _input) {
			switch (_key) {
			case 1:
				// The two counts use ReadIntZ here and WriteZ in Write; the Z variants must stay
				// paired on both sides.
				this.MinimumCharacters = _input.ReadIntZ();
				break;
			case 2:
				this.MaximumCharacters = _input.ReadIntZ();
				break;
			case 3:
				this.EquivalentCharacters = _input.ReadStrings();
				break;
			case 4:
				this.BadWords = (WordSanitizations[])_input.ReadObjects(typeof(WordSanitizations));
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(valvivex.ProtoOutput _output) {
			// Counts equal to the defaults 3 and 12 are omitted; reading into a new object
			// restores them from the initializers.
			if (this.MinimumCharacters != 3) {
				_output.WriteZ(1, this.MinimumCharacters);
			}
			if (this.MaximumCharacters != 12) {
				_output.WriteZ(2, this.MaximumCharacters);
			}
			// No null or empty guard here: EquivalentCharacters is always passed to Write, unlike
			// BadWords below.
			_output.Write(3, this.EquivalentCharacters);
			
			if (this.BadWords != null) {
				_output.Write(4, (valvivex.ProtoItem[])this.BadWords);
			}
		}
	}
}
