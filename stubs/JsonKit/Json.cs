// Stand-in for Topten.JsonKit: parse and format through System.Text.Json, untyped values as plain .NET objects.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Topten.JsonKit
{
    public enum JsonOptions { None }

    public static class Json
    {
        /// <summary>
        /// JsonKit fills a typed T; this stub only casts the plain parsed value and ignores
        /// options.
        /// </summary>
        public static T Parse<T>(string json, JsonOptions options)
        {
            using var doc = JsonDocument.Parse(json);
            return (T)plain(doc.RootElement);
        }

        public static string Format(object o, JsonOptions options) =>
            JsonSerializer.Serialize(o, new JsonSerializerOptions { WriteIndented = true });

        static object plain(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => plain(p.Value)),
            JsonValueKind.Array => e.EnumerateArray().Select(plain).ToList(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.TryGetInt64(out long l) ? (object)l : e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null,
        };
    }
}
