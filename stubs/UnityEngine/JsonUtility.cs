// Stand-in for UnityEngine.JsonUtility: JSON of an object's serialized fields (nested [Serializable] classes, arrays, lists).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object o = Serializer.New(type);
            FromJsonOverwrite(json, o);
            return o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            int i = 0;
            if (new Parser(json).Value(ref i) is Dictionary<string, object> d) ReadInto(objectToOverwrite, d, 0);
            else throw new ArgumentException("JSON parse error: the document root must be an object.");
        }

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Serializer.SerializedFields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                Line(sb, pretty, depth + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
            }
            if (!first) Line(sb, pretty, depth);
            sb.Append('}');
        }

        static void Line(StringBuilder sb, bool pretty, int depth)
        {
            if (pretty) sb.Append('\n').Append(' ', depth * 4);
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                sb.Append("{\"instanceID\":").Append(v is Object o && o ? o.GetInstanceID() : 0).Append('}');
                return;
            }
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t.IsEnum) { sb.Append(System.Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
            if (t == typeof(float)) { sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(char)) { sb.Append((int)(char)v); return; }
            if (t.IsPrimitive) { sb.Append(System.Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v != null)
                    foreach (object e in (IEnumerable)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        Line(sb, pretty, depth + 1);
                        WriteValue(sb, e, et, pretty, depth + 1);
                    }
                if (!first) Line(sb, pretty, depth);
                sb.Append(']');
                return;
            }
            if (depth > 10) { sb.Append("{}"); return; }
            WriteObject(sb, v ?? Serializer.New(t), pretty, depth);
        }

        static void WriteString(StringBuilder sb, string s)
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
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("X4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        static void ReadInto(object obj, Dictionary<string, object> d, int depth)
        {
            foreach (FieldInfo f in Serializer.SerializedFields(obj.GetType()))
            {
                if (!d.TryGetValue(f.Name, out object jv) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(obj, Convert(jv, f.FieldType, f.GetValue(obj), depth));
            }
        }

        static object Convert(object jv, Type t, object existing, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t)) return existing;
            if (t == typeof(string)) return jv as string ?? (jv is Num n0 ? n0.text : existing ?? "");
            if (t == typeof(bool)) return jv is bool b ? b : jv is Num nb ? nb.text != "0" : existing ?? false;
            if (t.IsEnum)
            {
                if (jv is Num ne) return Enum.ToObject(t, long.Parse(ne.text, CultureInfo.InvariantCulture));
                if (jv is string se && Enum.IsDefined(t, se)) return Enum.Parse(t, se);
                return existing ?? Activator.CreateInstance(t);
            }
            if (t.IsPrimitive)
            {
                if (jv is Num n) return t == typeof(float) || t == typeof(double)
                    ? System.Convert.ChangeType(double.Parse(n.text, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture)
                    : System.Convert.ChangeType(decimal.Parse(n.text, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
                if (jv is bool bb) return System.Convert.ChangeType(bb ? 1 : 0, t);
                return existing ?? Activator.CreateInstance(t);
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                if (jv is List<object> ja) foreach (object e in ja) items.Add(Convert(e, et, null, depth + 1));
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(t);
                foreach (object e in items) l.Add(e);
                return l;
            }
            if (!(jv is Dictionary<string, object> d) || depth > 10) return existing;
            object o = existing ?? Serializer.New(t);
            ReadInto(o, d, depth + 1);
            return o;
        }

        sealed class Num
        {
            internal string text;
        }

        struct Parser
        {
            readonly string s;

            internal Parser(string s) { this.s = s; }

            void Ws(ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

            Exception Err(int i) => new ArgumentException("JSON parse error at " + i + ".");

            internal object Value(ref int i)
            {
                Ws(ref i);
                if (i >= s.Length) throw Err(i);
                char c = s[i];
                if (c == '{')
                {
                    var d = new Dictionary<string, object>();
                    i++; Ws(ref i);
                    if (i < s.Length && s[i] == '}') { i++; return d; }
                    while (true)
                    {
                        Ws(ref i);
                        string k = Str(ref i);
                        Ws(ref i);
                        if (i >= s.Length || s[i] != ':') throw Err(i);
                        i++;
                        d[k] = Value(ref i);
                        Ws(ref i);
                        if (i < s.Length && s[i] == ',') { i++; continue; }
                        if (i < s.Length && s[i] == '}') { i++; return d; }
                        throw Err(i);
                    }
                }
                if (c == '[')
                {
                    var l = new List<object>();
                    i++; Ws(ref i);
                    if (i < s.Length && s[i] == ']') { i++; return l; }
                    while (true)
                    {
                        l.Add(Value(ref i));
                        Ws(ref i);
                        if (i < s.Length && s[i] == ',') { i++; continue; }
                        if (i < s.Length && s[i] == ']') { i++; return l; }
                        throw Err(i);
                    }
                }
                if (c == '"') return Str(ref i);
                if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
                if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
                if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }
                int st = i;
                while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
                if (st == i) throw Err(i);
                return new Num { text = s.Substring(st, i - st) };
            }

            string Str(ref int i)
            {
                if (i >= s.Length || s[i] != '"') throw Err(i);
                var sb = new StringBuilder();
                for (i++; i < s.Length; i++)
                {
                    char c = s[i];
                    if (c == '"') { i++; return sb.ToString(); }
                    if (c != '\\') { sb.Append(c); continue; }
                    c = s[++i];
                    switch (c)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u': sb.Append((char)System.Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; break;
                        default: sb.Append(c); break;
                    }
                }
                throw Err(i);
            }
        }
    }
}
