// Stand-in for UnityEngine.Transform (Unity is not here): hierarchy by creation order, positions as translation only, rotation/scale as plain values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Vector3 m_localScale = Vector3.one;
		internal Quaternion m_localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value); }
		}

		void SetParent(Transform parent)
		{
			if (ReferenceEquals(parent, m_parent))
				return;
			GameObject go = m_gameObject;
			bool was = go.activeInHierarchy;
			Vector3 world = position;
			if (m_parent != null)
				m_parent.m_children.Remove(this);
			else
				Engine.s_roots.Remove(go);
			m_parent = parent;
			if (parent != null)
				parent.m_children.Add(this);
			else
				Engine.s_roots.Add(go);
			position = world;
			Engine.ActiveChanged(go, was);
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.m_children)
				{
					if (c.m_gameObject.m_name == part)
					{
						found = c;
						break;
					}
				}
				if (found == null)
					return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Vector3 position
		{
			// Only parent positions are summed, ignoring parent rotation and scale, which Unity's
			// world position applies.
			get { return m_parent == null ? m_localPosition : m_parent.position + m_localPosition; }
			set { m_localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Quaternion rotation
		{
			// This returns the local rotation, unlike Unity, where rotation is in world space and
			// includes the parents' rotations.
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public void Rotate(Vector3 eulerAngles)
		{
			m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			return position - this.position;
		}
	}
}
