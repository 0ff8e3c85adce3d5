/*
 * Holds the schema model that is read from JSON with JsonFx, plus the code that turns it into
 * strings for Scala templates. ValvivexConfig.Load reads a config file listing
 * ValvivexSchemaConfig entries. MessageElement keeps a message's own fields, database tables,
 * oneOf options and base-class links, and merges them into field lists on request.
 * ScalaMessageElement and ScalaFieldElement wrap a message or a field and work out Scala type
 * names, wire types, default values and builder code from it. Members marked JsonIgnore are
 * derived values and are not read from or written to JSON.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JsonFx.Json;

namespace valvivex {
	public class ValvivexConfig {
		public string hyperSchemaName;
		public string csDll;
		public ValvivexSchemaConfig[] schemas;
		/// <summary>
		/// Not read from JSON; Load sets it to the absolute directory of the config file, e.g.
		/// loading conf/v.json from /work gives /work/conf.
		/// </summary>
		[JsonIgnore]
		public string baseDir = "./";
		public string cacheDir = "superschema_cache";
		public string csPath = "codegen/csharp";
		public string protoPath = "codegen/proto";
		public string scalaPath = "codegen/scala";
		public string scalaResourcesPath = "codegen/resources";
		public string bakingPath = "baked";
		public string libs = "valvivex";

		/// <summary>
		/// Reads the whole file, deserializes it, then overwrites baseDir so it depends on where
		/// the file lives and not on anything in the JSON.
		/// </summary>
		public static ValvivexConfig Load(string path) {
			ValvivexConfig config = JsonReader.Deserialize<ValvivexConfig>(File.ReadAllText(path));
			config.baseDir = Path.GetDirectoryName(Path.GetFullPath(path));
			return config;
		}
	}

	public class ValvivexSchemaConfig {
		public string schemaPath;
		public string dataPath;
		public bool editable;
		public bool genScala = true;
		public bool genCS = true;

		/// <summary>
		/// File name of schemaPath without extension, e.g. "schemas/items.proto" gives "items".
		/// </summary>
		public string name {
			get { return Path.GetFileNameWithoutExtension(schemaPath); }
		}
	}

	/// <summary>
	/// Wraps one FieldElement and derives Scala template strings from it without changing it;
	/// reference lookups go through refInRoot, the matching database field in the root schema.
	/// </summary>
	public class ScalaFieldElement {
		private FieldElement fieldElement;

		public ScalaFieldElement(FieldElement fieldElement) {
			this.fieldElement = fieldElement;
		}

		[JsonIgnore]
		public string Name {
			get { return quoteReservedWord(ResolvedName); }
		}

		/// <summary>
		/// Adds suffixes by field kind: a reference "owner" becomes "ownerId" and a formula "cost"
		/// becomes "costRaw". OrThrowName and OrDefaultName build on this unquoted name.
		/// </summary>
		private string ResolvedName {
			get {
				string resolved = fieldElement.name;
				if (fieldElement.IsReference) {
					resolved += "Id";
				}
				if (fieldElement.isFormula) {
					resolved += "Raw";
				}
				return resolved;
			}
		}

		[JsonIgnore]
		public string ReferenceIndexProperty {
			get {
				FieldElement rootField = fieldElement.refInRoot;
				if (rootField == null) {
					Console.Out.WriteLine("Missing root field, type " + fieldElement.tableType.name + " is not registered in root");
					return "MissingFromRootDatabase" + fieldElement.tableType.name;
				}
				FieldElement primaryKey = rootField.tableMessage.GetPrimaryKey();
				IndexField index = rootField.indexes.FirstOrDefault(indexField => indexField.fields.Length == 1 && indexField.fields[0] == primaryKey.name);
				if (index == null) {
					Console.Out.WriteLine("Missing index property" + fieldElement.tableType.name + " has no index with " + primaryKey.name);
					return "MissingFromRootDatabase" + fieldElement.tableType.name;
				}
				return index.name;
			}
		}

		[JsonIgnore]
		public string ReferenceRoot {
			get {
				return (!fieldElement.isTableForeign ? string.Empty : fieldElement.refInRoot.schema.PackageName + ".") + fieldElement.refInRoot.schema.GetRootMessage().name;
			}
		}

		[JsonIgnore]
		public string ReferenceType {
			get { return qualifiedTable(); }
		}

		[JsonIgnore]
		public string ReferenceKeyType {
			get { return PrimaryKeyInRoot().scalaType; }
		}

		/// <summary>
		/// Follows refInRoot to the referenced table's primary key. A null refInRoot makes this
		/// throw NullReferenceException, unlike ReferenceIndexProperty, which checks for it.
		/// </summary>
		public ScalaFieldElement PrimaryKeyInRoot() {
			return fieldElement.refInRoot.tableMessage.GetPrimaryKey().Scala;
		}

		[JsonIgnore]
		public string ReferenceInstanceRoot {
			get { return Utils.LowerInitial(fieldElement.refInRoot.schema.GetRootMessage().name); }
		}

		[JsonIgnore]
		public string WireFieldType {
			get {
				switch (fieldElement.type) {
				case FieldType.Boolean:
					return "BOOL";
				case FieldType.DateTime:
					return "INT64";
				case FieldType.Duration:
					return "INT64";
				case FieldType.Enumeration:
					return "ENUM";
				case FieldType.Reference:
					return PrimaryKeyInRoot().WireFieldType;
				case FieldType.Embedded:
					return "MESSAGE";
				case FieldType.Colour:
				case FieldType.Formula:
					return "STRING";
				default:
					return fieldElement.type.ToString().ToUpper();
				}
			}
		}

		/// <summary>
		/// Plain table type name, or the message's interface name when the table message is
		/// polymorphic, e.g. "IShape" instead of "Shape".
		/// </summary>
		private string TypeName() {
			return fieldElement.tableMessage == null || !fieldElement.tableMessage.polymorphic ? fieldElement.tableType.name : fieldElement.tableMessage.Scala.InterfaceName;
		}

		[JsonIgnore]
		public string scalaType {
			get {
				switch (fieldElement.type) {
				case FieldType.Embedded:
				case FieldType.Enumeration:
					return qualifiedTable();
				case FieldType.ExtensionDictionary:
					return "StringKeyStringValuePair";
				case FieldType.Bytes:
					return "ByteString";
				case FieldType.String:
				case FieldType.Colour:
				case FieldType.Formula:
					return "String";
				case FieldType.Int32:
				case FieldType.Sint32:
				case FieldType.Uint32:
					return "Int";
				case FieldType.Int64:
				case FieldType.Sint64:
				case FieldType.Uint64:
					return "Long";
				case FieldType.Double:
					return "Double";
				case FieldType.Float:
					return "Float";
				case FieldType.Boolean:
					return "Boolean";
				case FieldType.Reference:
					return ReferenceKeyType;
				case FieldType.DateTime:
					return "Instant";
				case FieldType.Duration:
					return "Duration";
				default:
					return "UNKNOWN-" + fieldElement.type;
				}
			}
		}

		[JsonIgnore]
		public string BuilderType {
			get {
				if (fieldElement.IsRepeated) {
					return "scala.collection.mutable.ListBuffer[" + scalaType + "]";
				}
				if (fieldElement.IsOptional) {
					return "Option[" + scalaType + "]";
				}
				return scalaType;
			}
		}

		[JsonIgnore]
		public string TypeDefaultValue {
			get {
				if (fieldElement.IsRepeated) {
					return "Nil";
				}
				if (fieldElement.IsOptional) {
					return "None";
				}
				switch (fieldElement.type) {
				case FieldType.Double:
				case FieldType.Float:
				case FieldType.Int64:
				case FieldType.Int32:
				case FieldType.Sint64:
				case FieldType.Sint32:
				case FieldType.Uint64:
				case FieldType.Uint32:
					return "0";
				case FieldType.Boolean:
					return "false";
				case FieldType.Reference:
					return PrimaryKeyInRoot().TypeDefaultValue;
				default:
					return "null";
				}
			}
		}

		[JsonIgnore]
		public bool hasDefaultValue {
			get { return fieldElement.defaultValue != null || fieldElement.IsOptional || fieldElement.IsRepeated; }
		}

		/// <summary>
		/// Formats the schema default as Scala source. A Duration of 500 gives
		/// "Duration.ofMillis(500)", and as an optional it gives "Some(Duration.ofMillis(500))". A
		/// string abc gives "\"abc\"" and a float 1.5 gives "1.5f". A non-optional enum returns
		/// scalaType plus the raw name, which replaces the table-prefixed value built above. An
		/// optional with no default drops through to TypeDefaultValue and gives "None".
		/// </summary>
		[JsonIgnore]
		public object DefaultValue {
			get {
				if (fieldElement.IsRepeated) {
					return TypeDefaultValue;
				}
				object value = fieldElement.defaultValue;
				if (fieldElement.type == FieldType.Duration) {
					value = "Duration.ofMillis(" + value + ")";
				}
				if (fieldElement.type == FieldType.DateTime) {
					value = "Instant.ofEpochMilli(" + value + ")";
				}
				if (fieldElement.type == FieldType.String || fieldElement.type == FieldType.Formula || fieldElement.type == FieldType.Colour) {
					value = "\"" + value + "\"";
				}
				if (fieldElement.type == FieldType.Float) {
					value = value + "f";
				}
				if (fieldElement.type == FieldType.Enumeration) {
					value = fieldElement.table + "." + value;
				}
				if (fieldElement.type == FieldType.Reference && fieldElement.refInRoot.tableMessage.GetPrimaryKey().type == FieldType.String) {
					value = "\"" + value + "\"";
				}
				if (fieldElement.IsOptional && fieldElement.defaultValue != null) {
					return "Some(" + value + ")";
				}
				if (fieldElement.defaultValue != null && fieldElement.type == FieldType.Enumeration) {
					return scalaType + "." + fieldElement.defaultValue;
				}
				if (fieldElement.defaultValue == null) {
					return TypeDefaultValue;
				}
				return value;
			}
		}

		[JsonIgnore]
		public object BuilderValue {
			get {
				if (fieldElement.IsRepeated) {
					return "scala.collection.mutable.ListBuffer.empty[" + scalaType + "]";
				}
				if (fieldElement.IsOptional) {
					return "None";
				}
				return TypeDefaultValue;
			}
		}

		[JsonIgnore]
		public bool HasDescriptor {
			get { return fieldElement.type == FieldType.Embedded; }
		}

		[JsonIgnore]
		public string SerializerPrefix {
			get {
				switch (fieldElement.type) {
				case FieldType.Embedded:
				case FieldType.Enumeration:
					return qualifiedTable() + "." + TypeName();
				case FieldType.ExtensionDictionary:
					return "StringKeyValuePair.StringKeyValuePair";
				case FieldType.DateTime:
					return "INSTANT";
				case FieldType.Duration:
					return "DURATION";
				default:
					return WireFieldType;
				}
			}
		}

		/// <summary>
		/// "type" is the only word treated as reserved here.
		/// </summary>
		private bool IsReservedWord(string value) {
			return value == "type";
		}

		private string quoteReservedWord(string value) {
			if (IsReservedWord(value)) {
				return "`" + value + "`";
			}
			return value;
		}

		[JsonIgnore]
		public string OrThrowName {
			get { return ResolvedName + "OrThrow"; }
		}

		[JsonIgnore]
		public string OrDefaultName {
			get { return ResolvedName + "OrDefault"; }
		}

		/// <summary>
		/// Adds the table type's package only when it has a non-empty name; otherwise the bare type
		/// name is used.
		/// </summary>
		private string qualifiedTable() {
			string typeName = TypeName();
			string packageName = fieldElement.tableType == null || fieldElement.tableType.package == null ? string.Empty : fieldElement.tableType.package.name;
			return !string.IsNullOrEmpty(packageName) ? packageName + "." + typeName : typeName;
		}
	}

	/// <summary>
	/// Derives Scala interface naming for a message, where a polymorphic message gets an interface
	/// that its subclasses share.
	/// </summary>
	public class ScalaMessageElement {
		private MessageElement message;

		public ScalaMessageElement(MessageElement message) {
			this.message = message;
		}

		/// <summary>
		/// True for a polymorphic message and for a message whose direct base is polymorphic.
		/// </summary>
		public bool HasInterface {
			get {
				if (message.polymorphic) {
					return true;
				}
				MessageElement baseMessage = message.GetBaseClassMessage();
				return baseMessage != null && baseMessage.polymorphic;
			}
		}

		[JsonIgnore]
		public string InstanceName {
			get { return Utils.LowerInitial(message.name); }
		}

		[JsonIgnore]
		public string InterfaceName {
			get {
				if (message.polymorphic) {
					return "I" + message.name;
				}
				MessageElement baseMessage = message.GetBaseClassMessage();
				if (baseMessage != null) {
					return baseMessage.Scala.InterfaceName;
				}
				return "CANNOT_FIND_BASE_TYPE";
			}
		}

		[JsonIgnore]
		public string InterfaceFullName {
			get {
				if (message.polymorphic) {
					return message.package.name + ".I" + message.name;
				}
				MessageElement baseMessage = message.GetBaseClassMessage();
				if (baseMessage != null) {
					return baseMessage.package.name + "." + baseMessage.Scala.InterfaceName;
				}
				return "CANNOT_FIND_BASE_TYPE";
			}
		}
	}

	public class EnumElement : TypeElement {
		public string parentClassName;
		public string defaultValue;
		public bool minimizeType;
		/// <summary>
		/// Starts as an empty array so a JSON without values still gives a usable, non-null list.
		/// </summary>
		public EnumValueElement[] values = new EnumValueElement[0];
	}

	public class EnumValueElement : SchemaElement {
		public string name;
		public int tag = -1;
	}

	public class IndexField : SchemaElement {
		public string name { get; set; }
		public string[] fields { get; set; }
	}

	public class LookupField : SchemaElement {
		public string name { get; set; }
		public string @field { get; set; }
	}

	public class PackageElement : SchemaElement {
		public string name;
		[DefaultValue((string)null)]
		public string containerName;
		public string dataDir;
		[JsonIgnore]
		public string SourceProtoText;
		public bool crossReferencing = true;

		/// <summary>
		/// Text after the last dot, e.g. "a.b.c" gives "c". A name with no dot is returned whole,
		/// because LastIndexOf returns -1.
		/// </summary>
		public string shortName {
			get { return name != null ? name.Substring(name.LastIndexOf(".") + 1) : null; }
		}

		public override string ToString() {
			return name;
		}
	}

	public class MessageElement : TypeElement {
		[JsonIgnore]
		public FieldElement[] allFields;
		[DefaultValue((string)null)]
		public FieldElement[] database;
		[DefaultValue((string)null)]
		public FieldElement[] oneOf;
		[DefaultValue((string)null)]
		public string baseField;
		[DefaultValue((string)null)]
		public string baseClass;
		[DefaultValue((string)null)]
		public string baseClassPackage;
		[DefaultValue(0)]
		public int baseClassTag;
		[DefaultValue(false)]
		public bool allowReferences;
		[DefaultValue(false)]
		public bool storeAsYaml;
		[DefaultValue(false)]
		public bool polymorphic;
		private ScalaMessageElement _scalaMessage;
		public FieldElement[] fields = new FieldElement[0];
		[JsonIgnore]
		public FieldElement[] inheritedFields = new FieldElement[0];
		[JsonIgnore]
		public MessageElement[] SubClasses = new MessageElement[0];
		[DefaultValue("id")]
		public string primaryKey = "id";
		[DefaultValue("-")]
		public string keySeparatorRegex = "-";

		[JsonIgnore]
		public void RemoveDatabaseFields() {
			List<FieldElement> databaseFields = database.ToList();
			fields = fields.ToList().Where(f => !databaseFields.Exists(element => element.tag == f.tag)).ToArray();
		}

		[JsonIgnore]
		public void ValidateDatabaseFields() {
			foreach (FieldElement databaseField in database) {
				FieldElement field = EnsureFieldExists(databaseField);
				MessageElement tableMessage = databaseField.tableMessage;
				if (tableMessage == null) {
					tableMessage = schema.GetMessage(databaseField.table, databaseField.tablePackage);
				}
				if (tableMessage != null) {
					IndexField index = new IndexField();
					index.name = Utils.LowerInitial(Utils.ToSingular(databaseField.name) + "By" + Utils.UpperInitial(tableMessage.GetPrimaryKey().name));
					index.fields = new string[] { tableMessage.GetPrimaryKey().name };
					if (field.indexes.Count(i => i.name == index.name) == 0) {
						field.AddIndex(index);
					}
				}
			}
		}

		[JsonIgnore]
		public FieldElement EnsureFieldExists(FieldElement f) {
			if (fields == null) {
				fields = new FieldElement[0];
			}
			if (fields.Contains(null)) {
				throw new Exception("The message has a null field " + name + ". Do you have a corrupt schema definition? check for a missing element yo ',  ,' ");
			}
			FieldElement existing = Array.Find(fields, m => m.tag == f.tag && m.table == f.table);
			if (existing == null) {
				existing = f;
				FieldElement[] newFields = new FieldElement[fields.Length + 1];
				fields.CopyTo(newFields, 0);
				newFields[fields.Length] = existing;
				fields = newFields;
			} else {
				existing.oneOfType = f.oneOfType;
			}
			return existing;
		}

		[JsonIgnore]
		public MessageElement[] ConcreteClasses {
			get {
				MessageElement[] classes = new MessageElement[SubClasses.Length + 1];
				Array.Copy(SubClasses, classes, SubClasses.Length);
				classes[SubClasses.Length] = this;
				return classes;
			}
		}

		internal void RegisterSubClass(MessageElement messageElement) {
			// The candidate must resolve its base through the schema to a polymorphic message and
			// must name this message as baseClass; otherwise ArgumentException is thrown.
			if (!messageElement.isSubClass || !name.Equals(messageElement.baseClass)) {
				throw new ArgumentException(string.Format("This is not the subclass you are looking for. expecting {0}", name));
			}
			if (SubClasses == null) {
				SubClasses = new MessageElement[1];
			} else {
				Array.Resize(ref SubClasses, SubClasses.Length + 1);
			}
			SubClasses[SubClasses.Length - 1] = messageElement;
		}

		[JsonIgnore]
		public override string protobufName {
			get { return name + "TO"; }
		}

		[JsonIgnore]
		public bool isSubClass {
			get {
				MessageElement baseMessage = GetBaseClassMessage();
				return baseMessage != null && baseMessage.polymorphic;
			}
		}

		[JsonIgnore]
		public MessageElement GetBaseClassMessage() {
			return schema == null ? null : schema.GetMessage(baseClass, baseClassPackage);
		}

		public override string ToString() {
			return name;
		}

		public override void Sort() {
		}

		/// <summary>
		/// A database table is a repeated embedded field. GetDatabaseField returns the first such
		/// field for the table, with any name when fieldName is empty.
		/// </summary>
		public FieldElement[] GetDatabaseFields() {
			return Array.FindAll(fields, f => f.contract == FieldContract.Repeated && f.type == FieldType.Embedded);
		}

		public FieldElement GetDatabaseField(string tableName, string fieldName) {
			return Array.Find(fields, f => f.contract == FieldContract.Repeated && f.type == FieldType.Embedded && f.table == tableName && (string.IsNullOrEmpty(fieldName) || f.name == fieldName));
		}

		/// <summary>
		/// Matches on the configured primaryKey name, "id" by default, and returns null when no
		/// field has that name.
		/// </summary>
		public FieldElement GetPrimaryKey() {
			return Array.Find(fields, f => f.name == primaryKey);
		}

		public FieldElement GetSortField() {
			return Array.Find(fields, f => f.isOrder) ?? GetPrimaryKey();
		}

		/// <summary>
		/// Works in three modes. With oneOf and no value, it caches a copy of fields in allFields.
		/// With oneOf and a value, it appends the fields of the option named like the value's
		/// runtime type, without caching; with no match it falls to the final return of plain
		/// fields. With baseField, the base message's fields go first and the base field itself is
		/// removed: fields [a, base, c] with base fields [x, y] give [x, y, a, c]. Otherwise it
		/// rebuilds allFields as fields plus inheritedFields on each call.
		/// </summary>
		public FieldElement[] GetAllFields(object value = null) {
			if (oneOf != null && oneOf.Length > 0) {
				if (value == null) {
					if (allFields != null) {
						return allFields;
					}
					allFields = new List<FieldElement>(fields).ToArray();
					return allFields;
				}
				FieldElement oneOfField = Array.Find(oneOf, f => f.name == value.GetType().Name);
				if (oneOfField != null) {
					FieldElement[] oneOfFields = oneOfField.tableMessage.fields;
					FieldElement[] combined = new FieldElement[fields.Length + oneOfFields.Length];
					Array.Copy(fields, combined, fields.Length);
					Array.Copy(oneOfFields, 0, combined, fields.Length, oneOfFields.Length);
					return combined;
				}
			} else {
				if (!string.IsNullOrEmpty(baseField)) {
					int baseIndex = Array.FindIndex(fields, item => item.name == baseField);
					MessageElement baseMessage = schema.GetMessage(fields[baseIndex].table, package.name);
					FieldElement[] baseFields = baseMessage.fields;
					FieldElement[] merged = new FieldElement[fields.Length + baseFields.Length - 1];
					Array.Copy(baseFields, merged, baseFields.Length);
					if (baseIndex > 0) {
						Array.Copy(fields, 0, merged, baseFields.Length, baseIndex);
					}
					baseIndex++;
					if (baseIndex < fields.Length) {
						Array.Copy(fields, baseIndex, merged, baseFields.Length + baseIndex - 1, fields.Length - baseIndex);
					}
					return merged;
				}
				allFields = new FieldElement[fields.Length + inheritedFields.Length];
				Array.Copy(fields, allFields, fields.Length);
				Array.Copy(inheritedFields, 0, allFields, fields.Length, inheritedFields.Length);
				return allFields;
			}
			return fields;
		}

		/// <summary>
		/// Prefers a field flagged isLabel, then a field named "idlabel" in any letter case, and
		/// returns null if neither exists.
		/// </summary>
		public FieldElement GetLabelField() {
			FieldElement[] all = GetAllFields(null);
			FieldElement label = all.FirstOrDefault(f => f.isLabel);
			if (label == null) {
				label = all.FirstOrDefault(f => f.name.Equals("idlabel", StringComparison.OrdinalIgnoreCase));
			}
			return label;
		}

		[JsonIgnore]
		public ScalaMessageElement Scala {
			get {
				if (_scalaMessage == null) {
					_scalaMessage = new ScalaMessageElement(this);
				}
				return _scalaMessage;
			}
		}
	}
}
