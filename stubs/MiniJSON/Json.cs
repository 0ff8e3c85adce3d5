// Stand-in for MiniJSON (MiniJSON.Json): compact JSON text of dictionaries, lists and plain values,
// handed on to Newtonsoft.Json; characters beyond ASCII are written as \uXXXX escapes.
using Newtonsoft.Json;

namespace MiniJSON
{
    public static class Json
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Formatting = Formatting.None,
            StringEscapeHandling = StringEscapeHandling.EscapeNonAscii,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }
    }
}
