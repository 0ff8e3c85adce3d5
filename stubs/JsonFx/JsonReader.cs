// Stand-in for JsonFx (JsonFx.Json.JsonReader): Newtonsoft.Json parses the text; the values are then built by
// JsonFx's rules: objects without a type become Dictionary<string,object>, arrays become arrays of their
// items' common type, a type hint picks the concrete class, typed objects are filled field by field.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		readonly string input;
		readonly JsonReaderSettings settings;

		public JsonReader(string input) : this(input, null) {
		}

		public JsonReader(string input, JsonReaderSettings settings) {
			this.input = input;
			this.settings = settings ?? new JsonReaderSettings();
		}

		public static object Deserialize(string value) {
			return new JsonReader(value).Deserialize();
		}

		public static T Deserialize<T>(string value) {
			return new JsonReader(value).Deserialize<T>();
		}

		public object Deserialize() {
			return Deserialize((Type)null);
		}

		/// <summary>Reads the value as the given type; null reads it untyped, as its type hint says.</summary>
		public object Deserialize(Type type) {
			if (input == null) throw new ArgumentNullException("input");
			using (var r = new NJ.JsonTextReader(new StringReader(input))) {
				r.DateParseHandling = NJ.DateParseHandling.None;
				r.FloatParseHandling = NJ.FloatParseHandling.Double;
				// Bad JSON throws Newtonsoft.Json's JsonReaderException here, and an object with
				// no usable type hint throws its JsonSerializationException. JsonFx's own reader
				// throws its JsonDeserializationException instead, so code that catches the JsonFx
				// exception types won't catch these.
				var token = JToken.ReadFrom(r);
				while (r.Read()) {
					if (r.TokenType != NJ.JsonToken.Comment) throw new NJ.JsonReaderException("Unexpected content after the JSON value, line " + r.LineNumber + " position " + r.LinePosition);
				}
				return Read(token, type ?? typeof(object));
			}
		}

		public T Deserialize<T>() {
			var value = Deserialize(typeof(T));
			return value == null ? default(T) : (T)value;
		}

		object Read(JToken token, Type type) {
			if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined) {
				return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
			}
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (token is JObject) return ReadObject((JObject)token, type);
			if (token is JArray) return ReadArray((JArray)token, type);
			var v = (JValue)token;
			if (type == typeof(object)) return Plain(v);
			if (type.IsEnum && v.Type == JTokenType.String) return Enum.Parse(type, (string)v.Value, true);
			return v.ToObject(type);
		}

		static object Plain(JValue v) {
			if (v.Type == JTokenType.Integer) {
				if (v.Value is long) {
					long l = (long)v.Value;
					return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
				}
				return Convert.ToDouble(v.Value, CultureInfo.InvariantCulture);
			}
			return v.Value;
		}

		object ReadObject(JObject obj, Type type) {
			var hinted = HintedType(obj);
			if (hinted != null && type.IsAssignableFrom(hinted)) type = hinted;
			if (type == typeof(object) || typeof(IDictionary).IsAssignableFrom(type) || GenericArgs(type, typeof(IDictionary<,>)) != null)
				return ReadDictionary(obj, type);
			if (type.IsAbstract || type.IsInterface) throw new NJ.JsonSerializationException("Cannot create " + type + ": the JSON object has no type hint naming a concrete class");
			var result = Activator.CreateInstance(type, true);
			var members = JsonMember.Of(type);
			foreach (var p in obj.Properties()) {
				var m = members.FirstOrDefault(x => x.Name == p.Name) ?? members.FirstOrDefault(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase));
				if (m != null && m.CanSet) m.Set(result, Read(p.Value, m.Type));
			}
			return result;
		}

		object ReadDictionary(JObject obj, Type type) {
			var args = GenericArgs(type, typeof(IDictionary<,>)) ?? new[] { typeof(string), typeof(object) };
			if (type == typeof(object) || type.IsInterface || type.IsAbstract) type = typeof(Dictionary<,>).MakeGenericType(args);
			var dict = Activator.CreateInstance(type, true);
			var add = dict as IDictionary;
			var addMethod = add == null ? type.GetMethod("Add", args) : null;
			foreach (var p in obj.Properties()) {
				object key = p.Name;
				if (args[0].IsEnum) key = Enum.Parse(args[0], p.Name, true);
				else if (args[0] != typeof(string) && args[0] != typeof(object)) key = Convert.ChangeType(p.Name, args[0], CultureInfo.InvariantCulture);
				var value = Read(p.Value, args[1]);
				if (add != null) add[key] = value;
				else addMethod.Invoke(dict, new[] { key, value });
			}
			return dict;
		}

		object ReadArray(JArray array, Type type) {
			if (type == typeof(object) || type == typeof(Array)) {
				var items = array.Select(t => Read(t, typeof(object))).ToArray();
				return ToArray(items, CommonType(items));
			}
			if (type.IsArray) return ToArray(array.Select(t => Read(t, type.GetElementType())).ToArray(), type.GetElementType());
			var element = (GenericArgs(type, typeof(IEnumerable<>)) ?? new[] { typeof(object) })[0];
			var values = array.Select(t => Read(t, element)).ToArray();
			if (type.IsInterface || type.IsAbstract) {
				var listType = typeof(List<>).MakeGenericType(element);
				if (!type.IsAssignableFrom(listType)) return ToArray(values, element);
				type = listType;
			}
			var list = Activator.CreateInstance(type, true);
			var addMethod = list is IList ? null : type.GetMethod("Add", new[] { element });
			foreach (var v in values) {
				if (addMethod == null) ((IList)list).Add(v);
				else addMethod.Invoke(list, new[] { v });
			}
			return list;
		}

		static Array ToArray(object[] items, Type element) {
			var result = Array.CreateInstance(element, items.Length);
			for (int i = 0; i < items.Length; i++) result.SetValue(items[i], i);
			return result;
		}

		/// <summary>The one type all items share (nulls allowed for classes), else object.</summary>
		static Type CommonType(object[] items) {
			Type common = null;
			bool hasNull = false;
			foreach (var item in items) {
				if (item == null) { hasNull = true; continue; }
				if (common == null) common = item.GetType();
				else if (common != item.GetType()) return typeof(object);
			}
			if (common == null || (hasNull && common.IsValueType)) return typeof(object);
			return common;
		}

		static Type[] GenericArgs(Type type, Type generic) {
			if (type.IsGenericType && type.GetGenericTypeDefinition() == generic) return type.GetGenericArguments();
			var found = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == generic);
			return found == null ? null : found.GetGenericArguments();
		}

		Type HintedType(JObject obj) {
			if (settings.TypeHintName == null) return null;
			var hint = obj[settings.TypeHintName] as JValue;
			if (hint == null || hint.Type != JTokenType.String) return null;
			return ResolveType((string)hint.Value, settings.TypeHintAssembly);
		}

		static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();

		/// <summary>Finds "Full.Name[, Assembly]" in the preferred assembly, then the one named, then any loaded one.</summary>
		static Type ResolveType(string hint, string preferredAssembly) {
			return types.GetOrAdd(preferredAssembly + "|" + hint, _ => {
				string name = hint, assemblyName = null;
				int depth = 0;
				for (int i = 0; i < hint.Length; i++) {
					if (hint[i] == '[') depth++;
					else if (hint[i] == ']') depth--;
					else if (hint[i] == ',' && depth == 0) {
						name = hint.Substring(0, i).Trim();
						assemblyName = hint.Substring(i + 1).Trim();
						break;
					}
				}
				var assemblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (var asm in new[] { preferredAssembly, assemblyName }) {
					if (string.IsNullOrEmpty(asm)) continue;
					var assembly = assemblies.FirstOrDefault(a => a.GetName().Name == asm);
					if (assembly == null) {
						try { assembly = Assembly.Load(new AssemblyName(asm)); } catch (Exception) { }
					}
					var t = assembly == null ? null : assembly.GetType(name);
					if (t != null) return t;
				}
				return Type.GetType(name) ?? assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
			});
		}
	}
}
