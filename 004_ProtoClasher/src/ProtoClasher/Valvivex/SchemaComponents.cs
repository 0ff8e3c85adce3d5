/*
 * Data classes for schema elements. TopLevelElement carries a package, message or enumeration, and
 * TypeElement gives named types a runtime Type that is resolved lazily.
 */
using JsonFx.Json;
using System;

namespace valvivex {
  public class TopLevelElement : SchemaElement {

	  /// <summary>
	  /// Along with a writer set not to print defaults, as SaveCombined uses, DefaultValue(null)
	  /// keeps unset members out of the JSON.
	  /// </summary>
	  [System.ComponentModel.DefaultValue(null)]
    public PackageElement package;
    [System.ComponentModel.DefaultValue(null)]
    public MessageElement message;
    [System.ComponentModel.DefaultValue(null)]
    public EnumElement enumeration;

    [System.ComponentModel.DefaultValue(null)]
    public string[] dependencies;

    /// <summary>
    /// Checks package, then message, then enumeration; a package element is named "package" rather
    /// than by its package name.
    /// </summary>
    public string Name() {
      if (package != null) { return "package"; }
      if (message != null) { return message.name; }
      if (enumeration != null) { return enumeration.name; }
      return null;
    }

    public override void Sort() {
      if (package != null) { package.Sort(); }
      if (message != null) { message.Sort(); }
      if (enumeration != null) { enumeration.Sort(); }
    }

    public override string ToString() {
      return Name();
    }
  }

  public abstract class TypeElement : SchemaElement {
    public string name;

	  [JsonIgnore]
    public virtual string protobufName { get { return name; } }

    [JsonIgnore]
    public Type type {
      // The first read of a missing type asks schema.Container to ResolveTypes. triedToResolveType
      // is set before that call, so the call happens at most once per element even if the type
      // stays null.
      get {
        if (_type == null && !triedToResolveType && schema != null && schema.Container != null) {
          triedToResolveType = true;
          schema.Container.ResolveTypes();
        }
        return _type;
      }
      set { _type = value; }
    }
    private Type _type;
    private bool triedToResolveType = false;

    [JsonIgnore]
    public PackageElement package;

    [JsonIgnore]
    public SuperSchema schema { get; set; }
  }
}
