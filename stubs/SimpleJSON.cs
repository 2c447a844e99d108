// Stand-in for the SimpleJSON library (JSON.Parse, JSONNode) over System.Text.Json. Indexers by key
// and by position (position works on objects too, in field order), the keys of an object; a missing
// key, or text that does not parse, gives a node that compares equal to null and reads as false, 0
// or null.
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(aJSON ?? ""))
                    return new JSONNode(doc.RootElement.Clone());
            }
            catch (JsonException)
            {
                return JSONNode.Missing;
            }
        }
    }

    public class JSONNode
    {
        internal static readonly JSONNode Missing = new JSONNode(null);
        private readonly JsonElement? element;

        internal JSONNode(JsonElement? element) { this.element = element; }

        public JSONNode this[string aKey]
        {
            get
            {
                return element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(aKey, out JsonElement v) ? new JSONNode(v) : Missing;
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                if (element?.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.Value.GetArrayLength())
                    return new JSONNode(element.Value[aIndex]);
                if (element?.ValueKind == JsonValueKind.Object)
                {
                    JsonProperty[] fields = element.Value.EnumerateObject().ToArray();
                    if (aIndex >= 0 && aIndex < fields.Length) return new JSONNode(fields[aIndex].Value);
                }
                return Missing;
            }
        }

        /// <summary>The field names of an object, in order; none for anything else.</summary>
        public System.Collections.Generic.IEnumerable<string> Keys
        {
            get
            {
                return element?.ValueKind == JsonValueKind.Object ? element.Value.EnumerateObject().Select(p => p.Name).ToArray() : new string[0];
            }
        }

        public string Value
        {
            get
            {
                if (element == null) return null;
                return element.Value.ValueKind == JsonValueKind.String ? element.Value.GetString() : element.Value.GetRawText();
            }
        }

        public bool AsBool
        {
            get
            {
                switch (element?.ValueKind)
                {
                    case JsonValueKind.True: return true;
                    case JsonValueKind.Number: return AsFloat != 0;
                    case JsonValueKind.String: return bool.TryParse(Value, out bool b) ? b : Value.Length > 0;
                    default: return false;
                }
            }
        }

        public float AsFloat
        {
            get
            {
                float.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f);
                return f;
            }
        }

        public int AsInt { get { return (int)AsFloat; } }

        public static implicit operator string(JSONNode d) { return d?.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a.element == null;
            if (b == null) return aNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return Value; }
    }
}
