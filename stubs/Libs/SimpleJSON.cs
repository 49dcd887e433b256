// Stands in for the SimpleJSON library: parsing JSON replies into nodes and building JSON objects of strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType { None, Object, Array, String, Number, Bool, Null }

    // One JSON value. Looking up a missing key or index gives an empty node, never null.
    public class JSONNode
    {
        private readonly JSONNodeType type;
        private readonly string value = string.Empty;
        private readonly List<JSONNode> items;
        private readonly List<string> keys;

        private JSONNode(JSONNodeType type, string value)
        {
            this.type = type;
            this.value = value ?? string.Empty;
            if (type == JSONNodeType.Object || type == JSONNodeType.Array) {
                items = new List<JSONNode>();
            }
            if (type == JSONNodeType.Object) {
                keys = new List<string>();
            }
        }

        internal static JSONNode Empty() { return new JSONNode(JSONNodeType.None, string.Empty); }
        internal static JSONNode NewObject() { return new JSONNode(JSONNodeType.Object, string.Empty); }
        internal static JSONNode NewArray() { return new JSONNode(JSONNodeType.Array, string.Empty); }
        internal static JSONNode NewString(string s) { return new JSONNode(JSONNodeType.String, s); }
        internal static JSONNode NewNumber(string s) { return new JSONNode(JSONNodeType.Number, s); }
        internal static JSONNode NewBool(bool b) { return new JSONNode(JSONNodeType.Bool, b ? "true" : "false"); }
        internal static JSONNode NewNull() { return new JSONNode(JSONNodeType.Null, string.Empty); }

        internal void AddChild(string key, JSONNode child)
        {
            if (type == JSONNodeType.Object) {
                int at = keys.IndexOf(key);
                if (at >= 0) {
                    items[at] = child;
                    return;
                }
                keys.Add(key);
            }
            items.Add(child);
        }

        /// <summary>
        /// A missing key gives a new empty node that is not null, so node["x"] == null is false
        /// here. In SimpleJSON the node returned for a missing key compares equal to null. These
        /// indexers are also read-only, whereas SimpleJSON lets an assignment through them add the
        /// entry.
        /// </summary>
        public JSONNode this[string key]
        {
            get {
                if (keys != null && key != null) {
                    int at = keys.IndexOf(key);
                    if (at >= 0) {
                        return items[at];
                    }
                }
                return Empty();
            }
        }

        /// <summary>
        /// As with keys, an index out of range gives an empty node that does not compare equal to
        /// null, unlike SimpleJSON.
        /// </summary>
        public JSONNode this[int index]
        {
            get {
                if (items != null && index >= 0 && index < items.Count) {
                    return items[index];
                }
                return Empty();
            }
        }

        public int Count { get { return items == null ? 0 : items.Count; } }

        // Text of a string, number or bool; empty for null, missing, objects and arrays.
        public string Value { get { return value; } }

        public int AsInt
        {
            get {
                int i;
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) {
                    return i;
                }
                double d;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                    && d >= int.MinValue && d <= int.MaxValue) {
                    return (int)d;
                }
                return 0;
            }
        }

        public float AsFloat { get { return (float)AsDouble; } }

        public double AsDouble
        {
            get {
                double d;
                return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
            }
        }

        /// <summary>
        /// Text that is neither true/false nor a number, such as "yes", is false here. SimpleJSON's
        /// base AsBool counts any non-empty text as true.
        /// </summary>
        public bool AsBool
        {
            get {
                bool b;
                if (bool.TryParse(value, out b)) {
                    return b;
                }
                double d;
                return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d != 0.0;
            }
        }

        // JSON text of the node (a missing node gives "").
        public override string ToString()
        {
            if (type == JSONNodeType.None) {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            switch (type) {
                case JSONNodeType.Object:
                    sb.Append('{');
                    for (int i = 0; i < items.Count; i++) {
                        if (i > 0) {
                            sb.Append(',');
                        }
                        JSON.Quote(sb, keys[i]);
                        sb.Append(':');
                        items[i].Write(sb);
                    }
                    sb.Append('}');
                    break;
                case JSONNodeType.Array:
                    sb.Append('[');
                    for (int i = 0; i < items.Count; i++) {
                        if (i > 0) {
                            sb.Append(',');
                        }
                        items[i].Write(sb);
                    }
                    sb.Append(']');
                    break;
                case JSONNodeType.String:
                    JSON.Quote(sb, value);
                    break;
                case JSONNodeType.Number:
                case JSONNodeType.Bool:
                    sb.Append(value);
                    break;
                default:
                    sb.Append("null");
                    break;
            }
        }

        /// <summary>
        /// An object or array converts to its JSON text here, where SimpleJSON gives its empty
        /// Value. A missing node converts to "" here, where SimpleJSON's missing-key node converts
        /// to null.
        /// </summary>
        public static implicit operator string(JSONNode node)
        {
            if (node == null) {
                return null;
            }
            return node.type == JSONNodeType.Object || node.type == JSONNodeType.Array ? node.ToString() : node.value;
        }
    }

    public static class JSON
    {
        // Parses JSON text. Null or blank text gives an empty node; other text that is not valid
        // JSON raises FormatException.
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) {
                return JSONNode.Empty();
            }
            int pos = 0;
            JSONNode node = ParseValue(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos != text.Length) {
                throw Fail(pos, "unexpected text after the value");
            }
            return node;
        }

        private static FormatException Fail(int pos, string what)
        {
            return new FormatException("JSON: " + what + " at " + pos.ToString(CultureInfo.InvariantCulture));
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) {
                pos++;
            }
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length) {
                throw Fail(pos, "unexpected end");
            }
            char c = s[pos];
            if (c == '{') {
                JSONNode obj = JSONNode.NewObject();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}') {
                    pos++;
                    return obj;
                }
                while (true) {
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != '"') {
                        throw Fail(pos, "expected a key");
                    }
                    string key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != ':') {
                        throw Fail(pos, "expected ':'");
                    }
                    pos++;
                    obj.AddChild(key, ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') {
                        pos++;
                        continue;
                    }
                    if (pos < s.Length && s[pos] == '}') {
                        pos++;
                        return obj;
                    }
                    throw Fail(pos, "expected ',' or '}'");
                }
            }
            if (c == '[') {
                JSONNode arr = JSONNode.NewArray();
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']') {
                    pos++;
                    return arr;
                }
                while (true) {
                    arr.AddChild(null, ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') {
                        pos++;
                        continue;
                    }
                    if (pos < s.Length && s[pos] == ']') {
                        pos++;
                        return arr;
                    }
                    throw Fail(pos, "expected ',' or ']'");
                }
            }
            if (c == '"') {
                return JSONNode.NewString(ParseString(s, ref pos));
            }
            if (Word(s, ref pos, "true")) {
                return JSONNode.NewBool(true);
            }
            if (Word(s, ref pos, "false")) {
                return JSONNode.NewBool(false);
            }
            if (Word(s, ref pos, "null")) {
                return JSONNode.NewNull();
            }
            int start = pos;
            while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) {
                pos++;
            }
            string number = s.Substring(start, pos - start);
            double check;
            if (number.Length == 0 || !double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out check)) {
                throw Fail(start, "unexpected character");
            }
            return JSONNode.NewNumber(number);
        }

        private static bool Word(string s, ref int pos, string word)
        {
            if (string.CompareOrdinal(s, pos, word, 0, word.Length) == 0) {
                pos += word.Length;
                return true;
            }
            return false;
        }

        // Reads a quoted string starting at the opening quote.
        private static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            pos++;
            while (pos < s.Length) {
                char c = s[pos++];
                if (c == '"') {
                    return sb.ToString();
                }
                if (c != '\\') {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length) {
                    break;
                }
                char e = s[pos++];
                switch (e) {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length
                            || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) {
                            throw Fail(pos, "bad \\u escape");
                        }
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            throw Fail(pos, "unterminated string");
        }

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s ?? string.Empty) {
                switch (c) {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }

    // Builds a JSON object of string values, keys kept in the order added.
    public class JSONStr
    {
        private readonly List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();

        public void Add(string key, string value)
        {
            pairs.Add(new KeyValuePair<string, string>(key, value ?? string.Empty));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('{');
            for (int i = 0; i < pairs.Count; i++) {
                if (i > 0) {
                    sb.Append(',');
                }
                JSON.Quote(sb, pairs[i].Key);
                sb.Append(':');
                JSON.Quote(sb, pairs[i].Value);
            }
            sb.Append('}');
            return sb.ToString();
        }
    }
}
