// Stand-in for NGUI's UIButton (NGUI is not here): runs its onClick delegates, with UIButton.current set, when it gets the OnClick message.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool m_bColliderEnabled = true;	// NGUI switches the button's collider
	string m_normalSprite;

	public bool isEnabled
	{
		get { return enabled && m_bColliderEnabled; }
		set { m_bColliderEnabled = value; }
	}

	public string normalSprite
	{
		get { return m_normalSprite; }
		set
		{
			m_normalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null)
				sprite.spriteName = value;
		}
	}

	void OnClick()
	{
		// NGUI also skips the click while another button's onClick runs.
		if (isEnabled)
		{
			current = this;
			EventDelegate.Execute(onClick);
			current = null;
		}
	}
}
