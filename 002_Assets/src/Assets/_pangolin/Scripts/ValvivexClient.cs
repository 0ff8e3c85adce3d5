using System;
using valvivex;
using UnityEngine;

/* Dynamic Client and Version Data
*/

public static class FastlaneBakedConfigRoot
{
	/// <summary>
	/// Created once when the type is initialised. Every caller shares this same root.
	/// </summary>
	public static ValvivexRoot BakedRoot = new valvivex.ValvivexRoot();
}
