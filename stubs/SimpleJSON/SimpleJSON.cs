// Replacement of the SimpleJSON library (JSONNode, JSONArray, JSON.Parse), handing on to System.Text.Json.
// As in SimpleJSON, a missing key or index gives an empty node: Value "", AsInt 0, Count 0, AsArray empty.
using System.Globalization;
using System.Text.Json;

public class JSONNode
{
    protected readonly JsonElement m_element;
    protected readonly bool m_bExists;

    internal JSONNode() { }
    internal JSONNode(JsonElement element) { m_element = element; m_bExists = true; }

    internal static JSONNode Wrap(JsonElement e) { return e.ValueKind == JsonValueKind.Array ? new JSONArray(e) : new JSONNode(e); }

    public JSONNode this[string key]
    {
        get
        {
            JsonElement v;
            if (m_bExists && m_element.ValueKind == JsonValueKind.Object && m_element.TryGetProperty(key, out v)) return Wrap(v);
            return new JSONNode();
        }
    }

    public JSONNode this[int index]
    {
        get
        {
            if (m_bExists && m_element.ValueKind == JsonValueKind.Array && index >= 0 && index < m_element.GetArrayLength()) return Wrap(m_element[index]);
            return new JSONNode();
        }
    }

    /// <summary>
    /// Count is 0 for an object here, unlike SimpleJSON, where the Count of a JSON object is its
    /// number of keys.
    /// </summary>
    public int Count { get { return m_bExists && m_element.ValueKind == JsonValueKind.Array ? m_element.GetArrayLength() : 0; } }

    public string Value
    {
        get
        {
            if (!m_bExists) return string.Empty;
            switch (m_element.ValueKind)
            {
                case JsonValueKind.String: return m_element.GetString();
                case JsonValueKind.Number: return m_element.GetRawText();
                case JsonValueKind.True: return "true";
                case JsonValueKind.False: return "false";
                default: return string.Empty;
            }
        }
    }

    public int AsInt { get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; } }
    public double AsDouble { get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0; } }
    /// <summary>
    /// A node that exists but is no array gives an empty JSONArray here, unlike SimpleJSON, where
    /// AsArray on such a node gives null.
    /// </summary>
    public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }

    public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

    public override string ToString() { return m_bExists ? m_element.GetRawText() : string.Empty; }
}

public class JSONArray : JSONNode
{
    internal JSONArray() { }
    internal JSONArray(JsonElement element) : base(element) { }
}

public static class JSON
{
    public static JSONNode Parse(string text) { return JSONNode.Wrap(JsonDocument.Parse(text).RootElement.Clone()); }
}
