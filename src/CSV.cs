using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

/// <summary>
/// Reads CSV text into objects: the first row names public fields of T, each later row becomes a
/// new T. Cells are RFC 4180 (a cell holding commas, quotes or line breaks is quoted "..." with ""
/// for a quote). A column with a converter is handed to it as the raw cell; other cells are parsed
/// by the field's type (numbers, bool, enum by number or name, string, arrays as JSON "[1,2]" or a
/// comma list, arrays of arrays as JSON). An empty cell leaves the field's default, columns that
/// name no field are skipped, and blank lines are ignored.
/// </summary>
public class CSV<T> where T : new()
{
	public Dictionary<string, Action<T, string>> converters = new Dictionary<string, Action<T, string>>();

	public List<T> Deserialize(string text)
	{
		List<List<string>> rows = Parse(text);
		var result = new List<T>();
		if (rows.Count == 0) return result;

		List<string> header = rows[0];
		var fields = new FieldInfo[header.Count];
		for (int c = 0; c < header.Count; c++) {
			header[c] = header[c].Trim();
			fields[c] = typeof(T).GetField(header[c], BindingFlags.Public | BindingFlags.Instance);
		}

		for (int r = 1; r < rows.Count; r++) {
			T obj = new T();
			object boxed = obj;
			for (int c = 0; c < header.Count && c < rows[r].Count; c++) {
				string cell = rows[r][c];
				Action<T, string> converter;
				if (converters.TryGetValue(header[c], out converter)) {
					converter(obj, cell);
				} else if (fields[c] != null && cell.Length > 0) {
					fields[c].SetValue(boxed, ParseValue(fields[c].FieldType, cell));
				}
			}
			result.Add(obj);
		}
		return result;
	}

	static object ParseValue(Type type, string cell)
	{
		CultureInfo inv = CultureInfo.InvariantCulture;
		if (type == typeof(string)) return cell;
		if (type.IsEnum) {
			long n;
			if (long.TryParse(cell.Trim(), NumberStyles.Integer, inv, out n)) return Enum.ToObject(type, n);
			return Enum.Parse(type, cell.Trim(), true);
		}
		if (type == typeof(bool)) {
			string s = cell.Trim().ToLowerInvariant();
			return s == "true" || s == "1";
		}
		if (type.IsArray) {
			string s = cell.Trim();
			if (s.StartsWith("[")) return ToArray(type, (List<object>)MiniJSON.Json.Deserialize(s));
			return ToArray(type, new List<object>(s.Split(',')));
		}
		return Convert.ChangeType(cell.Trim(), type, inv);
	}

	/// <summary>A decoded JSON array (or the parts of a comma list) as an array of <paramref name="type"/>.</summary>
	static Array ToArray(Type type, List<object> items)
	{
		Type element = type.GetElementType();
		Array array = Array.CreateInstance(element, items.Count);
		for (int i = 0; i < items.Count; i++) {
			if (element.IsArray) {
				array.SetValue(ToArray(element, (List<object>)items[i]), i);
			} else {
				array.SetValue(ParseValue(element, Convert.ToString(items[i], CultureInfo.InvariantCulture)), i);
			}
		}
		return array;
	}

	/// <summary>Splits RFC 4180 text into rows of cells; a leading BOM and blank lines are dropped.</summary>
	static List<List<string>> Parse(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var cell = new StringBuilder();
		bool quoted = false;
		bool rowHasData = false;
		int i = (text.Length > 0 && text[0] == '\uFEFF') ? 1 : 0;
		for (; i < text.Length; i++) {
			char ch = text[i];
			if (quoted) {
				if (ch == '"') {
					if (i + 1 < text.Length && text[i + 1] == '"') {
						cell.Append('"');
						i++;
					} else {
						quoted = false;
					}
				} else {
					cell.Append(ch);
				}
			} else if (ch == '"') {
				quoted = true;
				rowHasData = true;
			} else if (ch == ',') {
				row.Add(cell.ToString());
				cell.Length = 0;
				rowHasData = true;
			} else if (ch == '\r' || ch == '\n') {
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				if (rowHasData || cell.Length > 0) {
					row.Add(cell.ToString());
					rows.Add(row);
				}
				row = new List<string>();
				cell.Length = 0;
				rowHasData = false;
			} else {
				cell.Append(ch);
				rowHasData = true;
			}
		}
		if (rowHasData || cell.Length > 0) {
			row.Add(cell.ToString());
			rows.Add(row);
		}
		return rows;
	}
}
