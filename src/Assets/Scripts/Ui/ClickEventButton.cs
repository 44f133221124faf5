using UnityEngine;
using System;

public class ClickEventArgs : EventArgs
{
	public object eventData;

	public ClickEventArgs(object _data)
	{
		eventData = _data;
	}
}

// NGUI 가 보내는 OnClick 을 onClick(sender, ClickEventArgs) 이벤트로 넘겨준다.
public class ClickEventButton : MonoBehaviour
{
	public object data;
	public event EventHandler<ClickEventArgs> onClick;

	void OnClick()
	{
		if (onClick != null)
		{
			onClick(this, new ClickEventArgs(data));
		}
	}
}
