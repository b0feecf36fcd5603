// A small replacement for the SimpleJSON library, which no registry here serves: own code written
// from its callers in src/JsonImplWithSimpleJSON.cs, with only the members that they use. It reads
// and writes compact JSON for real.
namespace SimpleJSON
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    internal enum JSONNodeType
    {
        Array,
        Object,
        String,
        Number,
        NullValue,
        Boolean,
    }

    internal enum JSONTextMode
    {
        Compact,
    }

    internal abstract class JSONNode
    {
        public abstract JSONNodeType Tag { get; }

        /// <summary>The text of a string, number or bool; empty for objects, arrays and null.</summary>
        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        /// <summary>An object sets the key; an array appends and ignores it.</summary>
        public virtual void Add(string aKey, JSONNode aItem) { }

        public JSONArray AsArray { get { return this as JSONArray; } }
        public JSONObject AsObject { get { return this as JSONObject; } }
        public bool IsString { get { return Tag == JSONNodeType.String; } }
        public bool IsNumber { get { return Tag == JSONNodeType.Number; } }

        public double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
        }

        public float AsFloat { get { return (float)AsDouble; } }
        public int AsInt { get { return (int)AsDouble; } }

        public bool AsBool
        {
            get
            {
                bool v;
                // Text that is neither a bool nor a nonzero number gives false here, while
                // SimpleJSON's AsBool gives true for any non-empty text.
                return bool.TryParse(Value, out v) ? v : AsDouble != 0;
            }
        }

        internal abstract void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteToStringBuilder(sb, 0, 0, JSONTextMode.Compact);
            return sb.ToString();
        }

        public static implicit operator string(JSONNode aNode)
        {
            return aNode == null ? null : aNode.Value;
        }

        /// <summary>A JSON null node compares equal to null.</summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            return (a is null || a is JSONNull) && (b is null || b is JSONNull);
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

        internal static void WriteQuoted(StringBuilder aSB, string aText)
        {
            aSB.Append('"');
            foreach (char c in aText)
            {
                int esc = "\"\\\b\f\n\r\t".IndexOf(c);
                if (esc >= 0)
                {
                    aSB.Append('\\').Append("\"\\bfnrt"[esc]);
                }
                else if (c < ' ')
                {
                    aSB.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    aSB.Append(c);
                }
            }
            aSB.Append('"');
        }
    }

    internal class JSONObject : JSONNode
    {
        private OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNodeType Tag { get { return JSONNodeType.Object; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_Dict[aKey] = aItem;
        }

        /// <summary>Items are KeyValuePair&lt;string, JSONNode&gt;, in the order added.</summary>
        public IEnumerator GetEnumerator()
        {
            return m_Dict.GetEnumerator();
        }

        internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
        {
            aSB.Append('{');
            string sep = "";
            foreach (KeyValuePair<string, JSONNode> item in m_Dict)
            {
                aSB.Append(sep);
                WriteQuoted(aSB, item.Key);
                aSB.Append(':');
                item.Value.WriteToStringBuilder(aSB, aIndent, aIndentInc, aMode);
                sep = ",";
            }
            aSB.Append('}');
        }
    }

    internal class JSONArray : JSONNode
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNodeType Tag { get { return JSONNodeType.Array; } }

        public int Count { get { return m_List.Count; } }

        /// <summary>Setting index Count appends.</summary>
        public JSONNode this[int aIndex]
        {
            get { return m_List[aIndex]; }
            set
            {
                if (aIndex == m_List.Count) m_List.Add(value);
                else m_List[aIndex] = value;
            }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        public IEnumerator GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
        {
            aSB.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0) aSB.Append(',');
                m_List[i].WriteToStringBuilder(aSB, aIndent, aIndentInc, aMode);
            }
            aSB.Append(']');
        }
    }

    internal class JSONString : JSONNode
    {
        private string m_Data;

        public JSONString(string aData)
        {
            m_Data = aData;
        }

        public override JSONNodeType Tag { get { return JSONNodeType.String; } }

        /// <summary>
        /// Only the getter is overridden, so setting Value falls to the base's empty setter and
        /// does nothing; SimpleJSON's JSONString stores the new text.
        /// </summary>
        public override string Value
        {
            get { return m_Data; }
        }

        internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
        {
            WriteQuoted(aSB, m_Data);
        }
    }

    internal class JSONNumber : JSONNode
    {
        // The number's text as written, so "1.0" stays "1.0".
        private string m_Data;

        public JSONNumber(string aData)
        {
            m_Data = aData;
        }

        public JSONNumber(double aData)
        {
            m_Data = aData.ToString("R", CultureInfo.InvariantCulture);
        }

        public override JSONNodeType Tag { get { return JSONNodeType.Number; } }

        /// <summary>
        /// This gives the stored text unchanged, and setting Value does nothing; SimpleJSON's
        /// JSONNumber holds a double, formats it on read and lets Value be set.
        /// </summary>
        public override string Value
        {
            get { return m_Data; }
        }

        internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
        {
            aSB.Append(m_Data);
        }
    }

    internal class JSONBool : JSONNode
    {
        private bool m_Data;

        /// <summary>Takes "true"/"false" in any case, as bool.ToString() gives them.</summary>
        public JSONBool(string aData)
        {
            m_Data = bool.Parse(aData);
        }

        public override JSONNodeType Tag { get { return JSONNodeType.Boolean; } }

        public override string Value
        {
            get { return m_Data ? "true" : "false"; }
        }

        internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
        {
            aSB.Append(Value);
        }
    }

    internal class JSONNull : JSONNode
    {
        /// <summary>
        /// Value keeps the base's empty text, whereas SimpleJSON's JSONNull gives "null".
        /// </summary>
        public override JSONNodeType Tag { get { return JSONNodeType.NullValue; } }

        internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
        {
            aSB.Append("null");
        }
    }

    /// <summary>The reader: malformed text throws a FormatException.</summary>
    internal static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            int pos = 0;
            JSONNode node = ParseValue(aJSON, ref pos);
            SkipSpace(aJSON, ref pos);
            if (pos < aJSON.Length) throw Error(pos);
            return node;
        }

        private static FormatException Error(int pos)
        {
            return new FormatException("JSON: unexpected text at " + pos);
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && " \t\n\r".IndexOf(s[pos]) >= 0) pos++;
        }

        // The next character after whitespace, consumed.
        private static char Next(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length) throw Error(pos);
            return s[pos++];
        }

        // True, and consumed, when the next character after whitespace is c.
        private static bool Skip(string s, ref int pos, char c)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length || s[pos] != c) return false;
            pos++;
            return true;
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            char c = Next(s, ref pos);
            if (c == '{' || c == '[')
            {
                bool isObject = c == '{';
                char close = isObject ? '}' : ']';
                JSONNode node = isObject ? (JSONNode)new JSONObject() : new JSONArray();
                if (Skip(s, ref pos, close)) return node;
                do
                {
                    string key = null;
                    if (isObject)
                    {
                        if (Next(s, ref pos) != '"') throw Error(pos - 1);
                        key = ParseString(s, ref pos);
                        if (Next(s, ref pos) != ':') throw Error(pos - 1);
                    }
                    node.Add(key, ParseValue(s, ref pos));
                }
                while (Skip(s, ref pos, ','));
                if (Next(s, ref pos) != close) throw Error(pos - 1);
                return node;
            }
            if (c == '"')
            {
                return new JSONString(ParseString(s, ref pos));
            }
            pos--;
            foreach (string word in new string[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(s, pos, word, 0, word.Length) == 0)
                {
                    pos += word.Length;
                    return word == "null" ? new JSONNull() : new JSONBool(word);
                }
            }
            int start = pos;
            while (pos < s.Length && "+-.eE0123456789".IndexOf(s[pos]) >= 0) pos++;
            string text = s.Substring(start, pos - start);
            double d;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) throw Error(start);
            return new JSONNumber(text);
        }

        // Reads a string's text after its opening quote, up to and past the closing one.
        private static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (pos >= s.Length) throw Error(pos);
                char c = s[pos++];
                if (c == '"') return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length) throw Error(pos);
                c = s[pos++];
                int esc = "bfnrt".IndexOf(c);
                if (esc >= 0)
                {
                    sb.Append("\b\f\n\r\t"[esc]);
                }
                else if (c == '"' || c == '\\' || c == '/')
                {
                    sb.Append(c);
                }
                else if (c == 'u' && pos + 4 <= s.Length && int.TryParse(s.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out esc))
                {
                    sb.Append((char)esc);
                    pos += 4;
                }
                else
                {
                    throw Error(pos - 1);
                }
            }
        }
    }
}
