using System;
using System.Collections.Generic;

/// <summary>
/// Typed reads from a decoded JSON object (MiniJSON gives whole numbers as long, others as double).
/// A missing key or a null value gives the type's default.
/// </summary>
public static class IDictionaryExtensions
{
	public static long GetLong(this Dictionary<string, object> d, string key)
	{
		object v;
		if (d == null || !d.TryGetValue(key, out v) || v == null) return 0L;
		return Convert.ToInt64(v);
	}

	public static int GetInt(this Dictionary<string, object> d, string key)
	{
		object v;
		if (d == null || !d.TryGetValue(key, out v) || v == null) return 0;
		return Convert.ToInt32(v);
	}

	public static float GetFloat(this Dictionary<string, object> d, string key)
	{
		object v;
		if (d == null || !d.TryGetValue(key, out v) || v == null) return 0f;
		return Convert.ToSingle(v);
	}

	public static bool GetBool(this Dictionary<string, object> d, string key)
	{
		object v;
		if (d == null || !d.TryGetValue(key, out v) || v == null) return false;
		if (v is bool) return (bool)v;
		if (v is string) return (string)v == "true" || (string)v == "1";
		return Convert.ToInt64(v) != 0;
	}

	public static string GetString(this Dictionary<string, object> d, string key)
	{
		object v;
		if (d == null || !d.TryGetValue(key, out v) || v == null) return null;
		return v.ToString();
	}

	/// <summary>A JSON array of numbers as long[]; missing gives an empty array.</summary>
	public static long[] GetLongArray(this Dictionary<string, object> d, string key)
	{
		object v;
		if (d == null || !d.TryGetValue(key, out v)) return new long[0];
		var list = v as IList<object>;
		if (list == null) return new long[0];
		var result = new long[list.Count];
		for (int i = 0; i < list.Count; i++) result[i] = Convert.ToInt64(list[i]);
		return result;
	}

	/// <summary>A JSON array of arrays of numbers as long[][]; missing gives an empty array.</summary>
	public static long[][] GetLongArray2(this Dictionary<string, object> d, string key)
	{
		object v;
		if (d == null || !d.TryGetValue(key, out v)) return new long[0][];
		var list = v as IList<object>;
		if (list == null) return new long[0][];
		var result = new long[list.Count][];
		for (int i = 0; i < list.Count; i++) {
			var inner = list[i] as IList<object> ?? new List<object>();
			result[i] = new long[inner.Count];
			for (int j = 0; j < inner.Count; j++) result[i][j] = Convert.ToInt64(inner[j]);
		}
		return result;
	}

	/// <summary>A JSON array of arrays of numbers as int[,] (rows of equal length); missing gives 0×0.</summary>
	public static int[,] GetIntMatrix(this Dictionary<string, object> d, string key)
	{
		long[][] rows = d.GetLongArray2(key);
		int w = 0;
		foreach (long[] r in rows) w = Math.Max(w, r.Length);
		var result = new int[rows.Length, w];
		for (int i = 0; i < rows.Length; i++)
			for (int j = 0; j < rows[i].Length; j++) result[i, j] = (int)rows[i][j];
		return result;
	}
}

public static class StringExtensions
{
	/// <summary>The last <paramref name="length"/> characters (the whole string if shorter).</summary>
	public static string Right(this string str, int length)
	{
		if (str.Length <= length) return str;
		return str.Substring(str.Length - length);
	}
}

public static class EnumExtensions
{
	/// <summary>The enum value as its int, e.g. <c>SlotType.Max.Get&lt;SlotType&gt;()</c> for a table size.</summary>
	public static int Get<T>(this T value) where T : struct, IConvertible
	{
		return Convert.ToInt32(value);
	}
}
