// Stand-in for NGUI's UIInput (NGUI is not here): a text field; value is what the user typed.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	string m_value = "";

	public string value
	{
		get { return m_value; }
		set { m_value = value; }
	}
}
