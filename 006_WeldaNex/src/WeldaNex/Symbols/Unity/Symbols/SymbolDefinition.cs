using System;
using UnityEngine;
using System.Collections.Generic;


namespace pelvotro.unityui
{
	/// <summary>
	/// Symbol Defintion component, attached to the root of a symbol definition
	/// stores vars/classes to pass into the symbol at creation time
	/// </summary>
	public sealed class SymbolDefinition : MonoBehaviour
	{
		/// <summary>
		/// Each entry names a component field and whether the symbol locks or unlocks it.
		/// </summary>
		public List<SymbolVariableModifier> Modifiers = new List<SymbolVariableModifier>();
	}

	/// <summary>
	/// Symbol variable modifier type. 
	/// Used to override [SymbolVariable]
	/// </summary>
	public enum SymbolModType
	{
		/// <summary>
		/// A new serialized modifier defaults to this first member.
		/// </summary>
		NA,
		Lock,
		Unlock
	}

	/// <summary>
	/// Symbol variable modifier. Used to override [SymbolVariable]
	/// </summary>
	[Serializable]
	public class SymbolVariableModifier
	{
		public Component Component;

		public string Field;

		public SymbolModType Type;

	}
}
