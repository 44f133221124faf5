/*
 * Singleton component whose Log and MsgFromiOs write messages to Unity's debug log. The static
 * version, country and locale methods and both alarm methods have empty bodies, so calling them
 * has no effect.
 */
using UnityEngine;

public class IOSData : MonoBehaviour {
	private static IOSData _instance;
	
	public static IOSData GetInstance(){
		if(_instance == null) {
			_instance = FindObjectOfType(typeof(IOSData)) as IOSData;
			if (_instance == null) {
				GameObject obj = new GameObject("IOSData");
				_instance = obj.AddComponent<IOSData>();
			}
		}
		return _instance;
	}
	
	private void Awake() {
	}
	
	public void Log(string strMessage) {
		Debug.Log("Call Log : "+strMessage);
		Debug.Log("Call Log Done");
	}
	
	public void MsgFromiOs(string strMsg) {
		Debug.Log("msg from ios : "+strMsg);
	}
	
	public static void			GetVersionInfo() { }


	public static void			GetVersionCode() { }
	
	
	public static void			GetCountryCode() { }


	public static void          GetLocaleCode() { }

	/// <summary>
	/// Takes a time and alarm id but does nothing with them.
	/// </summary>
	public void SetAlarm(long _time, ConstantObj.AlarmType _id) {

    }
	public void ReleaseAlarm(ConstantObj.AlarmType _id) {

    }
}
