// Stand-in for NGUI's EventDelegate (NGUI is not here): a callback kept in a widget's event list (onClick, onChange) and run by Execute.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback m_callback;

	public EventDelegate(Callback callback)
	{
		m_callback = callback;
	}

	public void Execute()
	{
		if (m_callback != null)
			m_callback();
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].m_callback == callback)
				return list[i];
		}
		EventDelegate ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].m_callback == callback)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static void Execute(List<EventDelegate> list)
	{
		// like NGUI: a callback may add or remove delegates of the same list while it runs
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				// Unlike NGUI's EventDelegate there is no oneShot flag, so a delegate stays in the
				// list until it is removed.
				del.Execute();
				if (i >= list.Count)
					break;
				if (list[i] != del)
					continue;
			}
			++i;
		}
	}
}
