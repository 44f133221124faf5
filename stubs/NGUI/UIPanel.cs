// Stand-in for NGUI's UIPanel and UIScrollView (NGUI is not here): a clipped panel keeps its clip region and offset; the scroll view only marks a scrollable panel.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	Vector2 m_clipOffset;
	Vector4 m_baseClipRegion;	// centre x, y and size z, w; zero size = not clipped

	public Vector2 clipOffset
	{
		get { return m_clipOffset; }
		set { m_clipOffset = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return m_baseClipRegion; }
		set { m_baseClipRegion = value; }
	}

	public Vector2 GetViewSize()
	{
		if (m_baseClipRegion.z == 0f && m_baseClipRegion.w == 0f)
			return new Vector2(Screen.width, Screen.height);
		return new Vector2(m_baseClipRegion.z, m_baseClipRegion.w);
	}
}

public class UIScrollView : MonoBehaviour
{
}
