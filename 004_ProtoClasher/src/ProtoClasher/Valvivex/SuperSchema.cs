/*
 * Loads schema sources into a HyperSchema, grouping their elements into one SuperSchema per
 * package name. Load parses each path, which may be a .proto file, a directory of .json and .proto
 * files, or a single file, and follows any dependencies listed in the elements. LoadContent then
 * runs the build and validation phases over all schemas. Errors are gathered in Problems, and Load
 * throws one exception listing them at the end. A directory can be cached as one combined JSON
 * file in CacheDir, rewritten on a full load and otherwise read instead of the sources.
 */
using JsonFx.Json;
using JsonFx.Serialization;
using JsonFx.Serialization.Resolvers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace valvivex {
  /// <summary>
  /// Optional is the first member, so it is the value of a FieldContract that was never assigned.
  /// </summary>
  public enum FieldContract {
    Optional, Required, Repeated
  }

  public class HyperSchema {

    public string name;

    /// <summary>
    /// Entries gathered during loading; any entry at all makes Load throw.
    /// </summary>
    public readonly List<string> Problems = new List<string>();

    // Schemas by package name
    private readonly Dictionary<string, SuperSchema> schemasByPackage = new Dictionary<string, SuperSchema>();

    /// <summary>
    /// Keyed "package.Name", or "package.Parent.Name" for an enum declared inside a message.
    /// </summary>
    private readonly Dictionary<string, TypeElement> types = new Dictionary<string, TypeElement>();

    /// <summary>
    /// Directory names parsed from source that SaveCaches should write.
    /// </summary>
    private List<String> schemasToCache = new List<string>();
    /// <summary>
    /// Directory names whose elements were read from their cache file.
    /// </summary>
    private List<string> cachesLoaded = new List<string>();
    /// <summary>
    /// Full paths already parsed, so a path reached twice, for instance as a dependency, is read
    /// only once.
    /// </summary>
    private List<string> schemasParsed = new List<string>();

    public HyperSchema(string name = null) {
      this.name = name;
    }

    /// <summary>
    /// Schema paths and the cache directory are both taken relative to baseDir, joined with the
    /// platform separator.
    /// </summary>
    public static HyperSchema Load(ValvivexConfig valvivexConfig, bool forceFullLoad = false) {
      List<string> paths = new List<string>();
      foreach (ValvivexSchemaConfig s in valvivexConfig.schemas) {
        paths.Add(valvivexConfig.baseDir + System.IO.Path.DirectorySeparatorChar + s.schemaPath);
      }
      return HyperSchema.Load(paths, valvivexConfig.baseDir + System.IO.Path.DirectorySeparatorChar + valvivexConfig.cacheDir, forceFullLoad, valvivexConfig.hyperSchemaName);
    }

    public static HyperSchema Load(IEnumerable<string> schemaPaths, string cacheDir = null, bool forceFullLoad = false, string name = null) {
      var schema = new HyperSchema(name);
      schema.CacheDir = cacheDir;
      // Set before parsing, because Parse reads ForceFullLoad to choose between sources and cache;
      // it is on when the caller asks or when any source directory is newer than its cache.
      schema.ForceFullLoad = forceFullLoad || schema.ShouldFullReload(schemaPaths);
      try {
        foreach (var schemaPath in schemaPaths) {
          schema.Parse(schemaPath);
        }
        schema.LoadContent();
      } catch (Exception x) {
        schema.Problems.Add("EXCEPTION: " + x.Message + "\n" + x.StackTrace);
      }
      if (schema.Problems.Count > 0) {
        throw new Exception("Error loading schemas: " + String.Join("\n", schema.Problems.ToArray()));
      }
      return schema;
    }

    public string CacheDir { get; private set; }

    public bool ForceFullLoad { get; private set; }

    public List<SuperSchema> GetAllSchemas() {
      return new List<SuperSchema>(schemasByPackage.Values);
    }

    public SuperSchema GetSchemaByPackage(string packageName) {
      return schemasByPackage.ContainsKey(packageName) ? schemasByPackage[packageName] : null;
    }

    /// <summary>
    /// For each directory path, the newest .json or .proto write time is compared with the cache
    /// file's write time. A missing cache, or no CacheDir (GetCachedPath gives null, which
    /// File.Exists reports as absent), also forces a full reload. Plain file paths are not checked.
    /// </summary>
    private bool ShouldFullReload(IEnumerable<string> schemaPaths) {
      long cacheTime = 0L;
      long filesTime = 0L;
      foreach (string path in schemaPaths) {

        // Only non-proto schemas have cached content
        if (System.IO.Directory.Exists(path)) {
          filesTime = 0L;
          foreach (string f in System.IO.Directory.GetFiles(path).Where(f => f.EndsWith(".json") || f.EndsWith(".proto"))) {
            long previous = new System.IO.FileInfo(f).LastWriteTime.Ticks;
            if (previous > filesTime) {
              filesTime = previous;
            }
          }
          string cachedPath = GetCachedPath(System.IO.Path.GetFileNameWithoutExtension(path));
          if (System.IO.File.Exists(cachedPath)) {
            cacheTime = new System.IO.FileInfo(cachedPath).LastWriteTime.Ticks;
            if (filesTime > cacheTime) {
              return true;
            }
          } else {
            return true;
          }
        }
      }
      return false;
    }

    private void Parse(string schemaPath) {
      // Dropping a trailing slash lets the directory name come from the last path segment, and the
      // full path then identifies a path already parsed.
      if (schemaPath.EndsWith("/")) {
        schemaPath = schemaPath.Substring(0, schemaPath.Length - 1);
      }
      schemaPath = System.IO.Path.GetFullPath(schemaPath);
      if (schemasParsed.Contains(schemaPath)) {
        // Already parsed this schema path once
        return;
      }
      schemasParsed.Add(schemaPath);

      if (ForceFullLoad) {
        cachesLoaded.Clear();
      }

      if (schemaPath.EndsWith(".proto")) {
        Console.WriteLine("Parse proto as SuperSchema: " + schemaPath);
        ParseFiles(
          new List<string> { schemaPath },
          schemaPath
        );

      } else if (System.IO.Directory.Exists(schemaPath)) {
        string dirName = System.IO.Path.GetFileNameWithoutExtension(schemaPath);

        // Build list of schema files to parse
        var schemaFiles = System.IO.Directory.GetFiles(schemaPath).Where(
          f => (f.EndsWith(".json") || f.EndsWith(".proto")) && System.IO.Path.GetFileNameWithoutExtension(f).Length > 0
        ).ToList();

        // A cache for a directory of this name was already read in this load and holds that
        // directory's elements.
        if (cachesLoaded.Contains(dirName)) {
          Console.WriteLine("Cached version of " + dirName + " already loaded, skipping.");
          return;
        }

        var cacheFile = GetCachedPath(dirName);
        // Sources are parsed on a full load or when no cache file exists, and the directory is
        // then queued for caching. Otherwise the cache file is parsed instead, with schemaPath
        // still the directory, so package lookup and data directory come out as for the sources.
        bool fullTypeParse = ForceFullLoad || !System.IO.File.Exists(cacheFile);
        if (fullTypeParse) {
          Console.WriteLine("Parse SuperSchema files: " + schemaFiles.Count + " in " + schemaPath);
          ParseFiles(schemaFiles, schemaPath);

          if (!schemasToCache.Contains(dirName)) {
            schemasToCache.Add(dirName);
          }
        } else {
          Console.WriteLine("Parse cached SuperSchema: " + cacheFile);
          ParseFiles(
            new List<string> { cacheFile },
            schemaPath
          );
          cachesLoaded.Add(dirName);
        }

      } else if (System.IO.File.Exists(schemaPath)) {
        Console.WriteLine("Parse SuperSchema: " + schemaPath);
        ParseFiles(
          new List<string> { schemaPath },
          schemaPath
        );
      } else {
        throw new Exception(schemaPath + " should be a directory name");
      }
    }

    private string GetCachedPath(string schemaName) {
      return !string.IsNullOrEmpty(CacheDir) ?
        System.IO.Path.Combine(CacheDir, schemaName + ".json") :
        null;
    }

    /// <summary>
    /// Reads every file into TopLevelElements and attaches them to the SuperSchema of their
    /// package, creating it if needed. It then parses each dependency path named by the elements.
    /// An empty file list throws.
    /// </summary>
    private void ParseFiles(List<string> files, string schemaPath) {

      if (files.Count == 0) {
        throw new Exception("No files to parse. empty directory? for:" + schemaPath);
      }

      // Collect root level elements from all parsed files
      List<TopLevelElement> rootElements = new List<TopLevelElement>();
      foreach (var file in files) {
        try {
          // Allow both proto messages and JSON message definitions by generating to a common format ("TopLevelElement files")
          // Will accept both element arrays and individual elements (since proto has no unifying root list)
          List<TopLevelElement> partial = new List<TopLevelElement>();

          string fileText = System.IO.File.ReadAllText(file).Trim();
          var rdr = new JsonFx.Json.JsonReader(fileText);
          // JSON is recognized by its first character, as an array of elements or a single
          // element; anything else must be proto text that starts with package once comments are
          // stripped.
          if (fileText.StartsWith("[")) {
            partial.AddRange(rdr.Deserialize<TopLevelElement[]>());
          } else if (fileText.StartsWith("{")) {
            partial.Add(rdr.Deserialize<TopLevelElement>());
          } else {
            fileText = Utils.StripComments(fileText);
            if (fileText.StartsWith("package")) {
              partial.AddRange(ProtoParser.ParseCommentStripped(fileText));
            } else {
              throw new Exception("Not JSON or proto: " + fileText);
            }
          }

          foreach (var e in partial) {
            if (e.message != null && String.IsNullOrEmpty(e.message.name)) {
              throw new Exception("Loaded from '" + file + "' but it doesn't have a name!");
            }
          }
          rootElements.AddRange(partial);

        } catch (Exception x) {
          // Wraps any read or parse failure with the file name; Load then records it as a problem.
          throw new Exception("Error reading " + file + " : " + x.Message + "\n" + x.StackTrace);
        }
      }

      // Handle packages (assuming one package per schema definition)
      TopLevelElement packages = null;
      PackageElement packageOfFile = null;
      var rom = new List<TopLevelElement>();
      var dependencies = new List<String>();
      int messageCount = 0;

      foreach (var e in rootElements) {
        if (e.package != null) {
          rom.Add(e);
        }
        if (e.dependencies != null && e.dependencies.Length > 0) {
          dependencies.AddRange(e.dependencies);
        }

        if (e.message != null || e.enumeration != null) {
          messageCount++;
        }
      }

      if (rom.Count == 0) {
        // No package in these files: reuse the package of an existing schema with the same dir name
        string dirName = System.IO.Path.GetFileNameWithoutExtension(schemaPath);
        SuperSchema existingByName = (new List<SuperSchema>(schemasByPackage.Values)).Find(
          delegate (SuperSchema s) {
            return s.Name == dirName;
          }
        );
        if (existingByName != null) {
          Console.WriteLine("No package definitions found for " + schemaPath + " but we have a schema with the same dir name, so we assume it is part of that schema: " + dirName);
          packageOfFile = existingByName.Package; // We simply use the package in this case for now
        }
      }

      // Resolve package references
      if (packageOfFile == null) {
        // Elements with types but no package, or with more than one package element, are recorded
        // as a problem and dropped, and their dependencies are not followed.
        if (rom.Count == 0 && messageCount > 0) {
          Problems.Add("No package definitions found for " + schemaPath);
          return;
        } else if (rom.Count > 1) {
          Problems.Add("Too many package definitions found for " + schemaPath);
          return;
        } else if (rom.Count == 1) {
          packages = rom[0];
          packageOfFile = packages.package;
        }
      }
      if (packageOfFile != null) {

        string dirName = System.IO.Path.GetFileNameWithoutExtension(schemaPath);
        if (schemasByPackage.TryGetValue(packageOfFile.name, out SuperSchema s)) {
          // Collection of elements
          if (s.Name != dirName) {
            Problems.Add("Schema name does not match between multiple package groups for " + s.PackageName + " -> " + dirName + " vs " + s.Name);
          }
          // When the package already has a schema, this group's own package element is removed so
          // that the schema keeps a single one.
          if (packages != null) {
            rootElements.Remove(packages);
          }
        } else {
          s = new SuperSchema(this, packageOfFile, schemaPath);
          // Example: schemaPath /x/schemas/game with no dataDir gives /x/schemas/../data/game; a
          // dataDir is likewise taken relative to the folder holding schemaPath.
          if (string.IsNullOrEmpty(packageOfFile.dataDir)) {
            // Defaults to ../data/[schemaPath filename without extension]
            s.DefaultDataDir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(schemaPath), "../data/" + dirName);
          } else {
            s.DefaultDataDir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(schemaPath), packageOfFile.dataDir);
          }
          schemasByPackage.Add(packageOfFile.name, s);
        }
        s.elements.AddRange(rootElements);
      }

      // Resolve Dependencies
      string curDir = System.IO.File.Exists(schemaPath) ?
        new System.IO.FileInfo(schemaPath).DirectoryName :
        new System.IO.DirectoryInfo(schemaPath).FullName;

      foreach (var dependencyPath in dependencies) {
        string absPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(curDir, dependencyPath));
        Console.WriteLine("Dependency: " + dependencyPath + " -> " + absPath);
        Parse(absPath);
      }
    }

    /// <summary>
    /// Each phase runs over every schema before the next phase starts, and cross-schema validation
    /// runs last. Caches are written only on a full load with a CacheDir set.
    /// </summary>
    private void LoadContent() {
      var schemas = GetAllSchemas();
      schemas.ForEach(s => s.BuildTypes(Problems));
      schemas.ForEach(s => s.BuildAutoTypes(Problems));
      schemas.ForEach(s => s.BuildReferences(Problems));
      schemas.ForEach(s => s.Validate(Problems));
      ValidateAcrossSchemas(schemas, Problems);

      if (ForceFullLoad && !string.IsNullOrEmpty(CacheDir)) {
        SaveCaches();
      }
    }

    private void SaveCaches() {
      var schemas = GetAllSchemas();
      // Writes a cache only for directories parsed from source, leaving ones read from cache
      // untouched.
      foreach (var cachename in schemasToCache) {
        SuperSchema s = schemas.Find(delegate (SuperSchema i) {
          return i.Name == cachename;
        });
        if (s != null && !cachesLoaded.Contains(cachename)) {
          var file = GetCachedPath(s.Name);
          if (!string.IsNullOrEmpty(file)) {
            if (!System.IO.Directory.Exists(CacheDir)) {
              System.IO.Directory.CreateDirectory(CacheDir);
            }
            SaveCombined(file, s.elements);
          }
        }
      }
    }

    private void SaveCombined(string schemaFileBasename, List<TopLevelElement> elements) {
      // Overwrites the file as UTF-8 without a byte order mark; PrintDefaults = false leaves
      // members at their declared default out of the output.
      using (var w = new System.IO.StreamWriter(schemaFileBasename, false, new UTF8Encoding(false))) {
        using (var jsonWriter = new JsonFx.Json.JsonWriter(w, new JsonFx.Json.JsonWriterSettings {
          PrintDefaults = false
        })) {
          jsonWriter.Write(elements);
        }
      }
    }

    /// <summary>
    /// First binds each TypeElement to the runtime type named "package.Name", then binds each
    /// message field to a FieldInfo. With no assembly given, the assembly found for one type is
    /// kept and tried first for the next, and a new search runs only when it lacks the type.
    /// </summary>
    public void ResolveTypes(Assembly assembly = null, bool throwOnError = false) {
      foreach (var kv in types) {
        TypeElement typeElement = kv.Value;
        string typePath = typeElement.package.name + "." + typeElement.name;
        if (assembly == null) {
          assembly = FindAssembly(typePath);
        }

        if (assembly != null) {
          Type t = assembly.GetType(typePath);
          if (t == null) {
            // Had an assembly that didn't match, try to find a better one
            assembly = FindAssembly(typePath);
            if (assembly != null) {
              // FindAssembly only returns an assembly in which this name was already found, so the
              // throwing overload succeeds here.
              t = assembly.GetType(typePath, true);
            }
          }
          typeElement.type = t;
        }

        // Reading type goes through the lazy getter in TypeElement, which may start one nested
        // ResolveTypes for an element not yet tried. An unresolved type is skipped unless
        // throwOnError is set.
        if (typeElement.type == null) {
          if (throwOnError) {
            throw new MissingMemberException(typePath);
          }
          continue;
        }
      }

      foreach (TypeElement kv in types.Values) {
        if (kv is MessageElement) {
          MessageElement msg = kv as MessageElement;
          foreach (FieldElement field in msg.GetAllFields()) {
            ResolveFieldType(msg, field, throwOnError);
          }
        }
      }
    }

    /// <summary>
    /// oneOf fields are left alone. The runtime type comes from the field's Parent, falling back to
    /// the message being walked. A Reference field first looks for a field with the suffix _id, so
    /// "owner" looks for owner_id, and then for the plain name.
    /// </summary>
    private void ResolveFieldType(MessageElement message, FieldElement field, bool throwOnError) {
      if (field.oneOfType) {
        return;
      }

      Type t = field.Parent.type;
      if (t == null) {
        t = message.type;
      }

      if (t == null) {
        if (throwOnError) {
          throw new MissingMemberException(message.package.name + "." + message.name);
        } else {
          return;
        }
      }

      // Resolve subobject table refs
      if (field.type == FieldType.Reference) {
        field.field = t.GetField(field.name + "_id");
      }

      // Any additional reference types can be resolved here
      if (field.field == null) {
        field.field = t.GetField(field.name);
      }

      if (field.field == null) {
        if (throwOnError) {
          throw new MissingMemberException(message.type.FullName, field.name);
        }
      }
    }

    private System.Reflection.Assembly FindAssembly(string fullClassPath) {
      foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
        // Returns the first loaded assembly, in AppDomain order, that defines the full type name.
        if (asm.GetType(fullClassPath, false) != null) {
          return asm;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns null when no type was added under "package.Name".
    /// </summary>
    public TypeElement GetType(string name, string packageName) {
      TypeElement typeElement;
      var key = packageName + "." + name;
      this.types.TryGetValue(key, out typeElement);
      return typeElement;
    }

    /// <summary>
    /// Rejects elements with no schema and duplicate keys. Because an enum nested in a message is
    /// keyed with its parent name, as in game.Unit.Kind, two messages can each declare an enum of
    /// the same name.
    /// </summary>
    internal void AddType(TypeElement typeElement) {
      if (typeElement.schema == null) {
        throw new Exception("Missing schema reference in AddType: " + typeElement.name);
      }
      string key;
      if (typeElement is EnumElement && !String.IsNullOrEmpty(((EnumElement)typeElement).parentClassName)) {
        key = typeElement.package.name + "." + ((EnumElement)typeElement).parentClassName + "." + typeElement.name;
      } else {
        key = typeElement.package.name + "." + typeElement.name;
      }
      if (types.ContainsKey(key)) {
        throw new Exception("Multiple definition of type named: " + typeElement.name);
      }
      types.Add(key, typeElement);
    }

    public IEnumerable<SuperSchema> RootSchemas {
      get {
        return schemasByPackage.Values.Where(schema => schema.GetRootMessage() != null);
      }
    }

    private void ValidateAcrossSchemas(
      List<SuperSchema> schemas,
      List<string> problems
    ) {
      // Each subclass of a message whose baseClassTag is shared with another subclass adds a
      // problem listing all holders of that tag. Example: A and B with tag 1 and C with tag 2 give
      // two entries, one for A and one for B, each naming A and B.
      foreach (var schema in schemas) {
        foreach (var message in schema.Messages) {
          foreach (var messageSubClass in message.SubClasses) {
            List<MessageElement> duplicates = message.SubClasses.Where(
              delegate (MessageElement element) {
                return element.baseClassTag == messageSubClass.baseClassTag;
              }
            ).ToList();
            if (duplicates.Count > 1) {
              problems.Add(
                "Found clashing baseClassTag: baseClass = " +
                message.package.name + "." + message.name +
                ", clashes in : " + String.Join(", ", duplicates.Select(element => element.ToString()).ToArray()) +
                " tag id = " + messageSubClass.baseClassTag
              );
            }
          }
        }
      }
    }

  }

}
