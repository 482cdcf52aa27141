// Stand-in for the Unity engine (UnityEngine): what a prefab holds beyond its placeholder (GameObject.cs), read from the
// project's prefab files (src/Resources/<path>.prefab) and from a bundle whose asset is a prefab. Not Unity's format:
// JSON, { "Script": { "field": value, ... }, "child/path": { "Script": ... }, "active": false, ... }, each script got
// (or added) on the prefab's root or that child, "active" its object's own active flag. A value for an object field
// is a path below the prefab's root ("" is the root; missing objects are made as placeholders), or a description of
// the object the field already holds; [x, y, z] is a Vector3, [...] an array or list; an object with "target" and
// "method" a wired message (the method of the script at that path); any other object a plain value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class PrefabFile
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static void Apply(GameObject root, string json)
		{
			Describe(root, root, (Dictionary<string, object>)MiniJSON.Json.Deserialize(json));
		}

		static void Describe(GameObject go, GameObject root, Dictionary<string, object> scripts)
		{
			foreach (KeyValuePair<string, object> script in scripts)
			{
				if (script.Key == "active") { go.SetActive((bool)script.Value); continue; }
				Type type = StandIn.FindType(script.Key);
				// a key that names no script is a child's path, with that child's scripts
				if (type == null) Describe(At(go, script.Key), root, (Dictionary<string, object>)script.Value);
				else Fill(go.GetComponent(type), (Dictionary<string, object>)script.Value, root);
			}
		}

		static void Fill(object target, Dictionary<string, object> fields, GameObject root)
		{
			foreach (KeyValuePair<string, object> f in fields)
			{
				FieldInfo field = null;
				for (Type t = target.GetType(); t != null && field == null; t = t.BaseType) field = t.GetField(f.Key, Members | BindingFlags.DeclaredOnly);
				field.SetValue(target, Value(f.Value, field.FieldType, field.GetValue(target), root));
			}
		}

		static object Value(object v, Type t, object current, GameObject root)
		{
			Dictionary<string, object> o = v as Dictionary<string, object>;
			List<object> list = v as List<object>;
			if (typeof(Object).IsAssignableFrom(t))
			{
				GameObject go;
				if (o == null) go = At(root, (string)v);
				else
				{
					// the field's own object: a placeholder child, or a prefab asset (a root of its own)
					go = current as GameObject ?? ((Component)current).gameObject;
					Describe(go, go.transform.parent == null ? go : root, o);
				}
				return t == typeof(GameObject) ? (object)go : go.GetComponent(t);
			}
			if (t == typeof(Vector3)) return new Vector3(Number(list[0]), Number(list[1]), Number(list[2]));
			if (t.IsArray)
			{
				Array a = Array.CreateInstance(t.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++) a.SetValue(Value(list[i], t.GetElementType(), null, root), i);
				return a;
			}
			if (list != null)
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in list) l.Add(Value(e, t.GetGenericArguments()[0], null, root));
				return l;
			}
			if (o != null && o.ContainsKey("method"))
			{
				string method = (string)o["method"];
				Component owner = At(root, (string)o["target"]).components.First(c => c.GetType().GetMethod(method, Members) != null);
				ConstructorInfo ctor = t.GetConstructors().First(c => c.GetParameters().Length == 1);
				return ctor.Invoke(new object[] { Delegate.CreateDelegate(ctor.GetParameters()[0].ParameterType, owner, method) });
			}
			if (o != null)
			{
				object plain = current ?? Activator.CreateInstance(t);
				Fill(plain, o, root);
				return plain;
			}
			if (t.IsEnum) return Enum.Parse(t, v.ToString());
			return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}

		static float Number(object v) { return Convert.ToSingle(v, CultureInfo.InvariantCulture); }

		static GameObject At(GameObject root, string path)
		{
			GameObject go = root;
			if (path.Length > 0)
				foreach (string name in path.Split('/'))
				{
					Transform child = go.transform.Find(name);
					go = child != null ? child.gameObject : StandIn.NewPlaceholderChild(go, name);
				}
			return go;
		}
	}
}
