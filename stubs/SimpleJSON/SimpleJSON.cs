// Stand-in for SimpleJSON (old flavour, with Keys and Parse(string, bool)): a small working JSON tree, parser and printer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    /// <summary>A node; the base itself is a blank value. Missing children read as lazy nodes that == null.</summary>
    public class JSONNode : IEnumerable
    {
        public virtual JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set { } }
        public virtual JSONNode this[int aIndex] { get => new JSONLazyCreator(this, null); set { } }
        public virtual string Value { get => ""; set { } }
        public virtual int Count => 0;
        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
        public virtual IEnumerable<string> Keys { get { yield break; } }
        public virtual void Add(string aKey, JSONNode aItem) { }
        public void Add(JSONNode aItem) => Add(null, aItem);
        public virtual JSONNode Remove(string aKey) => null;

        public JSONArray AsArray => this as JSONArray;
        public JSONClass AsObject => this as JSONClass;

        public virtual int AsInt
        {
            get
            {
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
                // A text with a fraction or an exponent, such as "3.7", fails int.TryParse and
                // falls back to AsDouble, so it truncates to 3 here. The library's AsInt returns 0
                // whenever int.TryParse fails.
                return (int)AsDouble;
            }
            set => Value = value.ToString(CultureInfo.InvariantCulture);
        }
        public virtual float AsFloat
        {
            get => (float)AsDouble;
            set => Value = value.ToString(CultureInfo.InvariantCulture);
        }
        public virtual double AsDouble
        {
            get => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
            set => Value = value.ToString(CultureInfo.InvariantCulture);
        }

        public IEnumerator GetEnumerator() => Childs.GetEnumerator();

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }
        internal virtual void Write(StringBuilder sb) => sb.Append("\"\"");

        public static implicit operator JSONNode(string s) => s == null ? new JSONData("null", false) : new JSONData(s);
        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null && a is JSONLazyCreator) return true;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public static JSONNode Parse(string aJSON) => new Parser(aJSON).ParseRoot();

        /// <summary>With nullOnError true a malformed text gives null instead of throwing. A text that is not an object or array
        /// (empty, a bare word such as not-json, a lone value) gives null either way, as in the library.</summary>
        public static JSONNode Parse(string aJSON, bool nullOnError)
        {
            if (!nullOnError) return Parse(aJSON);
            try { return Parse(aJSON); }
            catch (FormatException) { return null; }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>Strict JSON, plus the lenient form: unquoted keys and values (a bare token that is not a number, true, false or null is a string).</summary>
        private class Parser
        {
            private readonly string text;
            private int pos;

            public Parser(string text) { this.text = text ?? ""; }

            public JSONNode ParseRoot()
            {
                SkipSpace();
                if (pos == text.Length || (text[pos] != '{' && text[pos] != '[')) return null;
                JSONNode root = ParseValue();
                SkipSpace();
                if (pos != text.Length) throw Error("unexpected text after the end");
                return root;
            }

            private FormatException Error(string what) => new FormatException("JSON Parse: " + what + " at " + pos);

            private void SkipSpace()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
            }

            private JSONNode ParseValue()
            {
                SkipSpace();
                if (pos == text.Length) throw Error("unexpected end");
                char c = text[pos];
                if (c == '{')
                {
                    var obj = new JSONClass();
                    pos++;
                    SkipSpace();
                    if (Peek('}')) return obj;
                    do
                    {
                        SkipSpace();
                        string key = pos < text.Length && text[pos] == '"' ? ReadQuoted() : ReadBare();
                        SkipSpace();
                        if (!Peek(':')) throw Error("':' expected");
                        obj.Add(key, ParseValue());
                        SkipSpace();
                    } while (Peek(','));
                    if (!Peek('}')) throw Error("'}' expected");
                    return obj;
                }
                if (c == '[')
                {
                    var arr = new JSONArray();
                    pos++;
                    SkipSpace();
                    if (Peek(']')) return arr;
                    do
                    {
                        arr.Add(ParseValue());
                        SkipSpace();
                    } while (Peek(','));
                    if (!Peek(']')) throw Error("']' expected");
                    return arr;
                }
                if (c == '"') return new JSONData(ReadQuoted());
                string token = ReadBare();
                if (token == "true" || token == "false" || token == "null" || IsNumber(token)) return new JSONData(token, false);
                return new JSONData(token);
            }

            private bool Peek(char c)
            {
                if (pos < text.Length && text[pos] == c) { pos++; return true; }
                return false;
            }

            private string ReadBare()
            {
                int start = pos;
                while (pos < text.Length && ",:{}[]\"".IndexOf(text[pos]) < 0) pos++;
                string token = text.Substring(start, pos - start).Trim();
                if (token.Length == 0) throw Error("value expected");
                return token;
            }

            private string ReadQuoted()
            {
                var sb = new StringBuilder();
                pos++;
                while (true)
                {
                    if (pos >= text.Length) throw Error("unterminated string");
                    char c = text[pos++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (pos >= text.Length) throw Error("unterminated string");
                    char e = text[pos++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (pos + 4 > text.Length || !int.TryParse(text.AsSpan(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                                throw Error("bad \\u escape");
                            sb.Append((char)code);
                            pos += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
            }

            private static bool IsNumber(string s)
            {
                int i = 0;
                if (s[i] == '-') i++;
                int digits = i;
                while (i < s.Length && char.IsAsciiDigit(s[i])) i++;
                if (i == digits) return false;
                if (i < s.Length && s[i] == '.')
                {
                    int frac = ++i;
                    while (i < s.Length && char.IsAsciiDigit(s[i])) i++;
                    if (i == frac) return false;
                }
                if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
                {
                    i++;
                    if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
                    int exp = i;
                    while (i < s.Length && char.IsAsciiDigit(s[i])) i++;
                    if (i == exp) return false;
                }
                return i == s.Length;
            }
        }
    }

    /// <summary>An object: keys in insertion order.</summary>
    public class JSONClass : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get => dict.TryGetValue(aKey, out JSONNode node) ? node : new JSONLazyCreator(this, aKey);
            set => dict[aKey] = value;
        }
        public override JSONNode this[int aIndex]
        {
            get => aIndex >= 0 && aIndex < dict.Count ? dict.GetAt(aIndex).Value : new JSONLazyCreator(this, null);
            // An index outside 0..Count-1 makes OrderedDictionary.SetAt throw
            // ArgumentOutOfRangeException here, whereas the library silently ignores the
            // assignment.
            set => dict.SetAt(aIndex, value);
        }
        public override int Count => dict.Count;
        public override IEnumerable<JSONNode> Childs => new List<JSONNode>(dict.Values);
        public override IEnumerable<string> Keys => new List<string>(dict.Keys);
        /// <summary>
        /// A null key stores the item under the current count as text: with two entries already
        /// present the key is "2", which overwrites any entry already named "2". An empty key is
        /// kept as "" here. The library files both null and empty keys under a fresh Guid instead.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem) => dict[aKey ?? dict.Count.ToString(CultureInfo.InvariantCulture)] = aItem;
        public override JSONNode Remove(string aKey) => dict.Remove(aKey, out JSONNode node) ? node : null;

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var pair in dict)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get => aIndex >= 0 && aIndex < list.Count ? list[aIndex] : new JSONLazyCreator(this, null);
            set
            {
                if (aIndex >= 0 && aIndex < list.Count) list[aIndex] = value;
                else list.Add(value);
            }
        }
        public override JSONNode this[string aKey] { get => new JSONLazyCreator(this, null); set => list.Add(value); }
        public override int Count => list.Count;
        public override IEnumerable<JSONNode> Childs => new List<JSONNode>(list);
        public override void Add(string aKey, JSONNode aItem) => list.Add(aItem);

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>A value: a string, or (not quoted) a number, true, false or null. Value is its text either way.</summary>
    public class JSONData : JSONNode
    {
        private string data;
        private bool quoted;

        public JSONData(string aData) { data = aData; quoted = true; }
        public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), false) { }
        internal JSONData(string literal, bool quoted) { data = literal; this.quoted = quoted; }

        public override string Value { get => data; set { data = value; quoted = true; } }
        public override int AsInt { set { data = value.ToString(CultureInfo.InvariantCulture); quoted = false; } }
        public override float AsFloat { set { data = value.ToString(CultureInfo.InvariantCulture); quoted = false; } }
        public override double AsDouble { set { data = value.ToString(CultureInfo.InvariantCulture); quoted = false; } }

        internal override void Write(StringBuilder sb)
        {
            if (quoted) WriteString(sb, data);
            else sb.Append(data);
        }
    }

    /// <summary>The node read for a missing key or index: == null, and puts a real node in its place when assigned to.</summary>
    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private JSONNode made;

        public JSONLazyCreator(JSONNode parent, string key) { this.parent = parent; this.key = key; }

        private T Make<T>(T node) where T : JSONNode
        {
            if (made is T existing && !(made is JSONData)) return existing;
            made = node;
            parent.Add(key, node);
            return node;
        }

        public override JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set => Make(new JSONClass())[aKey] = value; }
        public override JSONNode this[int aIndex] { get => new JSONLazyCreator(this, null); set => Make(new JSONArray())[aIndex] = value; }
        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null) Make(new JSONArray()).Add(aItem);
            else Make(new JSONClass()).Add(aKey, aItem);
        }
        public override string Value { get => ""; set => Make(new JSONData(value)); }
        public override int AsInt { set => Make(new JSONData(value)); }
        public override float AsFloat { set => Make(new JSONData(value.ToString(CultureInfo.InvariantCulture), false)); }
        public override double AsDouble { set => Make(new JSONData(value.ToString(CultureInfo.InvariantCulture), false)); }
        internal override void Write(StringBuilder sb) { }
    }
}
