/*
 * Turns the text of a proto2-style schema into a flat list of TopLevelElement values, one for each
 * package statement, message and enum. A cursor (index) into srcText moves forward as each
 * construct is matched. Every reader works on the substring from that cursor, so each one must
 * advance index by exactly what it consumed. ReadNextRoot dispatches on the leading keyword, and
 * messages read their members through ReadNextField and ReadField. Enums declared inside a message
 * are emitted as their own top-level elements, tagged with the message name.
 */
using JsonFx.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace valvivex {
  public class ProtoParser {

    string srcText;
    /// <summary>
    /// Position of the next unread character in srcText; every reader advances it past what its
    /// regex matched.
    /// </summary>
    int index = 0;
    private List<TopLevelElement> result;
    /// <summary>
    /// First package name seen in this parse; a later package statement with a different name
    /// throws.
    /// </summary>
    private string packageName;
    private List<FieldElement> fieldsToResolve = new List<FieldElement>();

    public ProtoParser() {

    }

    public static List<TopLevelElement> Parse(string text) {
      return new ProtoParser().ParseTxt(Utils.StripComments(text));
    }

    public static List<TopLevelElement> ParseCommentStripped(string text) {
      return new ProtoParser().ParseTxt(text);
    }

    /// <summary>
    /// Resets the cursor and result so the instance starts clean, then reads root constructs until
    /// ReadNextRoot reaches the end of the text.
    /// </summary>
    private List<TopLevelElement> ParseTxt(string srcText) {
      this.srcText = srcText;
      index = 0;
      result = new List<TopLevelElement>();
      do {
      } while (ReadNextRoot());
      ResolveReferences();
      return result;
    }

    private bool ReadNextRoot() {
      SkipWhiteSpace();
      if (srcText.Length == index) {
        return false;
      }
      // The rest of the text from the cursor. The keyword checks below include a trailing space,
      // so an identifier such as "messages" is not taken for "message".
      var text = srcText.Substring(index);

      if (text.StartsWith("package ")) {
        ParsePackageName(text);
        return true;
      }
      if (text.StartsWith("option ")) {
        SkipLine(text);
        return true;
      }
      if (text.StartsWith("import ")) {
        SkipLine(text);
        return true;
      }

      if (text.StartsWith("message ")) {
        ParseMessageGroup(text);
        return true;
      }

      if (text.StartsWith("enum ")) {
        ParseEnumGroup(text);
        return true;
      }
      Err("Unhandled type: " + text);
      return false;
    }

    private void SkipWhiteSpace() {
      while (srcText.Length > index && char.IsWhiteSpace(srcText[index])) {
        index++;
      }
    }

    private void ParsePackageName(string text) {
      // The match is not anchored, so it finds the first package statement in the remaining text;
      // e.g. "package game.data;" captures "game.data".
      var m = Regex.Match(text, "package ([\\w.]+)?;");
      if (m == null || !m.Success) {
        Err("Bad message");
      }
      var pkg = m.Groups[1].ToString();
      if (packageName != null && packageName != pkg) {
        Err("Does not support multiple packages yet " + packageName + " vs " + pkg);
      }
      packageName = pkg;

      // SourceProtoText holds the whole parsed text, not just the package line.
      result.Add(new TopLevelElement {
        package = new PackageElement() {
          name = pkg,
          SourceProtoText = srcText
        }
      });

      index += m.Value.Length;
    }

    private void SkipLine(string text) {
      // Consumes everything up to and including the first semicolon, so an option or import is
      // skipped as one statement.
      var m = Regex.Match(text, ".*?;");
      if (!m.Value.StartsWith("option ") && !m.Value.StartsWith("import ")) {
        Console.WriteLine("Skip proto line: " + m.Value);
      }

      index += m.Value.Length;
    }

    /// <summary>
    /// Reads "enum Name {", then entries of the form "NAME = 3;" until the closing brace.
    /// parentClassName is set only when called from inside a message, and the enum's default is the
    /// first value listed.
    /// </summary>
    private void ParseEnumGroup(string text, string parentClassName = null) {
      var m = Regex.Match(text, "enum (\\w+)?\\s*{", RegexOptions.Singleline);
      if (m == null || !m.Success) {
        Err("Bad enum");
      }
      index += m.Value.Length;

      var elements = new List<EnumValueElement>();
      while (true) {
        SkipWhiteSpace();

        if (srcText.Length == index) { break; }

        var text2 = srcText.Substring(index);

        // Tags must be plain decimal digits; a negative value or an entry with options does not
        // match and falls through to Err.
        var m2 = Regex.Match(text2, "^(\\w[\\w\\d]*)\\s*=\\s*(\\d+)\\s*;", RegexOptions.Singleline);
        if (m2 != null && m2.Success) {
          elements.Add(new EnumValueElement {
            name = m2.Groups[1].ToString(),
            tag = int.Parse(m2.Groups[2].ToString())
          });
          index += m2.Value.Length;
        } else if (text2.StartsWith("}")) {
          index++;
          break;
        } else {
          Err("Unhandled enum: " + text2);
          continue;
        }
      }
      var values = elements.ToArray();
      // Added at the closing brace, so a nested enum lands in result before its enclosing message,
      // which is added only after all its members are read.
      result.Add(new TopLevelElement() {
        enumeration = new EnumElement() {
          name = m.Groups[1].ToString(),
          values = values,
          defaultValue = values[0].name,
          parentClassName = parentClassName
        }
      });
    }

    /// <summary>
    /// Only nested enums and fields labelled repeated, required or optional are accepted in the
    /// body; a nested message or any other member throws through ReadNextField.
    /// </summary>
    private void ParseMessageGroup(string text) {
      var m = Regex.Match(text, "message (\\w+)?\\s*{", RegexOptions.Singleline);
      if (m == null || !m.Success) {
        Err("Bad message");
      }
      var name = m.Groups[1].ToString();
      index += m.Value.Length;

      var fields = new List<FieldElement>();
      while (ReadNextField(fields, name)) { }

      result.Add(new TopLevelElement() {
        message = new MessageElement() {
          name = name,
          fields = fields.ToArray()
        }
      });
    }

    private bool ReadNextField(List<FieldElement> fields, string name) {
      SkipWhiteSpace();

      if (srcText.Length == index) { return false; }
      var text = srcText.Substring(index);

      if (text.StartsWith("enum ")) {
        ParseEnumGroup(text, name);
        return true;
      }

      if (text.StartsWith("repeated ") ||
          text.StartsWith("required ") ||
          text.StartsWith("optional ")) {
        fields.Add(ReadField(text));
        return true;
      }
      if (text.StartsWith("}")) {
        index++;
        return false;
      }

      Err("Unhandled message member: " + text);
      return false;
    }

    private FieldElement ReadField(string text) {
      // Groups: 1 label, 2 type name (may be dotted), 3 field name, 4 tag, 6 the text inside
      // optional [ ] options. Example: "optional int32 hp = 2 [default = 10];" gives int32, hp, 2
      // and "default = 10".
      var m = Regex.Match(text, "^(repeated|required|optional)\\s+(\\w+[\\w\\d.]*)\\s+(\\w+[\\w\\d]*)\\s*\\=\\s*([\\d]+)\\s*(\\[(.*?)\\])?\\s*;");
      if (m == null || !m.Success) {
        Err("Failed to parse field " + text);
      }
      index += m.Value.Length;

      var typeName = m.Groups[2].ToString();
      var fieldType = GetFieldType(typeName);

      string defaultValue = null;
      if (m.Groups.Count >= 6) {
        var options = m.Groups[6].ToString();
        if (options.Length > 0) {
          // Takes the value after default= up to the next semicolon, comma or end; a string
          // default such as "abc" in quotes loses its first and last characters, giving abc.
          var mOptions = Regex.Match(options, "default\\s*=\\s*(.*?)(;|,|$)");
          if (mOptions != null && mOptions.Success) {
            defaultValue = mOptions.Groups[1].ToString();
            if (fieldType == FieldType.String && defaultValue.Length >= 2) {
              // Strip the surrounding quotes
              defaultValue = defaultValue.Substring(1, defaultValue.Length - 2);
            }
          }
        }
      }

      string tablePackage = null;
      // A dotted embedded type is split at its last dot: "common.Item" gives table Item and
      // tablePackage common, and "a.b.Item" gives Item and "a.b", because the lazy first group
      // must still leave a plain identifier at the end.
      if (fieldType == FieldType.Embedded && typeName.IndexOf(".") > 0) {
        var mType = Regex.Match(typeName, "^(.+?)\\.(\\w+[\\w\\d]*)$");
        if (mType != null && mType.Success) {
          typeName = mType.Groups[2].ToString();
          tablePackage = mType.Groups[1].ToString();
        }
      }

      FieldElement field = new FieldElement {
        name = m.Groups[3].ToString(),
        type = fieldType,
        tag = int.Parse(m.Groups[4].ToString()),
        table = fieldType != FieldType.Embedded ? null : typeName,
        tablePackage = tablePackage,
        defaultValue = defaultValue
      };
      switch (m.Groups[1].ToString()) {
        case "repeated":
          field.contract = FieldContract.Repeated;
          break;
        case "required":
          field.contract = FieldContract.Required;
          break;
        default:
          field.contract = FieldContract.Optional;
          break;
      }

      if (field.type == FieldType.Embedded) {
        fieldsToResolve.Add(field);
      }

      return field;
    }

    /// <summary>
    /// Maps proto scalar names to FieldType; fixed-width integer types throw, and every other name,
    /// such as a message or enum name, becomes Embedded.
    /// </summary>
    private FieldType GetFieldType(string str) {
      switch (str) {
        case "double": return FieldType.Double;
        case "float": return FieldType.Float;
        case "int32": return FieldType.Int32;
        case "sint32": return FieldType.Sint32;
        case "int64": return FieldType.Int64;
        case "sint64": return FieldType.Sint64;
        case "uint32": return FieldType.Uint32;
        case "uint64": return FieldType.Uint64;
        case "bool": return FieldType.Boolean;
        case "string": return FieldType.String;
        case "bytes": return FieldType.Bytes;
        case "fixed32":
        case "fixed64":
        case "sfixed32":
        case "sfixed64":
          throw new Exception("Not supported field type " + str);
        default:
          return FieldType.Embedded;
      }
    }
    private void ResolveReferences() {
    }
    /// <summary>
    /// Always throws, so execution never continues past an Err call; long messages are cut to their
    /// first 128 characters.
    /// </summary>
    private void Err(string msg) {
      throw new Exception(msg.Length > 128 ? msg.Substring(0, 128) : msg);
    }
  }
}
