// Stand-in for UnityEngine.GameObject (Unity is not here): components, activation with Unity's messages, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_dontDestroy;

		/// <summary>
		/// A plain int here with no range check, unlike Unity, which rejects a layer outside 0..31.
		/// </summary>
		public int layer { get; set; }

		public GameObject() : this("New Game Object", null)
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		internal GameObject(string name, Transform parent)
		{
			m_name = name;
			m_transform = new Transform();
			Attach(m_transform);
			if (parent == null)
				Engine.s_roots.Add(this);
			else
			{
				m_transform.m_parent = parent;
				parent.m_children.Add(m_transform);
			}
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour)
				Engine.s_behaviours.Add((MonoBehaviour)c);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			Engine.ActiveChanged(this, was);
		}

		public static GameObject Find(string name)
		{
			int slash = name.IndexOf('/');
			string first = slash < 0 ? name : name.Substring(0, slash);
			GameObject result = null;
			Engine.SearchActive(go =>
			{
				if (go.m_name != first)
					return false;
				Transform t = slash < 0 ? go.m_transform : go.m_transform.Find(name.Substring(slash + 1));
				if (t != null && t.m_gameObject.activeInHierarchy)
					result = t.m_gameObject;
				return result != null;
			});
			return result;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (activeInHierarchy)
			{
				c.m_awoken = true;
				Engine.Send(c, Engine.Msg.Awake);
				Engine.Enable(c);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T && !c.m_destroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
					return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.m_components)
			{
				if (c is T && !c.m_destroyed)
					list.Add((T)(object)c);
			}
			foreach (Transform child in go.m_transform.m_children)
				Collect(child.m_gameObject, includeInactive, list);
		}

		public void SendMessage(string methodName)
		{
			Engine.SendMessage(this, methodName, null, false);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.SendMessage(this, methodName, value, true);
		}
	}
}
