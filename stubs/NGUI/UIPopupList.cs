// Stand-in for NGUI's UIPopupList (NGUI is not here): a drop-down list of items; value is the chosen item.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();

	string m_value;

	public string value
	{
		get { return m_value; }
		set { m_value = value; }
	}

	public void AddItem(string text)
	{
		items.Add(text);
	}
}
