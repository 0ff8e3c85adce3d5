// Stand-in for JsonFx (JsonFx.Json.JsonIgnoreAttribute): marks a member the JSON writer and reader skip.
using System;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class JsonIgnoreAttribute : Attribute
	{
	}
}
