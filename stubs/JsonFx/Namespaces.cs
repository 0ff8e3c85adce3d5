// Stand-in for JsonFx: the namespaces JsonFx.IO, JsonFx.Serialization and JsonFx.Serialization.Resolvers,
// which the project's files import but take no type from.
namespace JsonFx.IO
{
	internal static class NamespaceMarker { }
}

namespace JsonFx.Serialization
{
	internal static class NamespaceMarker { }
}

namespace JsonFx.Serialization.Resolvers
{
	internal static class NamespaceMarker { }
}
