/*
 * Maps a configuration object to a folder of JSON files and back, using the schema's reflection
 * data to decide where each part goes. Writing puts every row of each directory table in
 * <table>/<primary key>.json and each root object field in <name>.json. The root fields go in
 * root.json, and extension key/value lists are flattened into ordinary JSON members on the way
 * out. Reading runs in a fixed order: root.json, then the table folders, then the root object
 * files, folding unknown JSON members back into extension rows. An optional time cutoff lets a
 * reload skip files last written before it and reuse rows already in memory, and progress and
 * problems go to three optional events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using JsonFx.Json;

namespace valvivex
{
    public class JsonBridge
    {
        /// <summary>
        /// Made absolute once at construction against the working directory of that moment, so
        /// later changes of the working directory don't move where files are read or written.
        /// </summary>
        private readonly string RootPath;

        private SuperSchema schema;

        /// <summary>
        /// Handlers are optional and messages are dropped when none is attached, except that
        /// ReadDatabaseFields throws on a failed row file instead of reporting when onError is
        /// unset.
        /// </summary>
        public event Action<string> onError;
        public event Action<string> onWarn;
        public event Action<string> onInfo;

        public JsonBridge(string rootPath, SuperSchema schema)
        {
            RootPath = Path.GetFullPath(rootPath);
            this.schema = schema;
        }

        /// <summary>
        /// Builds a map from each schema root field name to its current value on the root object; a
        /// duplicate name would make ToDictionary throw.
        /// </summary>
        private Dictionary<string, object> GetRootValues(object root)
        {
            return schema.GetRootFields().ToDictionary(f => f.name, f => f.field.GetValue(root)
            );
        }

        /// <summary>
        /// Tables are written first, then each root object field, and root.json last, built from
        /// the root-field map. The inverse of ReadAllInto.
        /// </summary>
        public void WriteAll(object root) {
            if (root == null && onError != null)
            {
                onError ("root is missing!");
            }
            if (schema == null && onError != null)
            {
                onError ("schema is missing!");
            }

            // Each row becomes <table>/<key>.json with the key's ToString text as file name. Two
            // rows with equal key text write the same file and the later one wins, and files of
            // rows no longer in the table are not removed here.
            foreach (var rdField in schema.GetRootDirectoryFields()) {
                var csField = rdField.field;
                var dbTable = (ICollection)csField.GetValue (root);
                // GetElementType yields the row type only for array types, so the table field is
                // expected to hold an array.
                var dbType = dbTable.GetType ().GetElementType ();

                var rowMessage = rdField.tableMessage;
                var primaryKeyFieldInfo = dbType.GetField (rowMessage.primaryKey);
                if (primaryKeyFieldInfo == null  && onError != null) {
                    onError ("Failed to find primary key property: " + rowMessage.name + "." + rowMessage.primaryKey + " in " + dbType);
                }
                foreach (var row in dbTable) {
                    var primaryKeyValue = primaryKeyFieldInfo.GetValue (row).ToString ();
                    WritePath (rdField.name, primaryKeyValue, row);
                }
            }

            foreach (var f in schema.GetRootObjectFields())
            {
                // A null field value makes WritePath delete <name>.json instead of writing it.
                WritePath(null, f.name, f.field.GetValue(root));
            }
            // A null table with the id "root" is what WritePath recognises to replace the object
            // by its root-field map.
            WritePath (null, "root", root);

            if (onInfo != null)
            {
                onInfo("done");
            }
        }

        /// <summary>
        /// Also creates the table directory, so checking a table that has no folder leaves an empty
        /// folder behind.
        /// </summary>
        public bool Exists(string tableName, string id) {
            var tablePath = Path.Combine(RootPath, tableName);
            Directory.CreateDirectory(tablePath);
            string filePath = Path.Combine(tablePath, id + ".json");
            return File.Exists(filePath);
        }

        /// <summary>
        /// Sorted members and omitted default-valued members keep the written text independent of
        /// field declaration order and stable between writes.
        /// </summary>
        public static JsonWriterSettings GetJsonWriterSettings (){
            var jws = new JsonWriterSettings();
            jws.PrettyPrint = true;
            jws.PrettyMergeable = true;
            jws.SortMembers = true;
            jws.PrintDefaults = false;
            return jws;
        }

        /// <summary>
        /// Example: ("items", "42") gives &lt;root&gt;/items/42.json, while (null, "root") or ("",
        /// "root") gives &lt;root&gt;/root.json. The folder is created on every call, so the
        /// returned path's directory always exists.
        /// </summary>
        public string GetPathFor(string tableName, string id)
        {
            var tablePath = RootPath;
            if (!string.IsNullOrEmpty(tableName)) {
                tablePath = Path.Combine(tablePath, tableName);
            }

            Directory.CreateDirectory(tablePath);
            var filePath = Path.Combine(tablePath, id + ".json");
            return filePath;
        }

        /// <summary>
        /// A null value deletes the target file instead of writing it; File.Delete does nothing
        /// when the file is already gone.
        /// </summary>
        public void WritePath(string tableName, string id, object value)
        {
            var path = GetPathFor(tableName, id);
            if (tableName == null && id == "root")
            {
                value = GetRootValues(value);
            }
            if (value != null)
            {
                if (onInfo != null)
                {
                    onInfo("Writing " + path);
                }

                var jws = GetJsonWriterSettings();

                // For root object files the id doubles as the root field name that
                // InlineExtensions looks up.
                value = InlineExtensions(tableName ?? id, value);

                var json = ValvivexJson.Serialize(value, jws);
                File.WriteAllText(path, json);
            }
            else
            {
                if (onInfo != null)
                {
                    onInfo("Removing " + path);
                }
                File.Delete(path);
            }
        }

        /// <summary>
        /// Turns a row into a plain dictionary whose extension entries become top-level members.
        /// Example: with jsonExtensionValues set, {"id":"a","extras":[{"key":"size","value":"3"}]}
        /// becomes {"id":"a","size":3}. An entry with an empty key, or a key already used by a real
        /// column, is dropped, so extensions never overwrite columns. Keys starting with "=" keep
        /// their raw value, and a value that fails to parse as JSON is kept as its original string.
        /// </summary>
        object InlineExtensions(string tableName, object value)
        {
            var rootMessage = schema.GetRootMessage();
            var tableFieldElement = Array.Find(rootMessage.fields, field => field.name == tableName);
            // With no matching root field, the typed object is serialized as it is.
            if (tableFieldElement == null)
            {
                if (onError != null)
                {
                    onError("Failed to find table for " + tableName);
                }
                return value;
            }
            var extensionsTable = GetExtensionsField(tableFieldElement.tableMessage);
            
            // Round-trips through JSON text so the row, whatever its type, is handled from here on
            // as a string-keyed dictionary.
            var rowJson = ValvivexJson.Serialize(value, null);
            
            var rowValues = JsonReader.Deserialize<Dictionary<string,object>>(rowJson);
            
            object extensions;
            if (extensionsTable != null && rowValues.TryGetValue(extensionsTable.name, out extensions))
            {
                var extensionValues = extensions as IEnumerable<IDictionary>;
                if (extensionValues != null && extensionValues.Any())
                {
                    foreach (var extensionValue in extensionValues)
                    {
                        if (extensionValue.Contains("key") && extensionValue.Contains("value"))
                        {
                            var key = extensionValue["key"] as string;
                            if (!string.IsNullOrEmpty(key) && !rowValues.ContainsKey(key))
                            {
                                var insertedValue = extensionValue["value"];
                                if (extensionsTable.jsonExtensionValues && !key.StartsWith("="))
                                {
                                    try
                                    {
                                        insertedValue = JsonReader.Deserialize(insertedValue as string);
                                    }
                                    catch (Exception)
                                    {
                                        insertedValue = extensionValue["value"];
                                    }
                                }
                                rowValues.Add(key, insertedValue);       
                            }
                        }
                    }
                }   
                // The list member itself is removed whenever it is present, even if it held no
                // usable entries.
                rowValues.Remove(extensionsTable.name);
            }

            return rowValues;
        }

        /// <summary>
        /// Returns the first field marked as the extension holder, either by its type or by the
        /// legacy flag; null when the message has none.
        /// </summary>
        static FieldElement GetExtensionsField(MessageElement rowMessage)
        {
            return Array.Find(rowMessage.fields, field => 
                field.type == FieldType.ExtensionDictionary || field.legacyExtensions);
        }

        /// <summary>
        /// Copies root.json members onto the matching root fields of config, creating root.json as
        /// "{}" first when it is missing. With a cutoff, an existing file last written before it is
        /// left unread and false is returned, while an empty file still counts as loaded.
        /// </summary>
        bool PopulateRootConfig(object config, DateTime? newerThan)
        {
            string rootPath = Path.Combine (RootPath, "root.json");
            if (!File.Exists (rootPath)) {
                File.WriteAllText(rootPath, "{}");
            }
            else if(newerThan.HasValue && (!newerThan.HasValue || new FileInfo(rootPath).LastWriteTime < newerThan))
            {
                return false;
            }
            string text = File.ReadAllText (rootPath);
            if (string.IsNullOrEmpty (text)) {
                return true;
            }
            Dictionary<string, object> values = ValvivexJson.Deserialize<Dictionary<string, object>> (text, true);
            foreach (FieldElement fieldElement in this.schema.GetRootFields()) {
                object value;
                // Members with no schema root field are ignored, and root fields absent from the
                // file keep their current value.
                if (values.TryGetValue (fieldElement.name, out value)) {
                    // Converts when the parsed runtime type differs from the field type, for
                    // example a whole number parsed as one numeric type going into a field of
                    // another. A value Convert.ChangeType can't convert throws and stops the load.
                    if (value != null && value.GetType () != fieldElement.field.FieldType) {
                        value = Convert.ChangeType (value, fieldElement.field.FieldType);
                    }
                    fieldElement.field.SetValue (config, value);
                }
            }
            if(onInfo != null && newerThan.HasValue){ onInfo("Loaded " + rootPath + " because written at " + new FileInfo(rootPath).LastWriteTime.ToString("O") + " later than " + newerThan.Value.ToString("O"));}
            return true;
        }

        /// <summary>
        /// Plain JsonFx reader and writer adapters, passed into ExtractExtensions as its parser and
        /// serializer.
        /// </summary>
        static Dictionary<string, object> JsonDeserializer(string rowJson)
        {
            return JsonReader.Deserialize<Dictionary<string, object>> (rowJson);
        }
        static string JsonSerializer(Dictionary<string, object> rowDictionary)
        {
            return JsonWriter.Serialize (rowDictionary);
        }
        /// <summary>
        /// Read-side inverse of InlineExtensions: every top-level JSON member with no public field
        /// of that name on the row type becomes a key/value row. These rows are stored as an array
        /// in the extension field. Example: with jsonExtensionValues set, "size": 3 becomes key
        /// "size", value "3", while a key starting with "=" keeps its string as is, and a
        /// non-string value under such a key becomes null. With no unknown member the field keeps
        /// what deserialization gave it.
        /// </summary>
        static void ExtractExtensions(FieldElement extensionsField, object obj, ref string rowJson, Func<Dictionary<string, object>, string> Serializer, Func<string, Dictionary<string, object>> Deserializer)
        {
            var fullData = Deserializer(rowJson);

            if (obj == null)
            {
                return;
            }

            var objType = obj.GetType();
            FieldInfo extensionsFieldInfo = objType.GetField(extensionsField.name);

            if (extensionsFieldInfo == null)
            {
                return;
            }

            // Without a row type from the schema the built-in string pair type is used. Any type
            // used here must have public fields named key and value, or an exception is thrown.
            var extensionRowType = (extensionsField.tableType == null || extensionsField.tableType.type == null) ? 
                typeof(StringKeyStringValuePair) : extensionsField.tableType.type;

            var extensions = new List<object>();
            
            foreach (var entry in fullData)
            {
                var columnName = entry.Key;
                var fieldInfo = objType.GetField(columnName);

                if (fieldInfo == null)
                {
                    
                    var extensionRow = Activator.CreateInstance(extensionRowType);

                    FieldInfo keyField = extensionRowType.GetField("key");
                    if (keyField == null)
                    {
                        throw new Exception("Key field not found in extention type: " + extensionRowType.FullName);
                    }
                    FieldInfo valueField = extensionRowType.GetField("value");
                    if (valueField == null)
                    {
                        throw new Exception("Value field not found in extention type: " + extensionRowType.FullName);
                    }

                    keyField.SetValue(extensionRow, columnName);

                    var value = extensionsField.jsonExtensionValues && !columnName.StartsWith("=") ? 
                        JsonWriter.Serialize(entry.Value) : entry.Value as string;
                    valueField.SetValue(extensionRow, value);

                    extensions.Add(extensionRow);
                }
            }

            // Copies into an array of the exact row type, keeping list order, so the reflection
            // SetValue matches the field's array type.
            if (extensions.Count > 0)
            {
                var extensionsCount = extensions.Count;
                var rowArray = Array.CreateInstance(extensionRowType, extensionsCount);
                for (var i = extensionsCount - 1; i >= 0; --i)
                {
                    rowArray.SetValue(extensions[i], i);
                }

                extensionsFieldInfo.SetValue(obj, rowArray);
            }
        }

        /// <summary>
        /// Creates a fresh TO and loads everything into it with no time cutoff.
        /// </summary>
        public TO ReadAll<TO>()
        {
            return (TO)ReadAll (typeof(TO));
        }

        /// <summary>
        /// Loads into an existing root. With newerThan set, files last written before that time are
        /// skipped. Returns whether anything was loaded.
        /// </summary>
        public bool ReadAllInto<TO>(TO root, DateTime? newerThan = null)
        {
            return this.ReadAllInto(typeof(TO), (object)root, newerThan);
        }

        /// <summary>
        /// Loads each root object field from &lt;name&gt;.json. A missing file is created as "{}",
        /// and the field gets a default instance when null, which needs a public parameterless
        /// constructor; this counts as a change. An existing file is read when the field is still
        /// null, when no cutoff is given, or when it was written strictly after the cutoff. A read
        /// or parse failure is rethrown with the file path whether or not handlers are attached.
        /// </summary>
        bool ReadRootObjectFields(Type configType, object config, DateTime? newerThan)
        {
            if (config == null)
            {
                if(onWarn != null)
                {
                    onWarn("Null config object found");
                }
                return false;
            }
            var changed = false;
            foreach (FieldElement fieldElement in schema.GetRootObjectFields()) 
			{
                FieldInfo fi = configType.GetField(fieldElement.name);
                if (fi != null)
                {
                    string filePath = Path.Combine (RootPath, fieldElement.name + ".json");
                    object config_field = fi.GetValue(config);
                    if (!File.Exists(filePath))
                    {
                        File.WriteAllText(filePath, "{}");
                        if(config_field == null)
                        {
                            config_field = Activator.CreateInstance(fi.FieldType);
                        }
                        if(onWarn != null)
                        {
                            onWarn("No json file found for " + filePath);
                        }
                        fi.SetValue(config, config_field);
                        changed = true;
                    } else if (config_field == null || !newerThan.HasValue || (new FileInfo (filePath).LastWriteTime > newerThan.Value)) {
                        try
                        {
                            var json = File.ReadAllText (filePath);
                            config_field = ValvivexJson.Deserialize(json, fi.FieldType, true);
                            fi.SetValue(config , config_field);
                            changed = true;
                            if(newerThan.HasValue && onInfo != null)
                            {
                                onInfo("Loaded " + filePath + " because written at " + new FileInfo (filePath).LastWriteTime.ToString("O") + " later than " + newerThan.Value.ToString("O"));
                            }
                        } catch(Exception e) {
                            throw new Exception("Failed to load " + filePath, e);
                        }
                    }
                }
                else {
                    if(onWarn != null)
                    {
                        onWarn("Failed to find root config field named " + fieldElement.name);
                    }
                }
            }
            return changed;
        }

        void GetFiles()
        {
        }

        /// <summary>
        /// Rebuilds each directory table array from its folder. Existing rows are first indexed by
        /// primary-key text, then the list is cleared and refilled from the *.json files, so rows
        /// whose files have disappeared are dropped and new files are added. Under a cutoff, an old
        /// file whose name matches an indexed row reuses that row as is, and every other file is
        /// parsed. Returns true when at least one file was parsed.
        /// </summary>
        bool ReadDatabaseFields (object config, DateTime? newerThan)
        {
            if (config == null)
            {
                if(onWarn != null)
                {
                    onWarn("Null config object found");
                }
                return false;
            }
            bool changed = false;

            foreach (FieldElement fieldElement in this.schema.GetRootDirectoryFields()) {
                var field = fieldElement.field;
                if (field == null)
                {
                    if(onWarn != null)
                    {
                        onWarn("Root directory field without C# field: " + fieldElement.name);
                    }
                    continue;
                }
                var rowsArrayList = new ArrayList((field.GetValue(config) as IList));

                string directoryPath = Path.Combine (this.RootPath, fieldElement.name);
                Type rowType = field.FieldType.GetElementType();
                MessageElement rowMessage = fieldElement.tableMessage;
                FieldElement rowExtensionsField = GetExtensionsField(rowMessage);
                FieldElement primaryKeyElement = rowMessage.GetPrimaryKey();
                var primaryKeyFieldInfo = primaryKeyElement.field;

                if (primaryKeyFieldInfo == null)
                {
                    var msg = "Primary id field could not be found for  " + rowMessage.name + " -> " + primaryKeyElement.name;
                    if(onError != null)
                    { 
                        onError(msg);
                    } else {
                        throw new Exception(msg);
                    }

                }

                if (Directory.Exists (directoryPath)) {
                    var dict = new Dictionary<string, object>();
                    foreach (var rowObj in rowsArrayList) {

                        if (rowObj == null) {
                            continue;
                        }
                        var primaryKeyValue = primaryKeyFieldInfo.GetValue (rowObj);
                        // Rows with a null key, an empty string key or a numeric key equal to zero
                        // can't match a file name, so they are left out of the index.
                        if (primaryKeyValue == null || string.Empty.Equals (primaryKeyValue) || (primaryKeyElement.isNumeric && 0 == (uint)Convert.ChangeType (primaryKeyValue, TypeCode.UInt32))) {
                            if(onWarn != null)
                            {
                                onWarn ("Ignoring empty ID in database table " + fieldElement.name + " @ " + ValvivexJson.Serialize (rowObj, null));
                            }
                            continue;
                        }
                        var primaryKey = primaryKeyValue.ToString ();

                        // When keys repeat, the first row stays in the index and later ones are
                        // left out.
                        if (dict.ContainsKey (primaryKey)) {
                            if(onWarn != null)
                            {
                                onWarn ("Duplicate id found: " + fieldElement.name + "/" + primaryKey + " ignoring second");
                            }
                        } else {
                            dict.Add (primaryKey, rowObj);
                        }
                    }

                    rowsArrayList.Clear ();

                    var filenames = Directory.GetFiles (directoryPath, "*.json").ToList<string>();
                    foreach (string file in filenames) {
                        // The names from GetFiles already include the absolute folder path, and
                        // Path.Combine returns its second argument when that is rooted, so this
                        // yields the file path unchanged.
                        string filePath = Path.Combine (directoryPath, file);
                        var fileNameNoExt = Path.GetFileNameWithoutExtension(filePath);

                        // A file named just ".json" has no key text and is skipped.
                        if (fileNameNoExt.Length == 0) {
                            continue;
                        }

                        object rowObj = null;

                        // A file written exactly at the cutoff or later is re-read. An old file
                        // with no indexed row is still parsed below.
                        if (newerThan.HasValue && new FileInfo (filePath).LastWriteTime < newerThan.Value) {
                            if (dict.TryGetValue (fileNameNoExt, out rowObj)) {
                                //didn't change, so keep
                                rowsArrayList.Add (rowObj);
                                continue;
                            }
                        }
                        
                        object newRowObj = null;
                        string rowJson = null;
                        try
                        {
                            rowJson = File.ReadAllText(filePath);
                            // An empty file is handled as a load failure and reported like any
                            // other.
                            if (string.IsNullOrEmpty(rowJson))
                            {
                                throw new Exception("File not found: " + filePath);
                            }
                            newRowObj = ValvivexJson.Deserialize(rowJson, rowType, true);
                            // A dictionary result means the JSON was not mapped onto a row object.
                            // The text is parsed again with the last flag false, and a migration
                            // warning is raised.
                            if (newRowObj is IDictionary)
                            {
                                newRowObj = ValvivexJson.Deserialize(rowJson, rowType, false);
                                if(onWarn != null)
                                {
                                    onWarn("OneOf-object " + filePath + " had no type assigned, may require data migration to Valvivex v2, use \"mono Valvivex.exe [path-to-schema] -m [path-to-data]\"");
                                }
                            }

                            // Unknown members are moved into an extension list only when the row
                            // message declares one.
                            if (rowExtensionsField != null)
                            {
                                ExtractExtensions(rowExtensionsField, newRowObj, ref rowJson, JsonSerializer, JsonDeserializer);
                            }
                            
                            var newPrimaryKeyValue = primaryKeyFieldInfo.GetValue (newRowObj);
                            // Key checks run only when a warning handler is attached. A key that
                            // doesn't match the file name is reported, but the row is still kept.
                            if (onWarn != null) {
                                if (newPrimaryKeyValue == null || string.Empty.Equals (newPrimaryKeyValue) || (primaryKeyElement.isNumeric && 0 == (uint)Convert.ChangeType (newPrimaryKeyValue, TypeCode.UInt32))) {
                                    onWarn ("Empty id at " + filePath);
                                } else if (!string.Equals (newPrimaryKeyValue.ToString (), fileNameNoExt)) {
                                    onWarn ("Key/filename mismatch in " + filePath + " -> " + newPrimaryKeyValue + "!=" + fileNameNoExt);
                                }
                            }
                            rowsArrayList.Add (newRowObj);
                            if(onInfo != null && newerThan.HasValue)
                            {
                                onInfo("Loaded " + filePath + " because written at " + new FileInfo(filePath).LastWriteTime.ToString("O") + ", which is later than " + newerThan.Value.ToString("O"));
                            }
                            changed = true;
                        }
                        catch (Exception e)
                        {
                            var msg = "Failed to load " + filePath + " rowType = " + rowType + " rowJson = " + rowJson;
                            if (onError != null)
                            {
                                onError(msg + ": " + e);
                                continue;
                            }
                            throw new Exception(msg, e);
                        }
                    }
                }
                else {
                    // No folder means no rows: the table is set to an empty array.
                    rowsArrayList.Clear ();
                    if(onWarn != null)
                    {
                        onWarn("Failed to find directory " + directoryPath);
                    }
                }
                {
                    // Rows keep file enumeration order, with reused rows in their place. The new
                    // array replaces the field even when no file was parsed.
                    var rowsArray = Array.CreateInstance (rowType, rowsArrayList.Count);
                    var j = 0;
                    foreach (object rowObj in rowsArrayList) {
                        rowsArray.SetValue (rowObj, j);
                        j++;
                    }
                    field.SetValue (config, rowsArray);
                }
            }
            return changed;
        }

        /// <summary>
        /// configType needs a public parameterless constructor; everything is loaded with no
        /// cutoff.
        /// </summary>
        public object ReadAll(Type configType)
        {
            object configObj = Activator.CreateInstance (configType);
            ReadAllInto (configType, configObj);
            return configObj;
        }

        /// <summary>
        /// Runs root.json, table folders and root object files in that order. Every step runs even
        /// when an earlier one reports no change, and the result is true if any step loaded
        /// something.
        /// </summary>
        bool ReadAllInto (Type configType, object config, DateTime? newerThan = null)
        {
            bool changed = false;

            if (this.PopulateRootConfig (config, newerThan)) {
                changed = true;
            }

            if (this.ReadDatabaseFields (config, newerThan)) {
                changed = true;
            }

            if (ReadRootObjectFields (configType, config, newerThan)) {
                changed = true;
            }
            return changed;
        }
    }
}
