/*
 * Holds a serialized field path together with one or more values and a tag saying which type those
 * values are, for use as a Unity property attribute. Each constructor overload picks the tag from
 * its argument types and boxes the values into one object array. The enum overload also records
 * whether the given enum type carries FlagsAttribute.
 */
using System;
using UnityEngine;

public class ValueContextAttribute : PropertyAttribute
{
	public string Path;
	public Types Type;
	public object[] Values;
	public bool EnumFlags;

	public ValueContextAttribute(string path, bool value)
	{
		Path = path;
		Type = Types.Boolean;
		Values = new object[] { value };
	}

	public ValueContextAttribute(string path, params int[] intValues)
	{
		Path = path;
		Type = Types.Int;
		Values = Array.ConvertAll<int, object>(intValues, value => value);
	}

	public ValueContextAttribute(string path, params string[] stringValues)
	{
		Path = path;
		Type = Types.String;
		Values = Array.ConvertAll<string, object>(stringValues, value => value);
	}

	public ValueContextAttribute(string path, params float[] floatValues)
	{
		Path = path;
		Type = Types.Float;
		Values = Array.ConvertAll<float, object>(floatValues, value => value);
	}

	public ValueContextAttribute(string path, System.Type enumType, params object[] enumValues)
	{
		Path = path;
		Type = Types.Enum;
		Values = enumValues;
		EnumFlags = enumType.GetCustomAttributes(typeof(FlagsAttribute), true).Length != 0;
	}

	public enum Types
	{
		String = 0,
		Int = 1,
		Boolean = 2,
		Float = 3,
		Enum = 4,
	}
}
