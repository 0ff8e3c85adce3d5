/*
 * A registry that maps each database's exact runtime type to one instance, with an optional
 * callback that can register a missing database on demand.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace valvivex {

public class ValvivexRoot {
	
	/// <summary>
	/// Raised by each construction, including the ones for DefaultRoot and for every new
	/// ValvivexDatabase.
	/// </summary>
	public static event Action<ValvivexRoot> CreatedInstance;

	readonly protected ListDictionary tablesByType = new ListDictionary();
	public Action< Type > LazyLoadCallback;

	public ValvivexRoot() {
		if(CreatedInstance != null)
			CreatedInstance(this);
	}
	
	public void Register(ValvivexDatabase table, bool replaceExisting = true) {
		if (table == null)
			return;
		var type = table.GetType ();
		// A second instance of the same type is accepted only when replacing is allowed;
		// re-registering the same instance always succeeds.
		if (replaceExisting || !tablesByType.Contains (type) || tablesByType [type] == table) {
			tablesByType[type] = table;
		} else {
			throw new Exception("Another instance of database "+table.GetType().FullName+" already register in root (You must Unregister first)");
		}
	}
	
	public void Unregister<T>() {
		Unregister ( typeof(T) );
	}
	public void Unregister(Type t) {
		tablesByType.Remove(t);
	}
	
	public ValvivexDatabase GetDb<T>() {
		return GetDb ( typeof(T) );
	}
	public ValvivexDatabase GetDb( Type t ) {
		// Keys are exact types, so a database registered as a subclass is not found under its base
		// type.
		if(tablesByType.Contains(t)) {
			return (ValvivexDatabase)tablesByType[t];
		} else {
			if(LazyLoadCallback != null) {
				// The callback is expected to register the type; if it does not, the lookup still
				// returns null.
				LazyLoadCallback( t );
				if(tablesByType.Contains(t)) {
					return (ValvivexDatabase)tablesByType[t];
				}
			}
		}
		return null;
	}
	
}
}
