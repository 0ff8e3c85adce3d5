using System;
using UnityEngine;

namespace pelvotro.unityui
{
	/// <summary>
	/// Interface to symbol live updatability
	/// </summary>
	[Obsolete]
	public interface UISymbolLiveUpdatable  {
		/// <summary>
		/// Raises the symbol updated event.
		/// </summary>
		[Obsolete("NO LONGER SUPPORTED, use SymbolPrePostSpawnable instead.")]
		void OnSymbolUpdated();
	}


}
