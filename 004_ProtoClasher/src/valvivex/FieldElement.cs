/*
 * Describes one field of a schema message: its serialized settings, yes/no checks derived from its
 * type and contract, and a link to the matching member of a compiled C# class. Settings carry
 * DefaultValue attributes, while runtime links (Parent, tableType, refInRoot) are marked
 * JsonIgnore and must be assigned before the members that read them are used. The field property
 * finds the compiled member by reflection on Parent.type and caches it. csUnderlyingType,
 * csConvert and csSetValue build on that lookup to convert raw values into the member's primitive
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JsonFx.Json;
using System.Reflection;
using System.ComponentModel;

namespace valvivex
{
    /// <summary>
    /// Only stored in timeSpanUnit below; None is the default.
    /// </summary>
    public enum TimeSpanUnit
    {
        None,
        ClientServer,
        StringISO,
        StringISOMonth,
        Milliseconds,
        Seconds,
        Minutes,
        Hours,
        Days,
        Weeks,
        Years
    }


    /// <summary>
    /// A field owned by a MessageElement (Parent). Reference fields are resolved through refInRoot
    /// to the primary key of a root table message.
    /// </summary>
    public class FieldElement : SchemaElement
    {
        /// <summary>
        /// Together with defaultValue, this decides IsOptional.
        /// </summary>
        [DefaultValue(FieldContract.Optional)]
        public FieldContract contract = FieldContract.Optional;

        public int tag;

        [DefaultValue(null)]
        public string name;

        [DefaultValue(FieldType.String)]
        public FieldType type = FieldType.String;

        [DefaultValue(null)]
        public string table;

        [DefaultValue(null)]
        public string tableField;

        [DefaultValue(null)]
        public string tablePackage;

        [DefaultValue("id")]
        public string column = "id";

        /// <summary>
        /// Any non-null value here makes IsOptional false even when contract is Optional.
        /// </summary>
        [DefaultValue(null)]
        public object defaultValue;


        [DefaultValue(null)]
        public string resourceType;

        /// <summary>
        /// Whether to use csharp arrays []
        /// </summary>
        [DefaultValue(false)]
        public bool useCsharpList = false;

        [DefaultValue(false)]
        public bool autoCreate = false;

        [DefaultValue(null)]
        public string[] variables;

        [DefaultValue(TimeSpanUnit.None)]
        public TimeSpanUnit timeSpanUnit = TimeSpanUnit.None;


        [DefaultValue(true)]
        /// <summary>
        /// whether potted (as otherwise invalid) extension fields should be stored as JSON in the extensions field
        /// if false, unresolved extensions will be dropped from the package
        /// </summary>
        public bool jsonExtensionValues = true;

        /// <summary>
        /// for enums, this indicates whether this enum represents a combination of values [3.4.1]
        /// </summary>
        [DefaultValue(false)]
        public bool isEnumBitfield = false;

        /// <summary>
        /// Whether to take into consideration the extensions fields when parsing/editting/de-parsing
        /// </summary>
        [DefaultValue(false)]
        public bool legacyExtensions = false;


        [DefaultValue(null)]
        public string category = null;

        [DefaultValue(null)]
        public string editorColour = null;

        [DefaultValue(false)]
        public bool isLabel = false;

        [DefaultValue(false)]
        public bool isOrder = false;

        [DefaultValue(false)]
        public bool packed = false;

        /// <summary>
        /// AddIndex passes this array by ref so the helper can replace it with a longer one.
        /// </summary>
        [DefaultValue(null)]
        public IndexField[] indexes = new IndexField[0];

        /// <summary>
        /// hasLookups reads Length, so this must stay non-null.
        /// </summary>
        [DefaultValue(typeof(LookupField))]
        public LookupField[] lookups = new LookupField[0];

        public FieldElement() {}

        public void AddIndex(IndexField f)
        {
            Utils.AddToArray(ref indexes, f);
        }

        /// <summary>
        /// Not serialized and must be assigned after loading. schema and the member lookup in field
        /// depend on it, and isTableForeign does when tableType is set.
        /// </summary>
        [JsonIgnore]
        public MessageElement Parent;

        /// <summary>
        /// Example: an Optional field with defaultValue 0 reports false, because it always has a
        /// value.
        /// </summary>
        [JsonIgnore]
        public bool IsOptional {
            get { return contract == FieldContract.Optional && defaultValue == null; }
        }

        [JsonIgnore]
        public bool IsRepeated {
            get { return contract == FieldContract.Repeated; }
        }

        [JsonIgnore]
        public bool IsReference {
            get 
            { 
            	return this.type == FieldType.Reference; 
            } 
        }

        /// <summary>
        /// Matching is by field name and schema Name, not object identity. The &amp;&amp;
        /// short-circuit means refInRoot is only read for reference fields, where it must already
        /// be set.
        /// </summary>
        public bool IsReferencing(FieldElement rootTableField)
        {
            return IsReference && 
               (refInRoot.name == rootTableField.name &&
               refInRoot.schema.Name == rootTableField.schema.Name);
        }

        [JsonIgnore]
        public FieldElement referenceInRoot() {
            return refInRoot;
        }

        /// <summary>
        /// References count here whatever their key type. isPrimitive instead checks the referenced
        /// key.
        /// </summary>
        [JsonIgnore]
        public bool isPrimitiveOrString() {
            return type == FieldType.String || type == FieldType.Reference || isPrimitive;
        }

        /// <summary>
        /// A Reference takes its answer from the primary key of the referenced root table. A key of
        /// type Int32 gives true; a String key gives false.
        /// </summary>
        [JsonIgnore]
        public bool isPrimitive {
            get
            {
                switch (type)
                {
                    case FieldType.Double:
                    case FieldType.Float:
                    case FieldType.Int64:
                    case FieldType.Int32:
                    case FieldType.Sint64:
                    case FieldType.Sint32:
                    case FieldType.Uint64:
                    case FieldType.Uint32:
                    case FieldType.Boolean:
                        return true;
                    case FieldType.Reference:
                        return refInRoot.tableMessage.GetPrimaryKey().isPrimitive;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Unlike isPrimitive, Boolean and Reference are excluded.
        /// </summary>
        [JsonIgnore]
        public bool isNumeric {
            get {
                switch (type)
                {
                    case FieldType.Double:
                    case FieldType.Float:
                    case FieldType.Int64:
                    case FieldType.Int32:
                    case FieldType.Sint64:
                    case FieldType.Sint32:
                    case FieldType.Uint64:
                    case FieldType.Uint32:
                        return true;
                    default:
                        return false;
                }
            }
        }

        [JsonIgnore]
        public bool isFormula
        {
            get
            {
                return (type == FieldType.Formula);
            }
        }

        [JsonIgnore]
        public bool hasLookups {
            get {
                return lookups.Length > 0;
            }
        }

        /// <summary>
        /// True when no table type was resolved, or when it belongs to a different schema than the
        /// owning message.
        /// </summary>
        [JsonIgnore]
        public bool isTableForeign {
            get {
                return tableType == null || tableType.schema != Parent.schema;
            }
        }

        /// <summary>
        /// The as-cast yields null when tableType is an enum or unset; tableEnum below mirrors
        /// this.
        /// </summary>
        [JsonIgnore]
        public MessageElement tableMessage {
            get {
                return tableType as MessageElement;
            }
        }

        [JsonIgnore]
        public EnumElement tableEnum {
            get {
                return tableType as EnumElement;
            }
        }

        [JsonIgnore]
        public TypeElement tableType;

        [JsonIgnore]
        public SuperSchema schema {
            get {
                return Parent.schema;
            }
        }

        /// <summary>
        /// The reference in the root type to a ancestor table message
        /// </summary>
        [JsonIgnore]
        public FieldElement refInRoot; 



        /// <summary>
        /// Cache for the field property. A failed lookup leaves it null, so the search is repeated
        /// on the next read.
        /// </summary>
        private FieldInfo _field;

        /// <summary>
        /// reference to corresponding c_sharp compiled member. returns null is system cannot be found
        /// shouldn't be set, but if it is, the setting is cached and the external provider is ignored by the property
        /// </summary>
        [JsonIgnore]
        public FieldInfo field {
            get {
                // The lookup needs a parent with a compiled type; otherwise null is returned with
                // nothing cached.
                if (_field == null && Parent != null && Parent.type != null) {
                    Type messageType = Parent.type;
                    // Compiled members may use suffixed names. Example: a Reference named owner is
                    // looked up as owner_id, and a DateTime named start as startMsecs.
                    if (this.type == FieldType.Reference)
                    {
                        _field = messageType.GetField(name + REFERENCE_SUFFIX);
                    }
                    else if (this.type == FieldType.DateTime || this.type == FieldType.Duration)
                    {
                        _field = messageType.GetField(name + MSECS_SUFFUX);
                    }

                    // A missing suffixed member, or any other field type, falls back to the plain
                    // name.
                    if (_field == null)
                    {
                        _field = messageType.GetField(name);
                    }

                    
                }
                return _field;
            }
            set {
                _field = value;
            }
        }

        public const string REFERENCE_SUFFIX = "_id";
        public const string MSECS_SUFFUX = "Msecs";

        [JsonIgnore]
        public bool oneOfType = false;

        /// <summary>
        /// Sint32 and Sint64 share Int32 and Int64 with the signed types. Colour is held as string,
        /// and Bytes maps to the element type byte. Types not listed here, such as Embedded or
        /// Enumeration, return null.
        /// </summary>
        public Type csInbuiltFieldType() {
            switch (type) {
                case FieldType.Double:
                    return typeof(double);
                case FieldType.Duration:
                    return typeof(TimeSpan);
                case FieldType.DateTime:
                    return typeof(DateTime);
                case FieldType.Float:
                    return typeof(float);
                case FieldType.Uint32:
                    return typeof(UInt32);
                case FieldType.Int32:
                    return typeof(Int32);
                case FieldType.Uint64:
                    return typeof(UInt64);
                case FieldType.Int64:
                    return typeof(Int64);
                case FieldType.Sint32:
                    return typeof(Int32);
                case FieldType.Sint64:
                    return typeof(Int64);
                case FieldType.Boolean:
                    return typeof(Boolean);
                case FieldType.String:
                    return typeof(string);
                case FieldType.Colour:
                    return typeof(string);
                case FieldType.Bytes:
                    return typeof(byte);
                case FieldType.Reference:
                    // Recurses into the referenced key, so a chain of references ends at the first
                    // non-reference key.
                    return refInRoot.tableMessage.GetPrimaryKey().csInbuiltFieldType();
                default:
                    return null;
            }
        }

        /// <summary>
        /// For types that are not primitive or string, the reflected member decides. That needs
        /// field to resolve, or this throws.
        /// </summary>
        [JsonIgnore]
        public Type csUnderlyingType() {
            if (isPrimitiveOrString()) 
                return csInbuiltFieldType();

            Type t = field.FieldType;
            // Unwraps containers. Example: Foo[] becomes Foo, List<Foo> takes its first generic
            // argument Foo, and int? becomes int.
            if (t.IsArray) {
                t = t.GetElementType();
            }
            if (t.IsGenericType) {
                if (t.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                    t = Nullable.GetUnderlyingType(t);
                } else {
                    t = t.GetGenericArguments()[0];
                }
            }
            return t;
        }

        /// <summary>
        /// Convert value to the primitive C# type as defined in this field
        /// </summary>
        [JsonIgnore]
        public object csConvert(object value) {
            // Only the TypeCode is passed, so an enum-typed member converts to its underlying
            // integer type. Example: "12" for an Int32 field becomes 12.
            return Convert.ChangeType(value, Type.GetTypeCode(csUnderlyingType()));
        }

        /// <summary>
        /// Convert value to the primitive C# type as defined in this field
        /// </summary>
        [JsonIgnore]
        public object csConvert(object value, object defaultValue) {
            // The defaultValue parameter hides the field of the same name. Empty input gives 0 in
            // the field's own numeric type; for example, an Int64 field returns 0L. References and
            // all other types get the caller's default.
            if (value == null || (value is string && string.IsNullOrEmpty((string)value))) {
                if (IsReference) {
                    return defaultValue;
                } else if (isNumeric) {
                    return Convert.ChangeType(0, Type.GetTypeCode(csUnderlyingType()));
                } else {
                    return defaultValue;
                }
            } else {
                return Convert.ChangeType(value, Type.GetTypeCode(csUnderlyingType()));
            }
        }

        /// <summary>
        /// Get this field value
        /// </summary>
        [JsonIgnore]
        public object csGetValue(object instance) {
            // Reads by reflection, so instance must be of Parent's compiled type and field must
            // resolve.
            return field.GetValue(instance);
        }

        /// <summary>
        /// Set this field value, converting to runtime field type if needed
        /// </summary>
        [JsonIgnore]
        public object csSetValue(object instance, object value) {
            object sVal = value;
            // Null and assignable values are stored unchanged. Example: an int 5 on an Int64
            // member is not assignable, so it is converted to 5L first.
            if (value != null && !field.FieldType.IsAssignableFrom(value.GetType())) {
                sVal = Convert.ChangeType(value, Type.GetTypeCode(csUnderlyingType()));
            }
            field.SetValue(instance, sVal);
            // Returns the value actually stored, which may be the converted one.
            return sVal;
        }

        public override string ToString()
        {
            // Example: with table message Item, field owner prints Item.owner. Enum tables or
            // unresolved tables print just owner.
            return ((tableMessage == null) ? 
                string.Empty :
                tableMessage.name + ".") 
                + name;
        }

        /// <summary>
        /// Builds a bold-name label, a tab, then the type text. Example: a repeated reference to
        /// table Item with useCsharpList false gives &lt;b&gt;owner&lt;/b&gt;, a tab, and
        /// List&lt;Ref&lt;Item&gt;&gt;.
        /// </summary>
        public string ToRichDescriptiveString()
        {

            string s;
            switch (this.type)
            {
                case FieldType.Reference:
                    s = "Ref<" + table + ">";
                    break;
                case FieldType.Embedded:
                case FieldType.Enumeration:
                    s = table;
                    break;
                default:
                    s = type.ToString();
                    break;
            }

            if (this.contract == FieldContract.Repeated)
            {
                if (this.useCsharpList)
                {
                    s += "[]";
                }
                else
                {
                    s = "List<" + s + ">";
                }
            }

            return "<b>" + name + "</b>" + "\t" + s;
        }

        #region Scala Extensions
        /// <summary>
        /// Created on first access and cached, so every call returns the same wrapper bound to this
        /// field.
        /// </summary>
        [JsonIgnore]
        public ScalaFieldElement Scala {
            get {
                if (_scalaField == null) {
                    _scalaField = new ScalaFieldElement(this);
                }
                return _scalaField;
            }
        }
        private ScalaFieldElement _scalaField;
        #endregion
    }

}
