// Stand-in for NGUI's UIToggle (NGUI is not here): a checkbox or tab; clicking flips value, toggles of one group exclude each other, onChange runs with UIToggle.current set (also once at Start, as NGUI does).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static List<UIToggle> m_list = new List<UIToggle>();	// enabled toggles, searched for group members

	public static UIToggle current;

	public int group = 0;
	public bool startsActive = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool m_bActive = true;
	bool m_bStarted = false;

	public bool value
	{
		get { return m_bStarted ? m_bActive : startsActive; }
		set
		{
			// Unlike NGUI, there is no optionCanBeNone, so a toggle in a group cannot turn itself
			// off.
			if (!m_bStarted)
				startsActive = value;
			else if (group == 0 || value)
				Set(value);
		}
	}

	void OnEnable()
	{
		m_list.Add(this);
	}

	void OnDisable()
	{
		m_list.Remove(this);
	}

	void Start()
	{
		m_bActive = !startsActive;
		m_bStarted = true;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled)
			value = !value;
	}

	void Set(bool state)
	{
		if (!m_bStarted)
		{
			m_bActive = state;
			startsActive = state;
		}
		else if (m_bActive != state)
		{
			if (group != 0 && state)
			{
				m_list.RemoveAll(t => t == null);	// toggles whose objects went without OnDisable (Engine.Reset)
				for (int i = 0, imax = m_list.Count; i < imax; )
				{
					UIToggle other = m_list[i];
					if (other != this && other.group == group)
						other.Set(false);
					if (m_list.Count != imax)
					{
						imax = m_list.Count;
						i = 0;
					}
					else
						++i;
				}
			}
			m_bActive = state;
			if (current == null)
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
