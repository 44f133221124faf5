// Stand-in for the Android device plugin (Android twin of IOSData, not rebuilt): records and prints the local-notification alarms.
using UnityEngine;
using System.Collections.Generic;

public class AndroidData : MonoBehaviour
{
	private static AndroidData _instance;

	public Dictionary<ConstantObj.AlarmType, long> m_Alarms = new Dictionary<ConstantObj.AlarmType, long>();	// alarm -> seconds from when it was set

	public static AndroidData GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(AndroidData)) as AndroidData;
			if (_instance == null)
			{
				GameObject obj = new GameObject("AndroidData");
				_instance = obj.AddComponent<AndroidData>();
			}
		}
		return _instance;
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public bool IsInited()
	{
		return true;
	}

	public void SetAlarm(long _time, ConstantObj.AlarmType _id)
	{
		m_Alarms[_id] = _time;
		Debug.Log("AndroidData SetAlarm: " + _id + " in " + _time + " s");
	}

	public void ReleaseAlarm(ConstantObj.AlarmType _id)
	{
		m_Alarms.Remove(_id);
		Debug.Log("AndroidData ReleaseAlarm: " + _id);
	}
}
