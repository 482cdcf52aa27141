// Stand-in for the Unity engine (UnityEngine): Resources (reads StandIn.ResourcesPath/<path>.<txt|csv|json|xml|bytes>;
// anything else is a placeholder asset, see GameObject.cs, with what <path>.prefab holds) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string textValue;

		public TextAsset() : this("") { }
		public TextAsset(string text)
		{
			textValue = text ?? "";
		}
		/// Stand-in extra: a TextAsset of these bytes (text is their UTF-8 decoding).
		public static TextAsset FromBytes(byte[] bytes)
		{
			TextAsset t = new TextAsset();
			t.textValue = DecodeUtf8(bytes);
			return t;
		}
		static string DecodeUtf8(byte[] b)
		{
			int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, start, b.Length - start);
		}
		public string text { get { return textValue; } }
		public override string ToString() { return textValue; }
	}

	public sealed class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".xml", ".bytes" };
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static string FindFile(string path)
		{
			foreach (string ext in textExtensions)
			{
				string f = Path.Combine(StandIn.ResourcesPath, path + ext);
				if (File.Exists(f)) return f;
			}
			return null;
		}

		static string LastPart(string path)
		{
			int i = path.LastIndexOf('/');
			return i < 0 ? path : path.Substring(i + 1);
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + "|" + path;
			Object o;
			if (loaded.TryGetValue(key, out o) && o != null) return o;
			string file = FindFile(path);
			// A blank asset file with Unity's extension names the type of an untyped load: .controller, or .asset holding the type's name.
			string typed = Path.Combine(StandIn.ResourcesPath, path);
			if (file == null && systemTypeInstance == typeof(Object) && File.Exists(typed + ".controller")) systemTypeInstance = typeof(RuntimeAnimatorController);
			if (file == null && systemTypeInstance == typeof(Object) && File.Exists(typed + ".asset")) systemTypeInstance = StandIn.FindType(File.ReadAllText(typed + ".asset").Trim());
			if (file != null && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset)))
			{
				TextAsset t = TextAsset.FromBytes(File.ReadAllBytes(file));
				t.name = LastPart(path);
				o = t;
			}
			else
			{
				o = StandIn.MakePlaceholderAsset(systemTypeInstance, LastPart(path));
				// what the prefab holds beyond its placeholder: the project's prefab file
				string prefab = typed + ".prefab";
				if (File.Exists(prefab) && (o is GameObject || o is Component)) PrefabFile.Apply(o as GameObject ?? ((Component)o).gameObject, File.ReadAllText(prefab));
			}
			loaded[key] = o;
			return o;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.isDone = true;
			return op;
		}

		internal static void Reset() { loaded.Clear(); }
	}
}
