/*
 * Stand-in for SimpleJSON: parses with System.Text.Json. A missing key or a node that is not a
 * text gives null, and malformed JSON throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON {
    public static class JSON {
        public static JSONNode Parse(string text) {
            return new JSONNode(JsonSerializer.Deserialize<JsonElement>(text));
        }
    }

    public class JSONNode {
        private readonly JsonElement element;

        internal JSONNode(JsonElement element) {
            this.element = element;
        }

        public IEnumerable<string> Keys => element.ValueKind == JsonValueKind.Object
            ? element.EnumerateObject().Select(property => property.Name)
            : Enumerable.Empty<string>();

        public JSONNode this[string key] => element.ValueKind == JsonValueKind.Object &&
            element.TryGetProperty(key, out JsonElement value) ? new JSONNode(value) : null;

        public static implicit operator string(JSONNode node) {
            return node != null && node.element.ValueKind == JsonValueKind.String ? node.element.GetString() : null;
        }
    }
}
