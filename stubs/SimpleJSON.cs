// Stand-in for SimpleJSON (not its code): a read-only node over System.Text.Json with the members the scripts call.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        // A missing key or index gives a node of kind Undefined: Value "", Count 0.
        readonly JsonElement mElement;

        internal JSONNode(JsonElement element) { mElement = element; }

        public JSONNode this[string key] =>
            new JSONNode(mElement.ValueKind == JsonValueKind.Object && mElement.TryGetProperty(key, out JsonElement v) ? v : default);

        public JSONNode this[int index] => new JSONNode(index >= 0 && index < Count ? mElement[index] : default);

        public int Count => mElement.ValueKind == JsonValueKind.Array ? mElement.GetArrayLength() : 0;

        public string Value => mElement.ValueKind switch
        {
            JsonValueKind.String => mElement.GetString(),
            JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False => mElement.GetRawText(),
            _ => ""
        };

        public int AsInt => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;

        public static implicit operator string(JSONNode node) => node?.Value;
        public static string operator +(JSONNode node, string s) => node.Value + s;
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) => new JSONNode(JsonDocument.Parse(text).RootElement);
    }
}
