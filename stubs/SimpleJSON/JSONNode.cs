// Replacement for SimpleJSON (no registry serves it), written from the game's own calls only: one
// JSONNode class for objects, arrays, strings, numbers, booleans and null, plus the placeholder that a
// missing key or index gives. The placeholder reads as null / 0 / "" / Count 0 and joins the tree the
// moment something is written through it. ToString writes compact JSON that Parse reads back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        private enum Kind
        {
            Missing,    // placeholder for an absent key or index
            Null,
            Bool,
            Number,
            String,
            Array,
            Object,
        }

        private Kind m_kind;
        // String, Number (its JSON text) and Bool ("true" / "false").
        private string m_text;
        private List<JSONNode> m_items;
        // Object: the keys in the order they came, and the values.
        private List<string> m_keys;
        private Dictionary<string, JSONNode> m_fields;
        // Missing: where it goes once written (the parent, and a key or else an index).
        private JSONNode m_parent;
        private string m_parentKey;
        private int m_parentIndex;

        private JSONNode(Kind kind, string text)
        {
            m_kind = kind;
            m_text = text;
            if (kind == Kind.Array)
                m_items = new List<JSONNode>();
            if (kind == Kind.Object)
            {
                m_keys = new List<string>();
                m_fields = new Dictionary<string, JSONNode>();
            }
        }

        private static JSONNode MissingUnder(JSONNode parent, string key, int index)
        {
            JSONNode node = new JSONNode(Kind.Missing, null);
            node.m_parent = parent;
            node.m_parentKey = key;
            node.m_parentIndex = index;
            return node;
        }

        private bool IsNullLike
        {
            get { return m_kind == Kind.Missing || m_kind == Kind.Null; }
        }

        // ---- reading and writing -------------------------------------------------------------

        public JSONNode this[string key]
        {
            get
            {
                JSONNode found;
                if (m_kind == Kind.Object && key != null && m_fields.TryGetValue(key, out found))
                    return found;
                return MissingUnder(this, key, -1);
            }
            set
            {
                if (key == null)
                    return;
                if (IsNullLike)
                    Become(Kind.Object, null);
                if (m_kind != Kind.Object)
                    return;
                JSONNode node = (object)value == null || value.m_kind == Kind.Missing ? new JSONNode(Kind.Null, null) : value;
                if (!m_fields.ContainsKey(key))
                    m_keys.Add(key);
                m_fields[key] = node;
            }
        }

        /// <summary>
        /// Reads only in this stub, and on an object any index gives a placeholder; in SimpleJSON
        /// the int indexer also has a setter, and on an object it gives the value at that position.
        /// </summary>
        public JSONNode this[int index]
        {
            get
            {
                if (m_kind == Kind.Array && index >= 0 && index < m_items.Count)
                    return m_items[index];
                return MissingUnder(this, null, index);
            }
        }

        // The text of a string, number or boolean; "" otherwise.
        public string Value
        {
            // Read only in this stub, unlike SimpleJSON, whose Value can also be set.
            get
            {
                if (m_kind == Kind.String || m_kind == Kind.Number || m_kind == Kind.Bool)
                    return m_text;
                return "";
            }
        }

        // Elements of an array, keys of an object; 0 otherwise.
        public int Count
        {
            get
            {
                if (m_kind == Kind.Array)
                    return m_items.Count;
                if (m_kind == Kind.Object)
                    return m_keys.Count;
                return 0;
            }
        }

        // A number, or a string holding one (ids are saved as strings); 0 otherwise.
        public int AsInt
        {
            get
            {
                if (m_kind == Kind.Bool)
                    return m_text == "true" ? 1 : 0;
                if (m_kind != Kind.Number && m_kind != Kind.String)
                    return 0;
                int i;
                if (int.TryParse(m_text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    return i;
                double d;
                if (double.TryParse(m_text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d > int.MinValue - 1.0 && d < int.MaxValue + 1.0)
                    return (int)d;
                return 0;
            }
            set { SetValue(Kind.Number, value.ToString(CultureInfo.InvariantCulture)); }
        }

        public float AsFloat
        {
            get
            {
                if (m_kind == Kind.Bool)
                    return m_text == "true" ? 1f : 0f;
                if (m_kind != Kind.Number && m_kind != Kind.String)
                    return 0f;
                float f;
                if (float.TryParse(m_text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                    return f;
                return 0f;
            }
            set
            {
                // JSON has no NaN or infinity: those are kept as strings, which AsFloat reads back.
                if (float.IsNaN(value) || float.IsInfinity(value))
                    SetValue(Kind.String, value.ToString(CultureInfo.InvariantCulture));
                else
                    SetValue(Kind.Number, value.ToString("R", CultureInfo.InvariantCulture));
            }
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? new JSONNode(Kind.Null, null) : new JSONNode(Kind.String, s);
        }

        public static implicit operator string(JSONNode node)
        {
            return (object)node == null ? null : node.Value;
        }

        // A placeholder and a JSON null are equal to null.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            bool aNull = (object)a == null || a.IsNullLike;
            if (b == null)
                return aNull;
            JSONNode bNode = b as JSONNode;
            return aNull && (object)bNode != null && bNode.IsNullLike;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // A value written here: a placeholder first joins the tree.
        private void SetValue(Kind kind, string text)
        {
            Become(kind, text);
        }

        // Turns this node into another kind in place (so the tree that holds it sees the change).
        // A placeholder then joins its parent, which joins its own parent if it is a placeholder too.
        private void Become(Kind kind, string text)
        {
            bool wasMissing = m_kind == Kind.Missing;
            m_kind = kind;
            m_text = text;
            m_items = kind == Kind.Array ? new List<JSONNode>() : null;
            m_keys = kind == Kind.Object ? new List<string>() : null;
            m_fields = kind == Kind.Object ? new Dictionary<string, JSONNode>() : null;
            if (!wasMissing)
                return;

            JSONNode parent = m_parent;
            m_parent = null;
            if (m_parentKey != null)
                parent[m_parentKey] = this;
            else
                parent.SetAt(m_parentIndex, this);
        }

        // An array element written: the array grows (with nulls) up to the index.
        private void SetAt(int index, JSONNode node)
        {
            if (index < 0)
                return;
            if (IsNullLike)
                Become(Kind.Array, null);
            if (m_kind != Kind.Array)
                return;
            // Writing through a placeholder from an index past the end pads the array with nulls
            // so the node lands at that index. For example, a placeholder from index 3 of an empty
            // array gives [null,null,null,value]. In SimpleJSON, a lazily created array element is
            // instead appended at the end, whatever index it came from.
            while (m_items.Count < index)
                m_items.Add(new JSONNode(Kind.Null, null));
            if (index < m_items.Count)
                m_items[index] = node;
            else
                m_items.Add(node);
        }

        // ---- writing JSON ----------------------------------------------------------------------

        // Compact JSON (a placeholder writes as null).
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            switch (m_kind)
            {
                case Kind.Object:
                    sb.Append('{');
                    for (int i = 0; i < m_keys.Count; i++)
                    {
                        if (i > 0)
                            sb.Append(',');
                        WriteString(sb, m_keys[i]);
                        sb.Append(':');
                        m_fields[m_keys[i]].Write(sb);
                    }
                    sb.Append('}');
                    break;
                case Kind.Array:
                    sb.Append('[');
                    for (int i = 0; i < m_items.Count; i++)
                    {
                        if (i > 0)
                            sb.Append(',');
                        m_items[i].Write(sb);
                    }
                    sb.Append(']');
                    break;
                case Kind.String:
                    WriteString(sb, m_text);
                    break;
                case Kind.Number:
                case Kind.Bool:
                    sb.Append(m_text);
                    break;
                default:
                    sb.Append("null");
                    break;
            }
        }

        private static void WriteString(StringBuilder sb, string s)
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
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- reading JSON ----------------------------------------------------------------------

        // Reads JSON text (what ToString writes, and ordinary JSON files). Null or blank text gives a
        // JSON null (== null, Count 0); malformed text throws FormatException.
        public static JSONNode Parse(string json)
        {
            Reader reader = new Reader(json ?? "");
            reader.SkipSpace();
            if (reader.AtEnd)
                return new JSONNode(Kind.Null, null);
            JSONNode node = reader.ReadValue();
            reader.SkipSpace();
            if (!reader.AtEnd)
                throw reader.Error("unexpected text after the value");
            return node;
        }

        private sealed class Reader
        {
            private readonly string m_s;
            private int m_pos;

            public Reader(string s)
            {
                m_s = s;
            }

            public bool AtEnd
            {
                get { return m_pos >= m_s.Length; }
            }

            public FormatException Error(string what)
            {
                return new FormatException("JSON: " + what + " at position " + m_pos);
            }

            public void SkipSpace()
            {
                while (m_pos < m_s.Length && (char.IsWhiteSpace(m_s[m_pos]) || m_s[m_pos] == '\uFEFF'))
                    m_pos++;
            }

            private char Peek()
            {
                if (AtEnd)
                    throw Error("unexpected end");
                return m_s[m_pos];
            }

            private void Expect(char c)
            {
                if (Peek() != c)
                    throw Error("'" + c + "' expected");
                m_pos++;
            }

            public JSONNode ReadValue()
            {
                SkipSpace();
                char c = Peek();
                if (c == '{')
                    return ReadObject();
                if (c == '[')
                    return ReadArray();
                if (c == '"')
                    return new JSONNode(Kind.String, ReadString());
                if (c == '-' || (c >= '0' && c <= '9'))
                    return new JSONNode(Kind.Number, ReadNumber());
                if (ReadWord("true"))
                    return new JSONNode(Kind.Bool, "true");
                if (ReadWord("false"))
                    return new JSONNode(Kind.Bool, "false");
                if (ReadWord("null"))
                    return new JSONNode(Kind.Null, null);
                throw Error("value expected");
            }

            private JSONNode ReadObject()
            {
                JSONNode node = new JSONNode(Kind.Object, null);
                Expect('{');
                SkipSpace();
                while (Peek() != '}')
                {
                    string key = ReadString();
                    SkipSpace();
                    Expect(':');
                    node[key] = ReadValue();
                    SkipSpace();
                    if (Peek() == ',')
                    {
                        m_pos++;
                        SkipSpace();
                    }
                    else if (Peek() != '}')
                    {
                        throw Error("',' or '}' expected");
                    }
                }
                m_pos++;
                return node;
            }

            private JSONNode ReadArray()
            {
                JSONNode node = new JSONNode(Kind.Array, null);
                Expect('[');
                SkipSpace();
                while (Peek() != ']')
                {
                    node.m_items.Add(ReadValue());
                    SkipSpace();
                    if (Peek() == ',')
                    {
                        m_pos++;
                        SkipSpace();
                    }
                    else if (Peek() != ']')
                    {
                        throw Error("',' or ']' expected");
                    }
                }
                m_pos++;
                return node;
            }

            private string ReadString()
            {
                Expect('"');
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    char c = Peek();
                    m_pos++;
                    if (c == '"')
                        return sb.ToString();
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    char e = Peek();
                    m_pos++;
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (m_pos + 4 > m_s.Length)
                                throw Error("bad \\u escape");
                            int code;
                            if (!int.TryParse(m_s.Substring(m_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                                throw Error("bad \\u escape");
                            sb.Append((char)code);
                            m_pos += 4;
                            break;
                        default: sb.Append(e); break;   // \" \\ \/ and anything else: the character itself
                    }
                }
            }

            private string ReadNumber()
            {
                int start = m_pos;
                while (m_pos < m_s.Length && "+-0123456789.eE".IndexOf(m_s[m_pos]) >= 0)
                    m_pos++;
                string text = m_s.Substring(start, m_pos - start);
                double d;
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    throw Error("bad number '" + text + "'");
                return text;
            }

            private bool ReadWord(string word)
            {
                if (string.CompareOrdinal(m_s, m_pos, word, 0, word.Length) != 0)
                    return false;
                m_pos += word.Length;
                return true;
            }
        }
    }
}
