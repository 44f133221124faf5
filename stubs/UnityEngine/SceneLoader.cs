// Stand-in for Unity's scene deserialization (Unity is not here): builds a scene from a layout text file by reflection, in file order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneLoader
	{
		struct Line
		{
			public string m_text, m_file;
			public int m_no;
			public Object m_target;
		}

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		internal static void Load(string path)
		{
			List<Line> lines = new List<Line>(), members = new List<Line>();
			Read(path, lines);
			List<GameObject> stack = new List<GameObject>(), created = new List<GameObject>(), roots = new List<GameObject>(), inactive = new List<GameObject>();
			GameObject go = null;
			Component comp = null;
			foreach (Line line in lines)
			{
				Line l = line;
				string body = l.m_text.TrimStart(' ');
				int depth = (l.m_text.Length - body.Length) / 2;
				try
				{
					if (body[0] == '+')
					{
						Type type = FindType(body.Substring(1).Trim());
						comp = type == typeof(Transform) ? go.transform : (Component)Activator.CreateInstance(type, true);
						if (comp != go.transform)
							go.Attach(comp);
					}
					else if (body[0] == '.')
					{
						l.m_text = body.Substring(1);
						l.m_target = comp != null ? comp : go.transform;
						members.Add(l);
					}
					else
					{
						bool off = body[0] == '!';
						stack.RemoveRange(depth, stack.Count - depth);
						go = new GameObject((off ? body.Substring(1) : body).Trim(), depth > 0 ? stack[depth - 1].transform : null);
						stack.Add(go);
						created.Add(go);
						if (depth == 0)
							roots.Add(go);
						if (off)
							inactive.Add(go);
						comp = null;
					}
				}
				catch (Exception e)
				{
					Debug.LogError(l.m_file + ":" + l.m_no + ": " + e.Message);
				}
			}
			foreach (Line l in members)
			{
				int sp = l.m_text.IndexOf(' ');
				try
				{
					Set(l.m_target, sp < 0 ? l.m_text : l.m_text.Substring(0, sp), sp < 0 ? "" : l.m_text.Substring(sp + 1), roots);
				}
				catch (Exception e)
				{
					Debug.LogError(l.m_file + ":" + l.m_no + ": " + (e is TargetInvocationException ? e.InnerException : e).Message);
				}
			}
			foreach (GameObject g in inactive)
				g.m_activeSelf = false;
			Engine.Activate(created.FindAll(g => g.activeInHierarchy));
		}

		static void Read(string path, List<Line> lines)
		{
			string[] all = File.ReadAllLines(path);
			for (int i = 0; i < all.Length; i++)
			{
				string trimmed = all[i].Trim();
				if (trimmed.Length == 0 || trimmed[0] == '#')
					continue;
				if (all[i].StartsWith("@include "))
					Read(Path.Combine(Path.GetDirectoryName(path), trimmed.Substring(9).Trim() + ".txt"), lines);
				else
					lines.Add(new Line { m_text = all[i], m_file = path, m_no = i + 1 });
			}
		}

		static Type FindType(string name)
		{
			Type type;
			if (s_types.TryGetValue(name, out type))
				return type;
			foreach (string asm in new string[] { "Assembly-CSharp", "NGUI" })
			{
				try
				{
					Assembly.Load(asm);
				}
				catch (Exception)
				{
				}
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				// Only a Component type in the global namespace is taken from the loaded
				// assemblies, and otherwise only UnityEngine's own type, so a component class
				// inside another namespace, which a Unity scene can hold, fails here.
				if (t != null && t.Namespace == null && typeof(Component).IsAssignableFrom(t))
					type = t;
			}
			type = type ?? typeof(Object).Assembly.GetType("UnityEngine." + name);
			if (type == null)
				throw new TypeLoadException("no component type " + name);
			return s_types[name] = type;
		}

		static void Set(Object target, string name, string value, List<GameObject> roots)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Declared);
				if (f != null)
				{
					f.SetValue(f.IsStatic ? null : target, Parse(f.FieldType, value, roots));
					return;
				}
				PropertyInfo p = t.GetProperty(name, Declared);
				if (p != null && p.GetSetMethod(true) != null)
				{
					p.SetValue(p.GetSetMethod(true).IsStatic ? null : target, Parse(p.PropertyType, value, roots));
					return;
				}
			}
			throw new MissingMemberException(target.GetType().Name, name);
		}

		static object Parse(Type type, string s, List<GameObject> roots)
		{
			if (type == typeof(string))
				return s;
			if (type.IsEnum)
				return Enum.Parse(type, s.Trim());
			if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4))
			{
				float[] v = new float[4];
				string[] parts = s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < parts.Length; i++)
					v[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
				if (type == typeof(Vector2))
					return new Vector2(v[0], v[1]);
				return type == typeof(Vector3) ? (object)new Vector3(v[0], v[1], v[2]) : new Vector4(v[0], v[1], v[2], v[3]);
			}
			if (type == typeof(TextAsset))
				return TextAsset.FromFile(Path.Combine(Application.dataPath, s.Trim()));
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Transform t = Resolve(s.Trim(), roots);
				if (t == null || type == typeof(GameObject))
					return t == null ? null : t.m_gameObject;
				return t.GetComponent(type);
			}
			Type elem = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			// Any other type that is neither an array nor a List goes to Convert.ChangeType, so a
			// field of a serializable class or struct, which Unity fills from nested serialized
			// data, throws here and the error is logged for that line.
			if (elem == null)
				return Convert.ChangeType(s.Trim(), type, CultureInfo.InvariantCulture);
			List<object> items = new List<object>();
			foreach (string item in s.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				if (elem != typeof(TextAsset) || item.IndexOfAny(new char[] { '*', '?' }) < 0)
				{
					items.Add(Parse(elem, item, roots));
					continue;
				}
				string full = Path.Combine(Application.dataPath, item);
				string[] files = Directory.GetFiles(Path.GetDirectoryName(full), Path.GetFileName(full));
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
					items.Add(TextAsset.FromFile(file));
			}
			IList result = type.IsArray ? (IList)Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < items.Count; i++)
			{
				if (type.IsArray)
					result[i] = items[i];
				else
					result.Add(items[i]);
			}
			return result;
		}

		static Transform Resolve(string path, List<GameObject> roots)
		{
			if (path == "null")
				return null;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (List<GameObject> list in new List<GameObject>[] { roots, Engine.s_roots })
			{
				foreach (GameObject r in list)
				{
					if (r.m_name != first)
						continue;
					Transform t = slash < 0 ? r.m_transform : r.m_transform.Find(path.Substring(slash + 1));
					if (t != null)
						return t;
				}
			}
			throw new ArgumentException("no object at path '" + path + "'");
		}
	}
}
