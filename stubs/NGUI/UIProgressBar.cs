// Stand-in for NGUI's UIProgressBar and its UIScrollBar and UISlider (NGUI is not here): a 0..1 value; a change runs onChange with UIProgressBar.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	protected float m_value = 1f;

	public float value
	{
		get { return m_value; }
		set
		{
			float val = value < 0f ? 0f : (value > 1f ? 1f : value);
			if (m_value != val)
			{
				m_value = val;
				if (current == null && NGUITools.GetActive(this))
				{
					current = this;
					try
					{
						EventDelegate.Execute(onChange);
					}
					finally
					{
						current = null;
					}
				}
			}
		}
	}
}

public class UIScrollBar : UIProgressBar
{
}

public class UISlider : UIProgressBar
{
}
