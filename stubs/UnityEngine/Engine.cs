// Stand-in for the Unity player loop (Unity is not here): object registry, Unity's messages, frames, coroutines, destroys, clones and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every Frame advances game time by exactly this times timeScale, unlike Unity, where
		/// deltaTime follows measured frame time.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		public static bool QuitRequested;

		/// <summary>
		/// There is no FixedUpdate message, so FixedUpdate methods are never called, unlike Unity;
		/// WaitForFixedUpdate resumes once per frame, before Update.
		/// </summary>
		internal enum Msg { Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnDestroy }
		internal enum Wait { Running, Next, Fixed, Seconds, EndOfFrame, Child, Async }

		class PendingLoad
		{
			public AsyncOperation m_op;
			public int m_buildIndex;
		}

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		internal static List<GameObject> s_roots = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
		static List<PendingLoad> s_loads = new List<PendingLoad>();
		static Dictionary<Type, MethodInfo[]> s_messages = new Dictionary<Type, MethodInfo[]>();
		static Dictionary<(Type, string, bool), MethodInfo> s_sendCache = new Dictionary<(Type, string, bool), MethodInfo>();
		static int s_pass;

		public static void Reset()
		{
			foreach (GameObject go in AllObjects())
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components)
					c.m_destroyed = true;
			}
			s_roots.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_loads.Clear();
			Time.s_time = Time.s_realtime = 0.0;
			Time.s_deltaTime = 0f;
			Time.s_frameCount = 0;
			Time.timeScale = 1f;
			Input.Reset();
			QuitRequested = false;
			PlayerPrefs.Reload();
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject go in s_roots.ToArray())
			{
				if (!go.m_dontDestroy)
					DestroyNow(go);
			}
			// Scenes are read from text files under Scenes in dataPath, not from Unity scene
			// assets.
			SceneLoader.Load(Path.Combine(Application.dataPath, "Scenes", name + ".txt"));
		}

		public static void LoadScene(int buildIndex)
		{
			List<string> names = new List<string>();
			// Build.txt lists scene names in build-index order, with blank lines skipped.
			foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, "Scenes", "Build.txt")))
			{
				if (line.Trim().Length > 0)
					names.Add(line.Trim());
			}
			LoadScene(names[buildIndex]);
		}

		internal static AsyncOperation LoadSceneAsync(int buildIndex)
		{
			PendingLoad p = new PendingLoad { m_op = new AsyncOperation(), m_buildIndex = buildIndex };
			s_loads.Add(p);
			return p.m_op;
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
			for (int i = 0; i < frames && !QuitRequested; i++)
				Frame();
		}

		public static void Frame()
		{
			Time.s_frameCount++;
			Time.s_realtime += FrameTime;
			Time.s_deltaTime = FrameTime * Time.timeScale;
			Time.s_time += Time.s_deltaTime;
			// A load goes 0.3, 0.6, 0.9 on its first three frames, reaches 1 and done on the
			// fourth, and the scene is swapped on the fifth; Unity's timing follows the real load.
			foreach (PendingLoad p in s_loads.ToArray())
			{
				if (p.m_op.m_done)
				{
					// the frame after the load shows done, the new scene takes over
					s_loads.Remove(p);
					LoadScene(p.m_buildIndex);
				}
				else if (p.m_op.m_progress < 0.85f)
					p.m_op.m_progress += 0.3f;
				else
				{
					p.m_op.m_progress = 1f;
					p.m_op.m_done = true;
				}
			}
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_started && b.m_live)
				{
					b.m_started = true;
					Send(b, Msg.Start);
				}
			}
			Resume(Wait.Fixed);
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_started && b.m_live)
					Send(b, Msg.Update);
			}
			Resume(Wait.Next);
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_started && b.m_live)
					Send(b, Msg.LateUpdate);
			}
			Resume(Wait.EndOfFrame);
			for (int i = 0; i < s_destroys.Count; i++)
			{
				if (s_destroys[i].Value > Time.s_time)
					continue;
				Object o = s_destroys[i].Key;
				s_destroys.RemoveAt(i--);
				DestroyNow(o);
			}
			s_coroutines.RemoveAll(c => c.m_done);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			Input.EndFrame();
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in s_roots)
				Collect(root, list, true, true);
			return list;
		}

		internal static GameObject SearchActive(Func<GameObject, bool> match)
		{
			foreach (GameObject root in s_roots)
			{
				GameObject found = SearchActive(root, match);
				if (found != null)
					return found;
			}
			return null;
		}

		static GameObject SearchActive(GameObject go, Func<GameObject, bool> match)
		{
			if (!go.m_activeSelf)
				return null;
			if (match(go))
				return go;
			foreach (Transform t in go.m_transform.m_children)
			{
				GameObject found = SearchActive(t.m_gameObject, match);
				if (found != null)
					return found;
			}
			return null;
		}

		static void Collect(GameObject go, List<GameObject> list, bool self, bool includeInactive)
		{
			if (!self && !includeInactive && !go.m_activeSelf)
				return;
			list.Add(go);
			foreach (Transform t in go.m_transform.m_children)
				Collect(t.m_gameObject, list, false, includeInactive);
		}

		// ---- messages and activation

		static MethodInfo FindMethod(Type type, string name, bool hasArg, bool exact)
		{
			MethodInfo other = null;
			for (Type t = type; t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(Declared))
				{
					if (mi.Name != name || mi.IsGenericMethodDefinition)
						continue;
					int n = mi.GetParameters().Length;
					if (n == (hasArg ? 1 : 0))
						return mi;
					if (n < 2 && other == null && !exact)
						other = mi;
				}
			}
			return other;
		}

		static void Invoke(Component c, MethodInfo mi, object[] args)
		{
			try
			{
				IEnumerator routine = mi.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null) as IEnumerator;
				if (routine != null && c is MonoBehaviour)
					((MonoBehaviour)c).StartCoroutine(routine);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}

		internal static void Send(Component c, Msg msg)
		{
			MethodInfo[] m;
			if (!s_messages.TryGetValue(c.GetType(), out m))
			{
				string[] names = Enum.GetNames(typeof(Msg));
				m = new MethodInfo[names.Length];
				for (int i = 0; i < names.Length; i++)
					m[i] = FindMethod(c.GetType(), names[i], false, true);
				s_messages[c.GetType()] = m;
			}
			if (m[(int)msg] != null)
				Invoke(c, m[(int)msg], null);
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasArg)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_destroyed)
					continue;
				MethodInfo mi;
				if (!s_sendCache.TryGetValue((c.GetType(), name, hasArg), out mi))
					s_sendCache[(c.GetType(), name, hasArg)] = mi = FindMethod(c.GetType(), name, hasArg, false);
				// A message with no receiver is skipped silently, whereas Unity's SendMessage by
				// default logs an error when no component has the method.
				if (mi == null)
					continue;
				ParameterInfo[] ps = mi.GetParameters();
				object arg = hasArg ? value : ps.Length == 0 ? null : ps[0].HasDefaultValue ? ps[0].DefaultValue : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null;
				Invoke(c, mi, ps.Length == 0 ? null : new object[] { arg });
			}
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (go.activeInHierarchy == was)
				return;
			List<GameObject> nodes = new List<GameObject>();
			Collect(go, nodes, true, false);
			if (!was)
			{
				Activate(nodes);
				return;
			}
			foreach (GameObject n in nodes)
			{
				foreach (Component c in n.m_components.ToArray())
					Disable(c);
			}
			StopDeadCoroutines();
		}

		internal static void Activate(List<GameObject> nodes)
		{
			foreach (GameObject n in nodes)
			{
				foreach (Component c in n.m_components.ToArray())
				{
					if (!c.m_awoken && !c.m_destroyed && n.activeInHierarchy)
					{
						c.m_awoken = true;
						Send(c, Msg.Awake);
					}
				}
			}
			foreach (GameObject n in nodes)
			{
				foreach (Component c in n.m_components.ToArray())
					Enable(c);
			}
		}

		internal static void Enable(Component c)
		{
			if (c.m_live || !c.m_awoken || c.m_destroyed || !c.m_gameObject.activeInHierarchy || c is Behaviour && !((Behaviour)c).m_enabled)
				return;
			c.m_live = true;
			Send(c, Msg.OnEnable);
		}

		internal static void Disable(Component c)
		{
			if (!c.m_live)
				return;
			c.m_live = false;
			Send(c, Msg.OnDisable);
		}

		// ---- coroutines

		internal static void Step(Coroutine co)
		{
			co.m_wait = Wait.Running;
			co.m_waitOn = null;
			object y;
			try
			{
				if (!co.m_routine.MoveNext())
				{
					Finish(co);
					return;
				}
				y = co.m_routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				Finish(co);
				return;
			}
			if (co.m_done)
				return;
			co.m_frame = Time.s_frameCount;
			co.m_pass = s_pass;
			co.m_wait = Wait.Next;
			if (y is WaitForSeconds)
			{
				co.m_wait = Wait.Seconds;
				co.m_until = Time.s_time + ((WaitForSeconds)y).m_seconds;
			}
			else if (y is WaitForEndOfFrame)
				co.m_wait = Wait.EndOfFrame;
			else if (y is WaitForFixedUpdate)
				co.m_wait = Wait.Fixed;
			else if (y is Coroutine && !((Coroutine)y).m_done)
				co.m_wait = Wait.Child;
			else if (y is AsyncOperation)
				co.m_wait = Wait.Async;
			co.m_waitOn = y;
		}

		static void Finish(Coroutine co)
		{
			if (co.m_done)
				return;
			co.m_done = true;
			foreach (Coroutine w in s_coroutines.ToArray())
			{
				if (!w.m_done && w.m_wait == Wait.Child && w.m_waitOn == co)
					Step(w);
			}
		}

		static void Resume(Wait phase)
		{
			int pass = ++s_pass;
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_pass >= pass)
					continue;
				bool ready;
				if (phase == Wait.EndOfFrame)
					ready = co.m_wait == Wait.EndOfFrame;
				else if (co.m_frame >= Time.s_frameCount)
					ready = false;
				else if (phase == Wait.Fixed)
					ready = co.m_wait == Wait.Fixed;
				else
					ready = co.m_wait == Wait.Next || co.m_wait == Wait.Seconds && Time.s_time >= co.m_until || co.m_wait == Wait.Async && ((AsyncOperation)co.m_waitOn).m_done;
				if (ready)
					Step(co);
			}
		}

		static void StopDeadCoroutines()
		{
			foreach (Coroutine co in s_coroutines)
			{
				if (!co.m_done && (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy))
					co.m_done = true;
			}
		}

		// ---- destroy

		internal static void DestroyLater(Object obj, float delay)
		{
			if (obj)
				s_destroys.Add(new KeyValuePair<Object, double>(obj, delay > 0f ? Time.s_time + delay : -1.0));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj is Transform ? ((Transform)obj).m_gameObject : obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<GameObject> nodes = new List<GameObject>();
				Collect(go, nodes, true, true);
				foreach (GameObject n in nodes)
				{
					foreach (Component c in n.m_components.ToArray())
						Disable(c);
				}
				foreach (GameObject n in nodes)
				{
					foreach (Component c in n.m_components.ToArray())
					{
						if (c.m_awoken && !c.m_destroyed)
							Send(c, Msg.OnDestroy);
					}
				}
				if (go.m_transform.m_parent != null)
					go.m_transform.m_parent.m_children.Remove(go.m_transform);
				else
					s_roots.Remove(go);
				foreach (GameObject n in nodes)
				{
					n.m_destroyed = true;
					foreach (Component c in n.m_components)
						c.m_destroyed = true;
				}
			}
			else if (comp != null)
			{
				Disable(comp);
				if (comp.m_awoken)
					Send(comp, Msg.OnDestroy);
				comp.m_gameObject.m_components.Remove(comp);
				comp.m_destroyed = true;
			}
			else
				obj.m_destroyed = true;
			StopDeadCoroutines();
		}

		// ---- Instantiate

		internal static GameObject Clone(GameObject src, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneNode(src, null, map);
			root.m_name = src.m_name + "(Clone)";
			// The clone takes the source's world position but its local rotation and scale, while
			// Unity's Instantiate also keeps the world rotation.
			root.m_transform.m_localPosition = src.m_transform.position;
			foreach (KeyValuePair<Object, Object> kv in map)
			{
				if (kv.Key is Component && !(kv.Key is Transform))
					CopyFields((Component)kv.Key, (Component)kv.Value, map);
			}
			if (root.m_activeSelf)
			{
				List<GameObject> nodes = new List<GameObject>();
				Collect(root, nodes, true, false);
				Activate(nodes);
			}
			return root;
		}

		static GameObject CloneNode(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.m_name, parent);
			go.m_activeSelf = src.m_activeSelf;
			go.layer = src.layer;
			Transform st = src.m_transform, t = go.m_transform;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in st.m_children)
				CloneNode(child.m_gameObject, t, map);
			return go;
		}

		/// <summary>
		/// Every declared field except delegates is copied, private and non-serialized ones and
		/// dictionaries included, unlike Unity's Instantiate, which copies only serialized fields;
		/// arrays and List&lt;&gt; are copied with references inside the cloned tree remapped, and
		/// other objects are shared.
		/// </summary>
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
			if (src is Behaviour)
				((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object mapped;
			if (v is Object && map.TryGetValue((Object)v, out mapped))
				return mapped;
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < a.Length; i++)
						a.SetValue(CopyValue(a.GetValue(i), map), i);
				}
				return a;
			}
			if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in (IList)v)
					list.Add(item is Object ? CopyValue(item, map) : item);
				return list;
			}
			return v;
		}
	}
}
