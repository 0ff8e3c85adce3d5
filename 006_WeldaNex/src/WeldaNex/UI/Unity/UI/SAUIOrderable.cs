/*
 * Exposes an integer UI sort order that implementing types must provide.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace pelvotro.unityui {
	public interface SAUIOrderable {
		int UISortOrder { get; }
	}
}
