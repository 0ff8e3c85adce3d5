using System;
using Pangolin.Model;
using valvivex;
using valvivex.Data;
using UnityEngine;

/* Dynamic Client and Version Data
*/

public static class FastlaneBakedConfigRoot
{
	public static ValvivexRoot BakedRoot = new valvivex.ValvivexRoot();
}
