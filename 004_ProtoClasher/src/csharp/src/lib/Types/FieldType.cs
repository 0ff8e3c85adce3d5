/*
 * Enumerates kinds of field value; Double is zero and each later member counts up by one.
 */
using System;

namespace valvivex {
public enum FieldType
{
		Double = 0,
		Float,
		Int64,
		Int32, 
		Sint64,
		Sint32, 
		Uint64,
		Uint32, 
		Boolean, 
		String, 
		Reference,
		Bytes, 
		Colour,
		Embedded,
		Enumeration,
		ExtensionDictionary,
		Formula,
		ForeignRoot,
		Duration,
		DateTime
	}
}
