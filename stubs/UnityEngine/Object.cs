// Stand-in for UnityEngine.Object (Unity is not here): names, Unity's fake null, Destroy, FindObjectOfType, DontDestroyOnLoad, Instantiate.
using System;

namespace UnityEngine
{
	public class Object
	{
		internal string m_name = "";
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public static implicit operator bool(Object obj)
		{
			return (object)obj != null && !obj.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			return (other == null || (object)o != null) && this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			Engine.DestroyLater(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.DestroyLater(obj, t);
		}

		public static Object FindObjectOfType(Type type)
		{
			Component result = null;
			Engine.SearchActive(go =>
			{
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c) && !c.m_destroyed && (!(c is Behaviour) || ((Behaviour)c).m_enabled))
					{
						result = c;
						return true;
					}
				}
				return false;
			});
			return result;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (!go)
				return;
			Transform t = go.transform;
			while (t.m_parent != null)
				t = t.m_parent;
			t.m_gameObject.m_dontDestroy = true;
		}

		public static Object Instantiate(Object original)
		{
			System.Collections.Generic.Dictionary<Object, Object> map;
			if (original is GameObject)
				return Engine.Clone((GameObject)original, out map);
			if (original is Component)
			{
				Engine.Clone(((Component)original).gameObject, out map);
				return map[original];
			}
			// A shallow member copy that keeps the name, unlike Unity, which copies serialized
			// fields and appends "(Clone)" to the name.
			return (Object)original.MemberwiseClone();
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspector : Attribute
	{
	}
}
