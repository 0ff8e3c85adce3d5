/*
 * Base for items that belong to a ValvivexRoot, the registry through which they reach their
 * databases. Constructors attach either the given root or the shared DefaultRoot, Read takes the
 * root from the input being parsed, and GetDb resolves a database through that root. The protected
 * helpers let subclasses compare referenced objects with their stored ids.
 */
using System;
using JsonFx.Json;
using System.Linq;

namespace valvivex {
public abstract class ValvivexItem : ProtoItem {
	
	/// <summary>
	/// Every item constructed without a root shares this one registry, so all their lookups go to
	/// it.
	/// </summary>
	public static ValvivexRoot DefaultRoot = new ValvivexRoot();

	protected ValvivexRoot _root;
    [JsonIgnore]
	public ValvivexRoot Root {
		get { return _root; }
	}

	public ValvivexItem() {
		SetRoot(DefaultRoot);
	}	
	public ValvivexItem(ValvivexRoot root) {
		SetRoot(root ?? DefaultRoot);
	}
	
	public override void Read(ProtoInput input) {
		// The root is set before any fields are read, so lookups made during ReadKey already see
		// it.
		_root = input.Root;
		base.Read (input);
	}
	
	public T GetDb<T>() where T:ValvivexDatabase {
		// Throws rather than returning null, both when the root lacks the database and when no
		// root is set.
		if(_root != null) {
			var db = _root.GetDb<T>();
			if(db == null) {
				throw new NoTableException("Database '" + typeof(T) + "' not found in ValvivexRoot["+_root.GetHashCode()+"], ensure database is registered to root for "+this); 
			}
			return db as T;
		} else {
			throw new NoTableException("Database '" + typeof(T) + "' not found as ValvivexRoot is not set, ensure root is set and database is registered to root for "+this);
		}
	}
	
	protected bool _IsPropertyDirty(object obj, string id) {
		// True when the object is missing while an id is set; an empty string id counts as no id.
		return obj == null && !String.IsNullOrEmpty (id);
	}
	protected bool _IsPropertyDirty(object obj, uint? id) {
		return obj == null && id != null;
	}
	protected bool _IsPropertyDirty(object obj, int? id) {
		return obj == null && id != null;
	}
	
	protected string[] _GetListIds<T>(T[] objs, Func<T,string> getId) {
		if(objs == null)
			return new string[0];
		string[] _ids = new string[objs.Length];
		for(int i = 0, n=objs.Length; i < n; i++) {
			var o = objs[i];
			// Null entries become "" so the ids stay aligned with their array positions.
			_ids[i] = o == null ? "" : getId(objs[i]);
		}
		return _ids;
	}

    protected TKey[] _GetListIds<TValue, TKey>(TValue[] objs, Func<TValue, TKey> getId)
        where TKey:struct {

        if(objs == null)
            return new TKey[0];
        // Unlike the string overload, this drops null entries, so the result can be shorter than
        // objs.
        return objs.Where(c => c != null).Select(getId).ToArray();
    }

	public virtual ValvivexItem SetRoot(ValvivexRoot root) {
		// A null root is ignored and the current one is kept.
		if(root != null) _root = root;
		return this;
	}

	public override ProtoItem DeepCopy() {
		// Unlike the base version, the copy keeps this item's root.
		return ProtoInput.FromBytes (ToBytes(128), GetType(), _root);
	}
	
	
}

public class NoTableException: Exception {
	
	public NoTableException(string str) : base(str) { }
	
}
}
