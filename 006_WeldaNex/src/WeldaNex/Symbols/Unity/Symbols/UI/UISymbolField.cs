using System;

namespace pelvotro.unityui
{
	/// <summary>
	/// UISYmbol variable: Field variant
	/// Sets correct symbol attribute targets for a UISymbol field
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class UISymbolField : SymbolVariable
	{
	}

	/// <summary>
	/// UISymbol variable: Property variant
	/// Sets correct symbol attribute targets for a UISymbol property
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class UISymbolProperty : SymbolVariable
	{
	}
}
