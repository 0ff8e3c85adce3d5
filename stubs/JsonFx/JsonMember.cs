// Stand-in for JsonFx: which members of a type the JSON writer and reader see (public instance fields and
// readable non-indexed properties, not [JsonIgnore]), with their [DefaultValue].
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace JsonFx.Json
{
	internal sealed class JsonMember
	{
		public string Name;
		public Type Type;
		public FieldInfo Field;
		public PropertyInfo Property;
		public DefaultValueAttribute Default;

		public bool CanSet {
			get { return Field != null ? !Field.IsInitOnly : Property.GetSetMethod() != null; }
		}

		public object Get(object target) {
			return Field != null ? Field.GetValue(target) : Property.GetValue(target, null);
		}

		public void Set(object target, object value) {
			if (Field != null) Field.SetValue(target, value);
			else Property.SetValue(target, value, null);
		}

		public bool IsDefault(object value) {
			if (Default == null) return false;
			object d = Default.Value;
			if (Equals(d, value)) return true;
			if (d == null || value == null) return false;
			try {
				if (value is Enum) return Equals(Enum.ToObject(value.GetType(), d), value);
				if (value is IConvertible && d is IConvertible && !(d is string))
					return Equals(Convert.ChangeType(d, value.GetType(), CultureInfo.InvariantCulture), value);
			} catch (Exception) {
			}
			return false;
		}

		static readonly ConcurrentDictionary<Type, JsonMember[]> cache = new ConcurrentDictionary<Type, JsonMember[]>();

		public static JsonMember[] Of(Type type) {
			return cache.GetOrAdd(type, Find);
		}

		/// <summary>
		/// Members are named only by their C# names here, while JsonFx itself also reads [JsonName]
		/// to give a member another name in the JSON; this stub ignores that attribute.
		/// </summary>
		static JsonMember[] Find(Type type) {
			var list = new List<JsonMember>();
			var names = new HashSet<string>();
			foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				if (!Attribute.IsDefined(f, typeof(JsonIgnoreAttribute), true) && names.Add(f.Name))
					list.Add(new JsonMember { Name = f.Name, Type = f.FieldType, Field = f, Default = (DefaultValueAttribute)Attribute.GetCustomAttribute(f, typeof(DefaultValueAttribute), true) });
			}
			foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
				if (p.GetGetMethod() == null || p.GetIndexParameters().Length > 0 || Attribute.IsDefined(p, typeof(JsonIgnoreAttribute), true))
					continue;
				if (names.Add(p.Name))
					list.Add(new JsonMember { Name = p.Name, Type = p.PropertyType, Property = p, Default = (DefaultValueAttribute)Attribute.GetCustomAttribute(p, typeof(DefaultValueAttribute), true) });
			}
			return list.ToArray();
		}
	}
}
