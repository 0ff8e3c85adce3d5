/*
 * Wraps JsonFx serialization with a fixed "_type" hint property. Hints are written only for types
 * assignable to DerivedValvivexItem, and on reading, such types are deserialized untyped so the
 * hint chooses the concrete class. The default reader and writer settings are created once and
 * then shared by every call.
 */
using JsonFx.Json;

namespace valvivex {
public static class ValvivexJson {
	
	public const string TypeHintName = "_type";
    public static string TypeHintAssembly { get {
            return "Assembly-CSharp";
        } }
	
	private static JsonWriterSettings _defaultWriterSettings;
	private static JsonReaderSettings _defaultReaderSettings;
	
	public static readonly System.Type DerivedValvivexType = typeof(DerivedValvivexItem);
	
	static JsonWriterSettings DefaultWriterSettings { get {
			// Created on first use and reused afterwards.
			if(_defaultWriterSettings == null) {
				_defaultWriterSettings = new JsonWriterSettings {
					TypeHintName = TypeHintName,
					TypeHintPredicate = TypeHintPredicate,
					TypeHintAssembly = TypeHintAssembly
				};
			}
			return _defaultWriterSettings;
		} }
	
	static JsonReaderSettings DefaultReaderSettings { get {
			if(_defaultReaderSettings == null) {
				_defaultReaderSettings = new JsonReaderSettings {
					TypeHintName = TypeHintName,
					TypeHintAssembly = TypeHintAssembly
				};
			}
			return _defaultReaderSettings;
		} }

    public static bool TypeHintPredicate(System.Type t) {
        return DerivedValvivexType.IsAssignableFrom(t);
    }

	public static string Serialize (object obj, JsonWriterSettings settings = null) {
		if(settings == null)
			settings = DefaultWriterSettings;
		else {
			// A caller's settings object is changed in place so its hint name, assembly and
			// predicate match the defaults.
			settings.TypeHintName = TypeHintName;
            settings.TypeHintAssembly = TypeHintAssembly;
            settings.TypeHintPredicate = TypeHintPredicate;
		}
		return JsonWriter.Serialize(obj, settings);
	}
	
	public static T Deserialize<T> (string str, bool resolveOneOfs = true) {
		var settings = DefaultReaderSettings;
		// The shared reader settings get T's assembly name on every call, so hints resolve types
		// in the assembly of the requested type.
		settings.TypeHintAssembly = typeof(T).Assembly.GetName().Name;
        if(resolveOneOfs && TypeHintPredicate(typeof(T))) {
            // Deserializing without a target type lets the "_type" hint pick the subclass, and the
            // result is then cast to T.
            return (T) new JsonReader(str, settings).Deserialize();
        } else {
            return new JsonReader(str, settings).Deserialize<T>();
        }
	}

    public static object Deserialize ( string str, System.Type t, bool resolveOneOfs = true )
    {
        var settings = DefaultReaderSettings;
        settings.TypeHintAssembly = t.Assembly.GetName().Name;

        // Passing null as the type has the same effect as the untyped branch in the generic
        // overload.
        return new JsonReader(str, settings).Deserialize(resolveOneOfs && TypeHintPredicate(t)? null : t);
    }

    public static object Copy ( object obj ) {
        var json = Serialize(obj);
        // The copy is a JSON round trip, so members marked JsonIgnore, such as Root, are not
        // carried over.
        return Deserialize(json, obj.GetType(), true);
    }



}
}
