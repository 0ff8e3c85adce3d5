/*
 * Holds the top-level message and enumeration elements of one schema file in one package, and
 * registers their types both locally and in the containing HyperSchema. Build passes then fill in
 * derived structure: types are sorted and registered, the database root and its tables are set up,
 * Unknown subtypes are generated for polymorphic messages, oneOf links and inherited fields are
 * added, parents are set and references are resolved. Validate appends human-readable problems to
 * a caller-supplied list rather than throwing. The rest walks messages and generated objects by
 * reflection, keeping the current path on a shared stack of FieldElement or IterateObject entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Reflection;
using JsonFx.Json;

using Path = System.IO.Path;

namespace valvivex {
	public class SuperSchema {
		public const string PACKAGE_FILE = "package.json";

		/// <summary>
		/// Cross-schema type lookups and package-to-schema resolution all go through this
		/// container.
		/// </summary>
		public readonly HyperSchema Container;
		public readonly PackageElement Package;
		/// <summary>
		/// Derived from the schema path without directory or extension, so "defs/game.json" gives
		/// "game".
		/// </summary>
		public readonly string Name;
		public readonly string PrimarySchemaPath;
		public string DefaultDataDir;

		/// <summary>
		/// Keyed by bare type name within this schema only; AddType throws rather than overwrite an
		/// existing key.
		/// </summary>
		public readonly Dictionary<string, TypeElement> Types = new Dictionary<string, TypeElement>();
		/// <summary>
		/// Sorted by name in BuildTypes; Unknown messages generated by BuildPolymorphicUnknowns are
		/// appended afterwards, so they sit after the sorted ones.
		/// </summary>
		public readonly List<TopLevelElement> elements = new List<TopLevelElement>();
		/// <summary>
		/// Only MessageElements that pass through AddType, in registration order.
		/// </summary>
		public readonly List<MessageElement> Messages = new List<MessageElement>();

		/// <summary>
		/// Set either by BuildAutoDatabases or lazily by GetRootMessage; a null result is not
		/// cached, so a schema with no root is searched again on every call.
		/// </summary>
		private MessageElement _rootMessage;

		internal SuperSchema(HyperSchema container, PackageElement pkg, string schemaPath) {
			Container = container;
			Package = pkg;
			PrimarySchemaPath = schemaPath;
			Name = Path.GetFileNameWithoutExtension(schemaPath);
		}

		public string PackageName { get { return Package.name; } }

		/// <summary>
		/// Accepts identifier-style names: "_id2" and "hpMax" pass, while "2id", "my-name" and the
		/// empty string fail.
		/// </summary>
		private static bool IsValidName(string name) {
			return Regex.IsMatch(name, "^[a-zA-Z_][a-zA-Z0-9_]*$");
		}

		/// <summary>
		/// Each check appends to the same list and none stops the others, so the caller sees every
		/// problem in one pass. ValidateReferences reports references whose refInRoot is still
		/// null, so its result depends on ResolveReferences having run.
		/// </summary>
		public void Validate(List<string> problems) {
			ValidateTags(problems);
			ValidateNames(problems);
			ValidateReferences(problems);
			ValidateBaseField(problems);
			ValidateExtensions(problems);
			ValidatePacked(problems);
			ValidateBaseClasses(problems);

			ValidatePolymorphic(problems);
		}

		/// <summary>
		/// JsonIgnore keeps this computed list out of JsonFx serialisation, so the schema graph is
		/// not written out through it.
		/// </summary>
		[JsonIgnore]
		public List<SuperSchema> Dependencies { get { return GetDependencies().ToList(); } }
		/// <summary>
		/// Gets schemas that this depends on.
		/// </summary>
		public IEnumerable<SuperSchema> GetDependencies() {
			// The set removes duplicates when several fields refer to types in the same schema.
			var deps = new HashSet<SuperSchema>();
			foreach (var element in elements) {
				var message = element.message;
				// The type test is false for null, so elements that carry only an enumeration are
				// skipped.
				if (message is MessageElement) {
					foreach (var field in message.fields) {
						if (field.tableType != null && field.tableType.schema != null)
							deps.Add(field.tableType.schema);
					}
				}
			}
			// References to this schema's own types are not dependencies, so this schema is taken
			// out along with null.
			deps.Remove(this);
			deps.Remove(null);
			return deps;
		}

		/// <summary>
		/// Returns null when the referred type is an enumeration or cannot be found.
		/// </summary>
		public MessageElement GetReferringMessage(MessageElement message, FieldElement field) {
			return GetReferringType(message, field) as MessageElement;
		}

		public TypeElement GetReferringType(MessageElement message, FieldElement field) {
			// An explicit tablePackage on the field wins; otherwise the type is looked up in the
			// package of the message that declares the field.
			return GetType(field.table, field.tablePackage ?? message.package.name);
		}

		public MessageElement GetMessage(string name, string packageName) {
			return GetType(name, packageName) as MessageElement;
		}

		/// <summary>
		/// With no package given, the lookup uses this schema's package, but it still goes through
		/// the container, so any schema registered there can answer.
		/// </summary>
		public TypeElement GetType(string name, string packageName = null) {
			return Container.GetType(name, packageName ?? PackageName);
		}

		public MessageElement GetRootMessage() {
			if (_rootMessage == null) {
				// Any element with a non-null database array qualifies here, including an empty
				// one, whereas BuildAutoDatabases only takes a root with at least one table.
				var candidate = elements.Find(candidateElement => candidateElement.message != null && candidateElement.message.database != null);
				_rootMessage = candidate == null ? null : candidate.message;
			}
			return _rootMessage;
		}
		public FieldElement[] GetRootFields() {
			// Single, non-embedded fields of the root, such as the version string. With no root
			// message this throws a NullReferenceException; HasRoot tests for that case.
			return Array.FindAll(GetRootMessage().fields, f => f.contract != FieldContract.Repeated && f.type != FieldType.Embedded);
		}
		public FieldElement[] GetRootObjectFields() {
			// Single embedded messages or repeated scalars; together with the root fields and
			// directory fields this splits the root's fields into three disjoint groups.
			return Array.FindAll(GetRootMessage().fields, f => (f.contract != FieldContract.Repeated && f.type == FieldType.Embedded)
															|| (f.contract == FieldContract.Repeated && f.type != FieldType.Embedded));
		}
		[JsonIgnore]
		public bool HasRoot { get { return GetRootMessage() != null; } }

		public FieldElement[] GetRootDirectoryFields() {
			// Repeated embedded fields, the shape BuildAutoDatabases forces onto every database
			// table entry.
			return Array.FindAll(GetRootMessage().fields, f => f.contract == FieldContract.Repeated && f.type == FieldType.Embedded);
		}

		/// <summary>
		/// The named baseField must be found among the message's own fields; inherited fields are
		/// not searched.
		/// </summary>
		private void ValidateBaseField(List<string> problems) {
			foreach (var element in elements) {
				if (element.message != null && element.message.baseField != null) {
					var field = element.message.fields.FirstOrDefault(item => item.name == element.message.baseField);
					if (field == null) {
						problems.Add(element.message.name + " base field " + element.message.baseField + " missing");
						continue;
					}
				}
			}
		}

		/// <summary>
		/// For each message, tags must be non-zero and unique among fields that have different
		/// names; ForeignRoot fields are exempt from both rules. The suggested free tag is one
		/// above the largest tag seen, so tags 1, 2, 2 and 5 report the collision on 2 with 6 as
		/// the next available.
		/// </summary>
		private void ValidateTags(List<string> problems) {
			var repeated = new List<FieldElement>();
			foreach (var element in elements) {
				if (element.message != null) {
					repeated.Clear();
					var tags = new Dictionary<int, string>();
					var nextLargestAvailableTag = 0;
					foreach (var field in element.message.fields) {
						if (field.type == FieldType.ForeignRoot)
							continue;
						nextLargestAvailableTag = Math.Max(nextLargestAvailableTag, field.tag);
						if (field.tag == 0) {
							problems.Add(element.message.name + "." + field.name + " tag missing!");
							continue;
						}
						// Two entries with the same tag and the same name are not flagged here;
						// ValidateNames reports the repeated name instead.
						if (tags.ContainsKey(field.tag)) {
							if (tags[field.tag] != field.name) {
								repeated.Add(field);
							}
						} else {
							tags.Add(field.tag, field.name);
						}
					}
					if (repeated.Count > 0) {
						nextLargestAvailableTag++;
						foreach (var redundant in repeated) {
							problems.Add(element.message.name + "." + redundant.name + " tag " + redundant.tag + " colliding with " + tags[redundant.tag] + ". The next largest available tag number is: " + nextLargestAvailableTag);
						}
						repeated.Clear();
					}
				}
				// Enumeration values may use tag zero; only negative tags and duplicates are
				// reported.
				if (element.enumeration != null) {
					var tags = new HashSet<int>();
					foreach (var value in element.enumeration.values) {
						if (value.tag < 0) {
							problems.Add(element.enumeration.name + "." + value.name + " tag missing or invalid! Don't use negative numbers.");
							continue;
						}
						if (!tags.Add(value.tag)) {
							problems.Add(element.enumeration.name + "." + value.name + " tag " + value.tag + " duplicate!");
						}
					}
				}
			}
		}
		/// <summary>
		/// The package is the explicit baseClassPackage when set, else the message's own package;
		/// the actual lookup is left to GetBaseClassMessage.
		/// </summary>
		private void ValidateBaseClasses(List<string> problems) {
			foreach (var element in elements) {
				if (element.message != null && element.message.baseClass != null) {
					var packageName = element.message.package.name;
					if (element.message.baseClassPackage != null)
						packageName = element.message.baseClassPackage;
					if (packageName == null) {
						problems.Add("Missing package from " + element.message.name);
						continue;
					}
					var baseMessage = element.message.GetBaseClassMessage();
					if (baseMessage == null) {
						problems.Add("Can't find baseMessage " + element.message.baseClass + " package for " + element.message.name);
						continue;
					}
				}
			}
		}

		private void ValidatePolymorphic(List<string> messages) {
			foreach (var element in elements) {
				if (element.message != null) {
					if (element.message.polymorphic) {
						// The polymorphism container uses these two reserved tag numbers itself,
						// so a polymorphic message may not declare fields with them.
						var existing = element.message.fields.Where(f => f.tag == ValvivexConstants.ReservedFieldNumberPolymorphicContent || f.tag == ValvivexConstants.ReservedFieldNumberPolymorphicId);
						foreach (var e in existing) {
							messages.Add(String.Format("Field tag id {0} {1} is reserved for polymorphism container", e.tag, e.name));
						}
					}
				}
			}
		}
		/// <summary>
		/// Packing is allowed only on repeated fields, and neither packing nor useCsharpList is
		/// accepted on enumeration fields. Because FixFields sets packed on every useCsharpList
		/// field, a single useCsharpList field is reported here as a non-repeated packed field once
		/// FixFields has run.
		/// </summary>
		private void ValidatePacked(List<string> problems) {
			foreach (var element in elements) {
				if (element.message != null) {
					foreach (var field in element.message.fields) {
						if (field.packed) {
							if (!field.IsRepeated) {
								problems.Add("Only repeated fields can be packed: " + element.message.name + " '" + field.name + "'");
							}
							if (field.type == FieldType.Enumeration) {
								problems.Add("Sorry I was lazy, please add packing support for enums, it'll save you maybe 50% data, only CS support needed: " + element.message.name + " '" + field.name + "'");
							}
						}
						if (field.useCsharpList) {
							if (field.type == FieldType.Enumeration) {
								problems.Add("Sorry I was lazy, please add useCsharpList support for enums" + element.message.name + " '" + field.name + "'");
							}
						}
					}
				}
			}
		}

		private void ValidateNames(List<string> problems) {
			var usedNames = new HashSet<string>();
			foreach (var element in elements) {
				if (element.message != null) {
					if (!IsValidName(element.message.name)) {
						problems.Add("Invalid message name: '" + element.message.name + "'");
					}
					// Field names need only be unique within one message, so the set is reset for
					// each message.
					usedNames.Clear();
					foreach (var field in element.message.fields) {
						if (!IsValidName(field.name)) {
							problems.Add(element.message.name + " invalid value name: '" + field.name + "'");
						}
						if (usedNames.Contains(field.name)) {
							problems.Add(element.message.name + "." + field.name + " field name already used.");
						} else {
							usedNames.Add(field.name);
						}
					}
				}
				if (element.enumeration != null) {
					var enumer = element.enumeration;
					if (!IsValidName(enumer.name)) {
						problems.Add("Invalid field name: '" + enumer.name + "'");
					}
					if (enumer.values.Length == 0) {
						problems.Add("Enumeration '" + enumer.name + "' has no values.");
					}
					// The default must be present and must name one of the declared values.
					if (String.IsNullOrEmpty(enumer.defaultValue)) {
						problems.Add("Enumeration '" + enumer.name + "' requires default value.");
					} else {
						if (Array.Find(enumer.values, e => e.name == enumer.defaultValue) == null) {
							problems.Add("Enumeration '" + enumer.name + "' has invalid default value: '" + enumer.defaultValue + "'.");
						}
					}

					// Every tag is recorded, including negative ones, but a negative tag is
					// reported as invalid before the conflict test, so two values at -1 give two
					// invalid-tag problems and no conflict.
					var tags = new List<int>();
					foreach (var value in enumer.values) {
						if (!IsValidName(value.name)) {
							problems.Add("Enumeration '" + enumer.name + " invalid value name: '" + value.name + "'");
						}
						if (value.tag < 0) {
							problems.Add("Enumeration '" + enumer.name + " invalid tag name: '" + value.name + "'");
						} else if (tags.Contains(value.tag)) {
							problems.Add("Enumeration '" + enumer.name + " tag conflict: '" + value.tag + "'");
						}
						tags.Add(value.tag);
					}
				}
			}
		}

		internal void BuildTypes(List<string> problems) {
			// Elements are ordered by message name, else enumeration name, so registration and
			// every later pass run in name order regardless of declaration order. An element with
			// neither sorts as the empty string, ahead of the others.
			elements.Sort((x, y) => {
				var xname = x.message == null ? (x.enumeration == null ? string.Empty : x.enumeration.name) : x.message.name;
				var yname = y.message == null ? (y.enumeration == null ? string.Empty : y.enumeration.name) : y.message.name;
				return xname.CompareTo(yname);
			});
			foreach (var item in elements) {
				item.Sort();
			}
			BuildTypes();
		}
		internal void BuildAutoTypes(List<string> problems) {
			// Order matters. The database pass fixes the root and forces table entries to repeated
			// embedded before FixFields clears useCsharpList on them. Unknown subtypes are
			// generated before BuildAutoOneOf so they are registered as subclasses like any other.
			// ResolveParents runs last so that fields present at that point, including added oneOf
			// fields, get their Parent.
			BuildAutoDatabases(problems);
			FixFields();
			BuildPolymorphicUnknowns(problems);
			BuildAutoOneOf(problems);
			ResolveParents(problems);
		}
		internal void BuildReferences(List<string> problems) {
			ResolveReferences(problems);
		}

		internal void ResolveParents(List<string> problems) {
			foreach (var element in elements) {
				if (element.message is MessageElement) {
					foreach (var field in element.message.fields) {
						// The back-link is what GetElementStack and other callers read through
						// field.Parent.
						field.Parent = element.message;
					}
				}
			}
		}

		/// <summary>
		/// For each field, a Reference is first bound to a table column in the root database of its
		/// target package. An embedded field is then resolved to its type through several
		/// fallbacks, an embedded enumeration is turned into an Enumeration field, and enumeration
		/// defaults are checked. The resulting tableType is stored on the field even when it is
		/// null.
		/// </summary>
		internal void ResolveReferences(List<string> problems) {
			foreach (var element in elements) {
				if (element.message != null) {
					foreach (var field in element.message.fields) {
						// Writes a console line when a field has exactly this name; it has no
						// other effect on resolution.
						if (field.name == "refTypeInAnotherPackage") {
							Console.Out.WriteLine("Resolve it");
						}

						if (field.type == FieldType.Reference) {
							// Without an explicit tablePackage, the reference targets the package
							// of the schema that owns the field.
							var packageName = field.tablePackage ?? field.schema.PackageName;
							var otherSchema = Container.GetSchemaByPackage(packageName);
							if (otherSchema == null || otherSchema.GetRootMessage() == null) {
								problems.Add("Root not found for : " + field.table + " in " + packageName + " - referenced from " + PackageName + " -> " + element.message.name + " -> " + field.name);
								continue;
							}
							field.refInRoot = otherSchema.GetRootMessage().GetDatabaseField(field.table, field.tableField);
							if (field.refInRoot == null) {
								if (String.IsNullOrEmpty(field.tableField)) {
									problems.Add(element.message.name + "." + field.name + " column to non-existant table column " + field.table + "." + field.column);
								} else {
									problems.Add(element.message.name + "." + field.name + " column to non-existant table column " + field.table + "." + field.column + " (tableField:" + field.tableField + ")");
								}
								continue;
							}
							if (String.IsNullOrEmpty(field.tableField)) {
								// With no tableField, the reference is ambiguous if the root holds
								// another table of the same type. For example, two root tables
								// "items" and "oldItems" both of type Item would make a reference
								// to Item ambiguous.
								if (Array.Exists(otherSchema.GetRootMessage().fields, f=> (f.contract == FieldContract.Repeated && f.type == FieldType.Embedded && f != field.refInRoot && f.table == field.table))) {
									problems.Add(element.message.name + "." + field.name + "'s reference type " + field.table + " has more than one table, please specify tableField in reference.");
									continue;
								}
							}
							if (field.tableType == null) {
								// The referenced column's own type is reused when already
								// resolved; otherwise it is looked up by the column's table in the
								// package that owns that column.
								var otherPackage = field.refInRoot.tablePackage ?? field.refInRoot.schema.PackageName;
								field.tableType = field.refInRoot.tableType ?? GetType(field.refInRoot.table, otherPackage);
							}
						}

						var tablePackage = field.tablePackage ?? element.message.package.name;
						var tableType = field.tableType ?? GetReferringType(element.message, field);

						if (field.type == FieldType.Embedded) {
							if (tableType == null) {
								// This fallback matches by bare name among this schema's own
								// elements, ignoring the field's package.
								var isolatedTable = elements.Find(o => (o.message != null && o.message.name == field.table) || (o.enumeration != null && o.enumeration.name == field.table));
								if (isolatedTable != null) {
									if (isolatedTable.enumeration != null)
										tableType = isolatedTable.enumeration;
									else
										tableType = isolatedTable.message;
									if (tableType is EnumElement && !String.IsNullOrEmpty(field.tablePackage)) {
										// For example, PackageName "game" and tablePackage "items"
										// give "game.items".
										field.tablePackage = PackageName + "." + field.tablePackage;
									}
								}
							}
							if (tableType == null) {
								if (field.table.EndsWith("TO")) {
									var realFieldName = field.table.Substring(0, field.table.Length - 2); // Removes "TO" - fixes a common error where fields (incorrectly) implement RatioTO objects directly.
									// With table "RatioTO", the lookup tries "Ratio"; the field's
									// table is renamed only when that lookup succeeds.
									tableType = GetType(realFieldName, tablePackage);
									if (tableType != null) {
										field.table = realFieldName;
									}
								}
							}
							if (tableType == null) {
								problems.Add("Type not found: " + field.table + " in " + tablePackage + " - referenced from " + PackageName + " -> " + element.message.name + " -> " + field.name);
							} else {
								if (tableType is EnumElement) {
									// Converting the type here lets the enumeration block below
									// apply its default and validity checks to this field.
									field.type = FieldType.Enumeration;
								}
							}
						}

						if (field.type == FieldType.Enumeration) {
							var enumType = tableType as EnumElement;
							if (enumType != null) {
								// A field without its own default takes the enumeration's default,
								// and the check below then confirms that the name is among the
								// values.
								if (field.defaultValue == null) {
									field.defaultValue = enumType.defaultValue;
								}
								if (Array.Find(enumType.values, e => e.name == (string)field.defaultValue) == null) {
									problems.Add(element.message.name + "." + field.name + " has invalid defaultValue: " + field.defaultValue);
								}
							} else {
								problems.Add(element.message.name + "." + field.name + " refers to non-enum " + field.table);
							}
						}

						field.tableType = tableType;
					}
				}
			}
		}

		private void ValidateReferences(List<string> problems) {
			// Primary-key rules apply only when this schema has a database root: keys must be
			// String or Uint32 and must not be repeated.
			var rootMessage = GetRootMessage();
			foreach (var element in elements) {
				if (element.message != null) {
					foreach (var field in element.message.fields) {
						if (element.message.primaryKey == field.name && rootMessage != null) {
							if (field.type != FieldType.String && field.type != FieldType.Uint32) {
								problems.Add("Only support strings or numerics for primary keys: " + element.message.name + "." + field.name);
							}
							if (field.contract == FieldContract.Repeated) {
								problems.Add("Primary keys cannot be repeated: " + element.message.name + "." + field.name);
							}
						}
						// References that ResolveReferences already could not bind are reported
						// again here with a different message.
						if (field.type == FieldType.Reference && field.refInRoot == null) {
							problems.Add(element.message.name + "." + field.name + " root not Found " + field.table + "." + field.column);
						}
					}
				}
			}
		}

		/// <summary>
		/// Each root field that names a table must resolve to a message, not an enumeration, in the
		/// field's package or the root's package.
		/// </summary>
		private void ValidateExtensions(List<string> problems) {
			var root = GetRootMessage();
			if (root == null) {
				return;
			}
			foreach (var field in root.fields) {
				if (field.type == FieldType.ForeignRoot) {
					continue;
				}
				if (field.table == null) {
					continue;
				}
				var message = GetMessage(field.table, field.tablePackage ?? root.package.name);
				if (message == null) {
					problems.Add("Couldn't find message " + field.table);
					continue;
				}
			}
		}

		/// <summary>
		/// An element that carries both an enumeration and a message registers both; a null element
		/// is only logged.
		/// </summary>
		private void BuildTypes() {
			foreach (var element in elements) {
				if (element != null) {
					if (element.enumeration != null) {
						AddType(element.enumeration);
					}
					if (element.message != null) {
						AddType(element.message);
					}
				} else {
					Console.Error.WriteLine("Empty element");
				}
			}
		}
		private void FixFields() {
			foreach (var element in elements) {
				if (element.message != null) {
					foreach (var field in element.message.fields) {
						// Extension dictionaries are always repeated, and useCsharpList always
						// implies packed.
						if (field.type == FieldType.ExtensionDictionary) {
							field.contract = FieldContract.Repeated;
						}
						if (field.useCsharpList) {
							field.packed = true;
						}
					}
					if (element.message.database != null) {
						foreach (var table in element.message.database) {
							// Database table entries never use the C# list form, whatever the
							// schema declared.
							table.useCsharpList = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// The first message with a non-empty database becomes the root; any later one is reported.
		/// The root must have a String field "version". Each database entry becomes a repeated
		/// embedded field whose table type must have a primary key, and it gets an index on that
		/// key.
		/// </summary>
		private void BuildAutoDatabases(List<string> problems) {
			foreach (var element in elements) {
				if (element.message != null && element.message.database != null && element.message.database.Length > 0) {
					if (_rootMessage != null) {
						problems.Add("Multiple database root found. " + _rootMessage.name + " VS " + element.message.name);
					} else {
						_rootMessage = element.message;
					}
					Console.Out.WriteLine("Processing " + element.message.name);
					var ver = Array.Find(element.message.fields, f => f.name == "version");
					if (ver == null || ver.type != FieldType.String) {
						problems.Add("Root database schema '" + element.message.name + "' requires a String field named 'version' for consistancy.");
					}

					foreach (var field in element.message.database) {
						// Forcing this shape is what makes the entry show up in
						// GetRootDirectoryFields and in the ambiguity check of ResolveReferences.
						field.contract = FieldContract.Repeated;
						field.type = FieldType.Embedded;
						var tablePackageName = field.tablePackage ?? element.message.package.name;
						var tableMessage = GetMessage(field.table, tablePackageName);
						if (tableMessage == null) {
							problems.Add("Message not found for " + tablePackageName + " - " + (field.table != null ? field.table : field.name + " (table field not set)"));
							continue;
						}
						if (tableMessage.GetPrimaryKey() == null) {
							problems.Add("Database table has no primary. table name: '" + field.name + "' for type: " + tablePackageName + " - " + field.table + " - You can just add a field named 'id'");
							continue;
						}

						// embedded tables always contain the id index.
						var referenceField = element.message.EnsureFieldExists(field);

						// For a table field whose singular form is "item" and a key named "id",
						// the index is named "itemById" and covers the "id" field.
						var index = new IndexField {
							name = (field.name.ToSingular() + "By" + tableMessage.GetPrimaryKey().name.UpperInitial()).LowerInitial(),
							fields = new[] { tableMessage.GetPrimaryKey().name }
						};

						// The index is added only when no index of that name exists, so running
						// this pass again does not duplicate it.
						if (referenceField.indexes.Count(i => i.name == index.name) == 0)
							referenceField.AddIndex(index);
					}
				}
			}
		}
		/// <summary>
		/// Builds the polymorphic unknowns.
		/// </summary>
		/// <param name="problems">Problems.</param>
		private void BuildPolymorphicUnknowns(List<string> problems) {
			// Subtypes of a polymorphic base may not take the reserved unknown tag unless their
			// name starts with "Unknown", and only the base itself may take the reserved default
			// tag. For each polymorphic message without an explicit Unknown subtype, an Unknown
			// subtype carrying the reserved unknown tag is generated and registered. Finally,
			// baseClassTag must be unique among the siblings and the base.
			var unknownTypes = new List<MessageElement>();
			foreach (var element in elements) {
				if (element.message != null) {
					var baseMessage = element.message.GetBaseClassMessage();
					if (baseMessage != null && baseMessage.polymorphic) {
						if (element.message.baseClassTag == ValvivexConstants.ReservedBaseClassTagUnknown && !element.message.name.StartsWith("Unknown")) {
							problems.Add("Subtypes cannot use baseClassTag " + ValvivexConstants.ReservedBaseClassTagUnknown + " is reserved for unknown subclass types. Type: " + element.message.name);
						}
						if (element.message.baseClassTag == ValvivexConstants.ReservedBaseClassTagDefault && element.message.name != baseMessage.name) {
							problems.Add("Subtypes cannot use baseClassTag " + ValvivexConstants.ReservedBaseClassTagDefault + " is reserved for the default class types. Type: " + element.message.name + " conflicts with base type " + baseMessage.name);
						}
					}
				}
			}
			foreach (var element in elements) {
				if (element.message != null && element.message.polymorphic) {
					var messageEl = element.message as MessageElement;
					// An explicit Unknown type is looked up by the name "Unknown" plus the base
					// name, in the base's own package.
					var unknown = GetMessage("Unknown" + messageEl.name, messageEl.package.name);
					if (unknown != null) {
						// Unknown must be at tag zero!
						if (unknown.baseClassTag != ValvivexConstants.ReservedBaseClassTagUnknown) {
							problems.Add("Explicit Unknown has incorrect baseClassTag Type: " + element.message.name + ", " + ValvivexConstants.ReservedBaseClassTagUnknown);
						}
						continue;
					}
					unknownTypes.Add(new MessageElement() {
						baseClassPackage = (messageEl.package.name),
						baseClass = (messageEl.name),
						name = ("Unknown" + messageEl.name),
						baseClassTag = (ValvivexConstants.ReservedBaseClassTagUnknown),
						package = (messageEl.package)
					});
				}
			}
			// New elements are collected first and added only after the loop above, since adding
			// to elements while iterating it with foreach would throw.
			foreach (var message in unknownTypes) {
				AddType(message);
				elements.Add(new TopLevelElement() {
					message = (message)
				});
			}
			// Check for unique tags!
			foreach (var element in elements) {
				if (element.message != null) {
					var baseMessage = element.message.GetBaseClassMessage();
					if (baseMessage != null && baseMessage.polymorphic) {
						// The base itself is included through its name, so a subtype that shares
						// the base's tag is reported. Each conflicting pair of subtypes is
						// reported twice, once from each side.
						var conflicts = elements.Where(e => e.message != null &&
							(e.message.baseClass == element.message.baseClass || e.message.name == element.message.baseClass) &&
							e.message != element.message &&
							e.message.baseClassTag == element.message.baseClassTag);
						foreach (var conflict in conflicts) {
							problems.Add("Duplicate baseClassTag found. " + element.message.name + " tag " + element.message.baseClassTag + " conflicts with " + conflict.message.name);
						}
					}
				}

			}
		}
		/// <summary>
		/// A subtype of a polymorphic base receives the base's fields as inherited fields and is
		/// registered on the base. A subtype of a non-polymorphic base becomes a oneOf entry on the
		/// base, keyed by its name and tagged with its baseClassTag. Each message's declared oneOf
		/// entries are then resolved, and the targets are linked back to it as their base.
		/// </summary>
		private void BuildAutoOneOf(List<string> problems) {
			foreach (var element in elements) {
				if (element.message != null) {
					var baseMessage = element.message.GetBaseClassMessage();

					if (baseMessage != null) {
						if (baseMessage.polymorphic) {
							foreach (var field in baseMessage.fields) {
								AddInheritedField(element.message, field);
							}
							baseMessage.RegisterSubClass(element.message);
						} else {
							// This section adds the unknown types to the *base* message
							if (element.message.baseClassTag != ValvivexConstants.ReservedBaseClassTagUnknown) {
								FieldElement oneOf = null;
								if (baseMessage.oneOf != null) {
									oneOf = Array.Find(baseMessage.oneOf, f => f.table == element.message.name);
									if (oneOf != null) {
										if (oneOf.tag != element.message.baseClassTag && problems != null) {
											problems.Add("Mismatch of " + element.message.name + " baseClassTag " + element.message.baseClassTag + " and tag found in " + element.message.baseClass + " " + oneOf.tag);
										}
									}
								} else {
									baseMessage.oneOf = new FieldElement[0];
								}
								if (oneOf == null) {
									// The array grows by one for each new subtype, so a base with
									// two entries gets the new one at index 2 and a length of 3.
									var fieldIndex = baseMessage.oneOf.Length;
									Array.Resize(ref baseMessage.oneOf, fieldIndex + 1);
									// This is set to the base's package, but the block below
									// overwrites it with the subtype's package whenever the two
									// differ.
									string packageName = null;
									if (element.message.package.name != baseMessage.package.name) {
										packageName = baseMessage.package.name;
									}
									baseMessage.oneOf[fieldIndex] = oneOf = new FieldElement() {
										type = FieldType.Embedded,
										table = element.message.name,
										tablePackage = packageName,
										tag = element.message.baseClassTag,
										oneOfType = true,
										tableType = element.message,
										Parent = baseMessage
									};
								}
								// New and already declared entries are normalised alike: optional,
								// embedded and named after their target table.
								oneOf.oneOfType = true;
								oneOf.contract = FieldContract.Optional;
								oneOf.name = oneOf.table;
								oneOf.type = FieldType.Embedded;
								baseMessage.EnsureFieldExists(oneOf);

								// Fix the tablePackage in case the subtype is in a different package.
								if (baseMessage.package.name != element.message.package.name) {
									oneOf.tablePackage = element.message.package.name;
								}
							}
						}
					}
					// Entries appended by the subtype pass above are revisited here only when the
					// base sorts after its subtypes in elements.
					if (element.message.oneOf != null) {
						foreach (var oneOf in element.message.oneOf) {
							var message = GetMessage(oneOf.table, oneOf.tablePackage ?? element.message.package.name);
							if (message == null) {
								problems.Add("Can't find oneOf link from " + element.message.name + " to " + oneOf.table);
								continue;
							}
							oneOf.oneOfType = true;
							oneOf.contract = FieldContract.Optional;
							oneOf.name = oneOf.table;
							oneOf.tableType = message;
							oneOf.Parent = element.message;
							oneOf.type = FieldType.Embedded;
							element.message.EnsureFieldExists(oneOf);
							// A oneOf target with no base class adopts this message as its base.
							// If it lives in another package, it records this schema's package as
							// its base package, and the entry points to the target's package.
							if (message.baseClass == null) {
								message.baseClass = element.message.name;
							}
							if (message.package != null) {
								if (message.package.name != PackageName) {
									message.baseClassPackage = PackageName;
									oneOf.tablePackage = message.package.name;
								}
							} else {
								message.package = element.message.package;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A field with the same name is replaced in place; otherwise the array is copied into one
		/// that is one element longer. Adding "hp" to [id, name] gives [id, name, hp], and adding
		/// "name" again leaves three entries.
		/// </summary>
		private FieldElement AddInheritedField(MessageElement message, FieldElement inheritField) {
			if (message.inheritedFields == null)
				message.inheritedFields = new FieldElement[0];
			var index = Array.FindIndex(message.inheritedFields, m => m.name == inheritField.name);
			if (index < 0) {
				var addField = inheritField;
				var old = message.inheritedFields;
				message.inheritedFields = new FieldElement[old.Length + 1];
				old.CopyTo(message.inheritedFields, 0);
				message.inheritedFields[old.Length] = addField;
			} else {
				message.inheritedFields[index] = inheritField;
			}
			return inheritField;
		}

		private void AddType(TypeElement typeElement) {
			// The package and schema are stamped onto the type here, replacing any earlier values,
			// so a type always reports the schema that registered it.
			typeElement.package = Package;
			typeElement.schema = this;
			if (Types.ContainsKey(typeElement.name)) {
				// Duplicate names within one schema are fatal and throw, unlike the problems that
				// validation only collects.
				throw new Exception("Multiple types with the same name in schema. " + typeElement.name);
			}
			Types.Add(typeElement.name, typeElement);
			Container.AddType(typeElement);
			if (typeElement is MessageElement) {
				Messages.Add(typeElement as MessageElement);
			}
		}

		/// <summary>
		/// Splits a dotted path and finds each part among the current message's own and inherited
		/// fields. It moves into the referred message whenever the field names a table, so
		/// "stats.hp" yields the stats field and then hp within the stats message. An unknown part
		/// throws. By default, a field that is its parent's baseField or that matches its parent's
		/// baseClassTag is left out of the result.
		/// </summary>
		public List<FieldElement> GetElementStack(MessageElement message, string pathStr, bool skipBaseFields = true) {
			var path = pathStr.Split('.');
			var elementStack = new List<FieldElement>(path.Length);
			foreach (var pathPart in path) {
				var elem = Array.Find(message.GetAllFields(), candidateField => candidateField.name == pathPart);
				if (elem == null) {
					throw new Exception("Invalid path '" + pathStr + "' - couldn't find " + pathPart + " in " + message.name);
				}
				if (!String.IsNullOrEmpty(elem.table)) {
					message = GetReferringMessage(message, elem);
				}
				if (!skipBaseFields || (elem.Parent.baseField != elem.name && elem.Parent.baseClassTag != elem.tag)) {
					elementStack.Add(elem);
				}
			}

			return elementStack;
		}

		/// <summary>
		/// Depth-first over single embedded fields; repeated fields and scalars are leaves. The
		/// same list instance is yielded each time and changed again afterwards, so a caller that
		/// keeps a path must copy it.
		/// </summary>
		public IEnumerable<List<FieldElement>> WalkEmbedded(MessageElement message, List<FieldElement> elementStack = null) {
			if (elementStack == null) {
				elementStack = new List<FieldElement>();
			}

			foreach (var field in message.GetAllFields()) {
				elementStack.Add(field);
				if (field.type == FieldType.Embedded && field.contract != FieldContract.Repeated) {
					foreach (var childValue in WalkEmbedded(GetReferringMessage(message, field), elementStack)) {
						yield return childValue;
					}
				} else {
					yield return elementStack;
				}
				elementStack.RemoveAt(elementStack.Count - 1);
			}
		}
		public void WalkEmbedded(MessageElement message, Func<List<FieldElement>, bool> callback, List<FieldElement> elementStack = null) {
			if (elementStack == null) {
				elementStack = new List<FieldElement>();
			}

			foreach (var field in message.GetAllFields()) {
				var orgDepth = elementStack.Count;
				elementStack.Add(field);
				// A field matched by the message's baseClassTag or baseField counts as a key and
				// is dropped from the stack before descending, so its children appear without it
				// in their paths.
				var isPrimaryKey = message.baseClassTag == field.tag || message.baseField == field.name;
				if (field.type == FieldType.Embedded && field.contract != FieldContract.Repeated) {
					// For single embedded fields, the callback's return value decides whether the
					// walk descends into the referred message.
					if (callback(elementStack)) {
						if (isPrimaryKey) {
							elementStack.RemoveAt(orgDepth);
						}
						WalkEmbedded(GetReferringMessage(message, field), callback, elementStack);
					}
				} else {
					callback(elementStack);
				}
				// Removing everything back to the depth before this field undoes both the push and
				// any entries the recursion left behind.
				while (elementStack.Count > orgDepth) {
					elementStack.RemoveAt(orgDepth);
				}
			}
		}

		/// <summary>
		/// Combinable results for WalkAll operations: DontRecurse stops descent into an embedded
		/// value, and Updated writes the entry's value back to its owner.
		/// </summary>
		[Flags]
		public enum WalkResult {
			Continue = 0,
			DontRecurse = 1,
			Updated = 2,
			UpdatedDontRecurse = Updated | DontRecurse
		}

		/// <summary>
		/// Strings become empty rather than going through Activator, which would need a
		/// parameterless constructor. Other types are built that way and then get their required
		/// embedded fields filled in.
		/// </summary>
		public object CreateInstance(Type type, MessageElement message) {
			if (type == typeof(string)) {
				return String.Empty;
			}
			object obj = null;

			if (obj == null) {
				obj = Activator.CreateInstance(type);
				PopulateDefault(obj, message);
			}
			return obj;
		}
		/// <summary>
		/// Only required embedded fields that have a reflection FieldInfo are filled, each with a
		/// new instance of its referred message, built recursively through CreateInstance.
		/// </summary>
		public void PopulateDefault(object obj, MessageElement message) {
			if (message != null)
				foreach (var field in message.fields) {
					if (field.type == FieldType.Embedded) {
						if (field.contract == FieldContract.Required) {
							if (field.field != null) {
								field.field.SetValue(obj, CreateInstance(field.field.FieldType, GetReferringMessage(message, field)));
							}
						}
					}
				}
		}

		/// <summary>
		/// The stack starts with an entry for the root object that has no field, and each visited
		/// field pushes one entry. A repeated field first calls the operation with the whole list
		/// and then once per element with its index. The result of each call decides writeback and
		/// recursion.
		/// </summary>
		public void WalkAll(MessageElement message, object obj, Func<List<IterateObject>, WalkResult> operation, List<IterateObject> stack = null) {
			if (obj == null) {
				return;
			}
			if (stack == null) {
				stack = new List<IterateObject>() { new IterateObject() { value = obj } };
			}
			foreach (var field in message.GetAllFields(obj)) {
				if (field.field == null) {
					continue;
				}
				var currentIterator = new IterateObject() { field = field, value = field.field.GetValue(obj) };
				var currentIndex = stack.Count;
				stack.Add(currentIterator);
				if (field.contract == FieldContract.Repeated) {
					var res = operation(stack);
					// The list is read after the first operation call, so an operation that
					// replaces currentIterator.value there iterates the new list and has it stored
					// on the object below.
					var list = (System.Collections.IList)currentIterator.value;
					for (int i = 0; i < list.Count; i++) {
						var index = new IterateObject() { field = field, value = list[i], index = i };
						var stackIndex = stack.Count;
						stack.Add(index);
						res = operation(stack);
						if ((res & WalkResult.Updated) != 0) {
							// An updated element is written back by its index into the list.
							list[i] = index.value;
						}
						if (field.type == FieldType.Embedded && (res & WalkResult.DontRecurse) == 0) {
							WalkAll(field.tableMessage, index.value, operation, stack);
						}
						stack.RemoveAt(stackIndex);
					}
					if (currentIterator.value != null) {
						field.field.SetValue(obj, currentIterator.value);
					}
				} else {
					var res = operation(stack);
					if ((res & WalkResult.Updated) != 0) {
						// The entry just below this one holds the object that owns the field, so
						// this is the same object as obj.
						object parent = stack[currentIndex - 1].value;
						field.field.SetValue(parent, currentIterator.value);
					}
					if (field.type == FieldType.Embedded && (res & WalkResult.DontRecurse) == 0) {
						WalkAll(field.tableMessage, currentIterator.value, operation, stack);
					}
				}
				stack.RemoveAt(currentIndex);
			}
		}

		/// <summary>
		/// One step of a walk path: the field (null for the root entry), the value at that step,
		/// and the list index, which stays -1 unless the value is an element of a repeated field.
		/// </summary>
		public class IterateObject {
			public FieldElement field;
			public object value;
			public int index = -1;
			/// <summary>
			/// A repeated field's list entry gives its name. An embedded value whose message has a
			/// primary key gives that key's value, and other list elements give their index.
			/// Because String.Join treats the root's null as empty, a path reads like
			/// "/items/sword".
			/// </summary>
			public string GetPathElement() {
				if (field == null) return null;
				if (field.contract == FieldContract.Repeated && index == -1) return field.name;
				if (field.type == FieldType.Embedded && field.tableMessage != null && !String.IsNullOrEmpty(field.tableMessage.primaryKey)) {
					var primaryKey = field.tableMessage.GetPrimaryKey();
					if (primaryKey != null && primaryKey.field != null) {
						return String.Empty + primaryKey.field.GetValue(value);
					}
				}
				if (field.contract == FieldContract.Repeated && index >= 0) return index.ToString();
				return field.name;
			}
			/// <summary>
			/// Always uses list positions, never key values, so the result reads like "/items/3".
			/// </summary>
			public string GetIndexedPathElement() {
				if (field == null) return null;
				if (field.contract == FieldContract.Repeated && index >= 0) return index.ToString();
				return field.name;
			}
			public static string BuildPathFromStack(List<IterateObject> stack) {
				return String.Join("/", stack.Select(e => e.GetPathElement()).ToArray());
			}
		}
		/// <summary>
		/// Unlike WalkAll, this uses only the message's own fields, not inherited ones. A repeated
		/// field without generated FieldInfo throws, while a single one is skipped. One entry is
		/// reused per field, with its index rising from -1 so the first element is at 0. Only
		/// non-embedded values are yielded, and the shared stack is yielded each time.
		/// </summary>
		public IEnumerable<List<IterateObject>> IterateObjectRecursive(MessageElement message, object obj, List<IterateObject> stack = null) {
			if (obj == null)
				yield break;
			if (stack == null) 
				stack = new List<IterateObject>() { new IterateObject() { value = obj } };
			foreach (var field in message.fields) {
				var currentIterator = new IterateObject() { field = field };
				var currentIndex = stack.Count;
				stack.Add(currentIterator);

				if (field.contract == FieldContract.Repeated) {
					if (field.field == null)
						throw new Exception("Cannot iterate this type as a field is missing from the generated code. Did you forget to codegen " + message.name + "." + field.name + " ?");
					var list = (System.Collections.IList)field.csGetValue(obj);
					for (var i = 0; i < list.Count; i++) {
						currentIterator.index++;
						currentIterator.value = list[currentIterator.index];
						if (field.type == FieldType.Embedded) {
							foreach (var childValue in IterateObjectRecursive(field.tableMessage, currentIterator.value, stack)) {
								yield return childValue;
							}
						} else {
							yield return stack;
						}
					}
				}else if (field.field != null) {
					currentIterator.value = field.field.GetValue(obj);
					if (field.type == FieldType.Embedded) {
						foreach (var childValue in IterateObjectRecursive(field.tableMessage, currentIterator.value, stack)) {
							yield return childValue;
						}
					} else {
						yield return stack;
					}
				}
				stack.RemoveAt(currentIndex);
			}
		}
		public void TransformAll(object root, Func<List<IterateObject>, bool> transform) {
			// Each yielded stack ends in a leaf entry whose owner is the entry below it; a true
			// result writes the possibly changed value back, into the list slot for elements of
			// repeated fields.
			foreach (var childValue in IterateObjectRecursive(GetRootMessage(), root)) {
				if (transform(childValue)) {
					var it = childValue[childValue.Count - 1];
					var parent = childValue[childValue.Count - 2].value;
					if (it.field.contract == FieldContract.Repeated) {
						var list = (System.Collections.IList)it.field.field.GetValue(parent);
						list[it.index] = it.value;
					} else {
						it.field.csSetValue(parent, it.value);
					}
				}
			}
		}
		/// <summary>
		/// Returns the name derived from the schema file.
		/// </summary>
		public override string ToString() { return Name; }
	}
}
