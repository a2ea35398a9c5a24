/*
 * Converts between JSON text and object graphs. decode builds a Parser over the text, reads
 * exactly one value recursively, and rejects anything but whitespace after it. Parse failures
 * surface as JSONParserException carrying the position reached. encode walks the object
 * recursively into one StringBuilder, picking a written form by runtime type. The Parser's pos is
 * the state its methods share: each parse method is entered with pos on its opening character and
 * leaves pos just past what it consumed.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

using UnityEngine;

using pumpkin.core.net;
using pumpkin.utils;

namespace pumpkin.core.serialization.json
{
	/// <summary>
	/// JSON text to and from objects. Objects decode to GenericCollection, arrays to ArrayList,
	/// whole numbers that fit to int and other numbers to double, then strings, bools and null:
	/// the shapes ValueObject.copyFrom converts from.
	/// </summary>
	public class JSON
	{
		/// <summary>
		/// Returns null instead of throwing when the text is not valid JSON.
		/// </summary>
		public static object decode(string json)
		{
			return decode(json, false);
		}

		/// <summary>
		/// With throwOnError, malformed text throws JSONParserException; without it, gives null.
		/// Null or blank text gives null.
		/// </summary>
		public static object decode(string json, bool throwOnError)
		{
			// Whitespace-only text gives null even with throwOnError, before any parser is made.
			if (json == null || json.Trim().Length == 0) return null;
			try {
				Parser p = new Parser(json);
				p.skipWhite();
				object result = p.parseValue();
				p.skipWhite();
				// Example: "1 2" parses 1 and skips the space, leaving pos 2 below length 3, so
				// this throws with index 2.
				if (p.pos < json.Length) throw p.error("Unexpected text after value");
				return result;
			} catch (JSONParserException) {
				// The rethrow keeps the original exception, so errorIndex still points where
				// parsing stopped.
				if (throwOnError) throw;
				return null;
			}
		}

		/// <summary>
		/// Encodes dictionaries, lists and arrays, value objects (their attributes), strings,
		/// numbers, bools, enums (by name) and null; Color and Vector3 as number arrays; other
		/// objects by their public fields.
		/// </summary>
		public static string encode(object obj)
		{
			StringBuilder sb = new StringBuilder();
			encodeValue(obj, sb);
			return sb.ToString();
		}

		private static void encodeValue(object obj, StringBuilder sb)
		{
			// Branches are tested in order, so an object that is both an IDictionary and an IList
			// is written as an object.
			if (obj == null) {
				sb.Append("null");
			} else if (obj is string) {
				encodeString((string)obj, sb);
			} else if (obj is bool) {
				sb.Append((bool)obj ? "true" : "false");
			} else if (obj is char) {
				encodeString(obj.ToString(), sb);
			} else if (obj is Enum) {
				encodeString(obj.ToString(), sb);
			} else if (obj is float) {
				// "R" is applied to the float itself, so 0.1f writes 0.1 rather than the longer
				// digits its widened double would give.
				encodeNumber((double)(float)obj, ((float)obj).ToString("R", CultureInfo.InvariantCulture), sb);
			} else if (obj is double) {
				encodeNumber((double)obj, ((double)obj).ToString("R", CultureInfo.InvariantCulture), sb);
			} else if (obj is int || obj is uint || obj is long || obj is ulong || obj is short || obj is ushort
				|| obj is byte || obj is sbyte || obj is decimal) {
				// Invariant culture keeps a decimal's separator as '.' under any current culture.
				sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
			} else if (obj is IDictionary) {
				IDictionary dict = (IDictionary)obj;
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry e in dict) {
					if (!first) sb.Append(',');
					first = false;
					// Keys go through ToString, so a dictionary keyed by the number 1 writes the
					// key "1".
					encodeString(e.Key.ToString(), sb);
					sb.Append(':');
					encodeValue(e.Value, sb);
				}
				sb.Append('}');
			} else if (obj is IList) {
				IList list = (IList)obj;
				sb.Append('[');
				for (int i = 0; i < list.Count; i++) {
					if (i > 0) sb.Append(',');
					encodeValue(list[i], sb);
				}
				sb.Append(']');
			} else if (obj is Color) {
				Color c = (Color)obj;
				// A Color is written as [r,g,b,a] and a Vector3 as [x,y,z]; decode gives these
				// back as an ArrayList of numbers, not as the original struct.
				encodeValue(new float[] { c.r, c.g, c.b, c.a }, sb);
			} else if (obj is Vector3) {
				Vector3 v = (Vector3)obj;
				encodeValue(new float[] { v.x, v.y, v.z }, sb);
			} else if (obj is UnityEngine.Object) {
				// engine objects are not data; their name stands for them
				encodeString(obj.ToString(), sb);
			} else {
				// Anything else is wrapped in a ValueObject and written as an object of its
				// attribute names, each value encoded recursively.
				ValueObject vo = obj is ValueObject ? (ValueObject)obj : new ValueObject(obj);
				string[] names = vo.getAttributeNames();
				sb.Append('{');
				for (int i = 0; i < names.Length; i++) {
					if (i > 0) sb.Append(',');
					encodeString(names[i], sb);
					sb.Append(':');
					encodeValue(vo.getAttribute(names[i]), sb);
				}
				sb.Append('}');
			}
		}

		private static void encodeNumber(double d, string text, StringBuilder sb)
		{
			// JSON has no literal for NaN or the infinities, so they are written as null.
			if (double.IsNaN(d) || double.IsInfinity(d)) {
				sb.Append("null");
			} else {
				sb.Append(text);
			}
		}

		private static void encodeString(string s, StringBuilder sb)
		{
			sb.Append('"');
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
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
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					} else {
						sb.Append(c);
					}
					break;
				}
			}
			sb.Append('"');
		}

		private class Parser
		{
			public string json;
			/// <summary>
			/// Index of the next unread character; shared by every parse method.
			/// </summary>
			public int pos;

			public Parser(string json)
			{
				this.json = json;
			}

			public JSONParserException error(string message)
			{
				// Captures the current pos as the error index, so callers move pos first when the
				// fault is elsewhere.
				return new JSONParserException(message, pos, json);
			}

			public void skipWhite()
			{
				while (pos < json.Length && char.IsWhiteSpace(json[pos])) pos++;
			}

			public object parseValue()
			{
				if (pos >= json.Length) throw error("Unexpected end of text");
				char c = json[pos];
				switch (c) {
				case '{': return parseObject();
				case '[': return parseArray();
				case '"': return parseString();
				// The first letter commits to the word: "tru" throws "Expected true"; "truex"
				// passes here and fails at the caller's next check.
				case 't': expectWord("true"); return true;
				case 'f': expectWord("false"); return false;
				case 'n': expectWord("null"); return null;
				}
				// A leading '+' or '.' is not a number start and falls through to the
				// unexpected-character error.
				if (c == '-' || (c >= '0' && c <= '9')) return parseNumber();
				throw error("Unexpected character '" + c + "'");
			}

			private void expectWord(string word)
			{
				if (String.CompareOrdinal(json, pos, word, 0, word.Length) != 0) throw error("Expected " + word);
				pos += word.Length;
			}

			private GenericCollection parseObject()
			{
				GenericCollection obj = new GenericCollection();
				pos++; // {
				skipWhite();
				if (pos < json.Length && json[pos] == '}') {
					pos++;
					return obj;
				}
				while (true) {
					skipWhite();
					// After a comma only a quoted name may follow, so a trailing comma as in
					// {"a":1,} throws here.
					if (pos >= json.Length || json[pos] != '"') throw error("Expected property name");
					string name = parseString();
					skipWhite();
					if (pos >= json.Length || json[pos] != ':') throw error("Expected ':'");
					pos++;
					skipWhite();
					// A repeated name overwrites the earlier value through the indexer.
					obj[name] = parseValue();
					skipWhite();
					if (pos >= json.Length) throw error("Unexpected end of object");
					if (json[pos] == ',') {
						pos++;
					} else if (json[pos] == '}') {
						pos++;
						return obj;
					} else {
						throw error("Expected ',' or '}'");
					}
				}
			}

			private ArrayList parseArray()
			{
				ArrayList list = new ArrayList();
				pos++; // [
				skipWhite();
				if (pos < json.Length && json[pos] == ']') {
					pos++;
					return list;
				}
				while (true) {
					skipWhite();
					// A trailing comma as in [1,] reaches parseValue on ']' and throws there.
					list.Add(parseValue());
					skipWhite();
					if (pos >= json.Length) throw error("Unexpected end of array");
					if (json[pos] == ',') {
						pos++;
					} else if (json[pos] == ']') {
						pos++;
						return list;
					} else {
						throw error("Expected ',' or ']'");
					}
				}
			}

			private string parseString()
			{
				pos++; // opening quote
				StringBuilder sb = new StringBuilder();
				while (true) {
					if (pos >= json.Length) throw error("Unterminated string");
					char c = json[pos++];
					if (c == '"') return sb.ToString();
					// Raw characters, control characters included, are taken as they stand.
					if (c != '\\') {
						sb.Append(c);
						continue;
					}
					if (pos >= json.Length) throw error("Unterminated string");
					char esc = json[pos++];
					switch (esc) {
					case '"': sb.Append('"'); break;
					case '\\': sb.Append('\\'); break;
					case '/': sb.Append('/'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						int code;
						// Exactly four hex digits are required; a surrogate pair arrives as two
						// escapes appended in turn.
						if (pos + 4 > json.Length
							|| !int.TryParse(json.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
							throw error("Bad \\u escape");
						}
						sb.Append((char)code);
						pos += 4;
						break;
					default:
						// Steps back so the error index lands on the bad escape letter, not after
						// it.
						pos--;
						throw error("Bad escape '\\" + esc + "'");
					}
				}
			}

			/// <summary>
			/// Whole numbers that fit an int give int; all others give double.
			/// </summary>
			private object parseNumber()
			{
				int start = pos;
				bool integral = true;
				if (json[pos] == '-') pos++;
				int digits = pos;
				while (pos < json.Length && json[pos] >= '0' && json[pos] <= '9') pos++;
				// A bare "-" throws here.
				if (pos == digits) throw error("Expected digit");
				if (pos < json.Length && json[pos] == '.') {
					integral = false;
					pos++;
					int frac = pos;
					while (pos < json.Length && json[pos] >= '0' && json[pos] <= '9') pos++;
					if (pos == frac) throw error("Expected digit");
				}
				if (pos < json.Length && (json[pos] == 'e' || json[pos] == 'E')) {
					integral = false;
					pos++;
					if (pos < json.Length && (json[pos] == '+' || json[pos] == '-')) pos++;
					int exp = pos;
					while (pos < json.Length && json[pos] >= '0' && json[pos] <= '9') pos++;
					if (pos == exp) throw error("Expected digit");
				}
				string text = json.Substring(start, pos - start);
				// Leading zeros are accepted: "012" gives int 12.
				if (integral) {
					int i;
					// Example: "2147483647" gives an int, "2147483648" fails TryParse and becomes
					// the double 2147483648.0; "1.0" and "1e2" are always doubles.
					if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i)) return i;
				}
				return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
		}
	}
}
