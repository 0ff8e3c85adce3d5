// Stand-in for JsonFx (JsonFx.Json.JsonWriter): walks the object graph by JsonFx's rules (public fields and
// readable properties, [JsonIgnore] skipped, enums as names, type hints, [DefaultValue] skipping) and hands the
// JSON text itself to Newtonsoft.Json's writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonWriter : IDisposable
	{
		const int MaxDepth = 100;

		readonly TextWriter output;
		readonly JsonWriterSettings settings;

		public JsonWriter(TextWriter output) : this(output, null) {
		}

		public JsonWriter(TextWriter output, JsonWriterSettings settings) {
			this.output = output;
			this.settings = settings ?? new JsonWriterSettings();
		}

		public static string Serialize(object value) {
			return Serialize(value, null);
		}

		public static string Serialize(object value, JsonWriterSettings settings) {
			var sw = new StringWriter(CultureInfo.InvariantCulture);
			using (var writer = new JsonWriter(sw, settings)) {
				writer.Write(value);
			}
			return sw.ToString();
		}

		public void Write(object value) {
			var w = new NJ.JsonTextWriter(output) { CloseOutput = false };
			if (settings.PrettyPrint) {
				w.Formatting = NJ.Formatting.Indented;
				w.IndentChar = '\t';
				w.Indentation = 1;
			}
			WriteValue(w, value, 0);
			w.Flush();
			if (settings.PrettyPrint && settings.PrettyMergeable) output.WriteLine();
		}

		public void Dispose() {
			output.Flush();
		}

		void WriteValue(NJ.JsonWriter w, object value, int depth) {
			if (depth > MaxDepth) throw new InvalidOperationException("JSON nesting deeper than " + MaxDepth + ", the object graph may have a cycle");
			if (value == null || value is DBNull) {
				w.WriteNull();
			} else if (value is Enum) {
				w.WriteValue(value.ToString());
			} else if (value is string || value is IConvertible || value is Guid || value is TimeSpan || value is DateTimeOffset || value is Uri) {
				w.WriteValue(value);
			} else if (value is IDictionary) {
				var dict = (IDictionary)value;
				var keys = dict.Keys.Cast<object>().Select(k => new KeyValuePair<string, object>(Convert.ToString(k, CultureInfo.InvariantCulture), k));
				if (settings.SortMembers) keys = keys.OrderBy(k => k.Key, StringComparer.Ordinal);
				w.WriteStartObject();
				foreach (var k in keys) {
					w.WritePropertyName(k.Key);
					WriteValue(w, dict[k.Value], depth + 1);
				}
				w.WriteEndObject();
			} else if (value is IEnumerable) {
				w.WriteStartArray();
				foreach (var item in (IEnumerable)value) WriteValue(w, item, depth + 1);
				w.WriteEndArray();
			} else {
				WriteObject(w, value, depth);
			}
		}

		void WriteObject(NJ.JsonWriter w, object value, int depth) {
			var type = value.GetType();
			w.WriteStartObject();
			if (settings.TypeHintName != null && (settings.TypeHintPredicate == null || settings.TypeHintPredicate(type))) {
				w.WritePropertyName(settings.TypeHintName);
				w.WriteValue(type.FullName + ", " + (settings.TypeHintAssembly ?? type.Assembly.GetName().Name));
			}
			IEnumerable<JsonMember> members = JsonMember.Of(type);
			if (settings.SortMembers) members = members.OrderBy(m => m.Name, StringComparer.Ordinal);
			foreach (var m in members) {
				var v = m.Get(value);
				if (!settings.PrintDefaults && m.IsDefault(v)) continue;
				w.WritePropertyName(m.Name);
				WriteValue(w, v, depth + 1);
			}
			w.WriteEndObject();
		}
	}
}
