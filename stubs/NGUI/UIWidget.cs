// Stand-in for NGUI's UIWidget and the widgets built on it, UILabel, UISprite and UITexture (NGUI is not here): they keep what they would draw.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	protected int m_width = 100;
	protected int m_height = 100;

	public int width
	{
		get { return m_width; }
		set { m_width = value; }
	}

	public int height
	{
		get { return m_height; }
		set { m_height = value; }
	}
}

public class UILabel : UIWidget
{
	string m_text = "";

	public string text
	{
		get { return m_text; }
		set { m_text = value; }
	}
}

public class UISprite : UIWidget
{
	string m_spriteName;

	public string spriteName
	{
		get { return m_spriteName; }
		set { m_spriteName = value; }
	}
}

public class UITexture : UIWidget
{
	Texture m_mainTexture;

	public Texture mainTexture
	{
		get { return m_mainTexture; }
		set { m_mainTexture = value; }
	}
}
