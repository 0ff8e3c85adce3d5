namespace valvivex {
	/// <summary>
	/// Marks an item whose concrete subclass must survive a JSON round trip: ValvivexJson writes such items
	/// with a type hint and reads them back as that type.
	/// </summary>
	public interface DerivedValvivexItem {
	}
}
