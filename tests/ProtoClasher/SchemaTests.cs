/*
 * Checks the proto schema tooling at two levels: ProtoParser turns proto text into elements, and
 * HyperSchema.Load reads .proto files from disk, builds a schema per package and throws on an
 * invalid one. Each test instance gets its own temporary directory. The constructor creates it,
 * Write fills it for Load, and Dispose deletes it recursively.
 */
using System;
using System.IO;
using System.Linq;
using valvivex;
using Xunit;

namespace Pangolin.Tests.ProtoClasher
{
    public class SchemaTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix keeps each instance's directory distinct from any other's.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "pangolin-schema-" + Guid.NewGuid().ToString("N"));

        public SchemaTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        const string Shop = @"
// a shop's catalogue
package shop;
option java_package = ""x"";
enum Colour {
  RED = 0;
  BLUE = 1;
}
message Item {
  required string id = 1;
  optional Colour colour = 2 [default = BLUE];
  repeated string tags = 3;
}
message Catalogue {
  repeated Item items = 1;
  optional Item featured = 2;
}
";

        string Write(string name, string text)
        {
            var path = Path.Combine(dir, name + ".proto");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void AProtoTextParsesIntoElementsThatTheSchemaBuildsAndChecks()
        {
            // The package declaration comes back as the first element, and the enum's values keep
            // their declaration order.
            var parsed = ProtoParser.Parse(Shop);
            Assert.Equal("shop", parsed[0].package.name);
            Assert.Equal(new[] { "RED", "BLUE" }, parsed.Single(e => e.enumeration != null).enumeration.values.Select(v => v.name));

            var schema = HyperSchema.Load(new[] { Write("shop", Shop) }).GetSchemaByPackage("shop");

            var item = schema.GetMessage("Item", "shop");
            // Fields keep their declaration order: id, colour (an enumeration) and tags
            // (repeated).
            Assert.Equal(new[] { "id", "colour", "tags" }, item.fields.Select(f => f.name));
            Assert.Equal(FieldType.Enumeration, item.fields[1].type);
            Assert.True(item.fields[2].IsRepeated);
            var items = schema.GetMessage("Catalogue", "shop").fields[0];
            // A field of message type names that message in table, and repeated marks a list of
            // them.
            Assert.Equal(("Item", true), (items.table, items.IsRepeated));
        }

        [Fact]
        public void ASchemaWithCollidingTagsIsReportedAsAProblem()
        {
            // Two fields share tag 1. Load must reject this with a message naming the later field
            // and the field it collides with.
            var bad = Write("bad", "package bad;\nmessage Item {\n  required string id = 1;\n  optional int32 count = 1;\n}\n");

            var error = Assert.Throws<Exception>(() => HyperSchema.Load(new[] { bad }));

            Assert.Contains("Item.count tag 1 colliding with id", error.Message);
        }
    }
}
