// Stand-in for JsonFx (JsonFx.Json.JsonWriterSettings / JsonReaderSettings, with the type-hint assembly and
// predicate, PrettyMergeable, SortMembers and PrintDefaults of the fork the project uses).
using System;

namespace JsonFx.Json
{
	public class JsonWriterSettings
	{
		/// <summary>Member name holding the type hint; no hints are written while null.</summary>
		public string TypeHintName { get; set; }
		/// <summary>Objects whose type passes get a type hint; every object does while null.</summary>
		public Func<Type, bool> TypeHintPredicate { get; set; }
		/// <summary>Assembly name written in type hints in place of the type's own assembly.</summary>
		public string TypeHintAssembly { get; set; }
		public bool PrettyPrint { get; set; }
		/// <summary>Pretty output that ends with a line break, so files diff and merge cleanly.</summary>
		public bool PrettyMergeable { get; set; }
		/// <summary>Members and dictionary keys written in ordinal name order.</summary>
		public bool SortMembers { get; set; }
		/// <summary>When false, members whose value equals their [DefaultValue] are left out.</summary>
		public bool PrintDefaults { get; set; } = true;
	}

	public class JsonReaderSettings
	{
		/// <summary>Member name holding the type hint; hints are not read while null.</summary>
		public string TypeHintName { get; set; }
		/// <summary>Assembly searched first for a hinted type, whatever assembly the hint names.</summary>
		public string TypeHintAssembly { get; set; }
	}
}
