/*
 * Takes PNG screenshots from the camera named "UI Camera" in two steps. ScreenShot prepares the
 * folder and a time-stamped file path, then raises NeedCapture. The next LateUpdate renders that
 * camera into a screen-sized texture, encodes it and writes the file. Awake must have found the
 * camera before any capture runs.
 */
using UnityEngine;
using System.IO;

public class FileManager : MonoBehaviour {
	private static FileManager			_instance;
	
	public  string						strFileName		{  get; private set; }
	public	bool						NeedCapture		{  get; private set; }
	private Camera						scCam;
	
	public static FileManager GetInstance(){
		if(_instance == null) {
			_instance = FindObjectOfType(typeof(FileManager)) as FileManager;
			if (!_instance) {
				GameObject obj = new GameObject("FileManager");
				_instance = obj.AddComponent<FileManager>();
			}
		}
		return _instance;
	}
	/// <summary>
	/// Platform allow-list. On any other platform ScreenShot returns with NeedCapture false and
	/// strFileName null.
	/// </summary>
	private bool ValidOS() {
		switch(Application.platform) {
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.OSXDashboardPlayer:
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:			return true;
		default:															return false;
		}
	}
	private void Awake() {
		NeedCapture			= false;
		scCam				= GameObject.Find("UI Camera").GetComponent<Camera>();
	}
	
	public void ScreenShot(string _strPath, string _strPrefix) {
		NeedCapture = false;
		strFileName = null;
		
		if(!ValidOS()) return;
		
		string strPath = _strPath;
		// Creates the parent folder (the text before the last '/') and then the folder itself.
		// _strPath must therefore contain a '/'.
		if(!Directory.Exists(strPath)) {
			string uppath = strPath.Substring(0,strPath.LastIndexOf('/'));
			if(!Directory.Exists(uppath)) {
				Directory.CreateDirectory(uppath);
			}
			Directory.CreateDirectory(strPath);
		}
		// The file name is the prefix followed by the local time as
		// year-month-day_hour-minute-second. Two captures in the same second get the same name.
		strFileName = string.Format("{0}/{1}{2}.png", strPath, _strPrefix, System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
		NeedCapture = true;
	}

   void LateUpdate(){
        if(NeedCapture) {
        // The camera renders into a temporary RenderTexture that is made active so ReadPixels
        // copies its output. Both bindings are reset and the textures destroyed before the PNG
        // bytes are written.
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        scCam.targetTexture = rt;
        Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		scCam.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		        scCam.targetTexture = null;
		        RenderTexture.active = null;
        Destroy(rt);
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
		        File.WriteAllBytes(strFileName, bytes);
		NeedCapture = false;
        }
   }
   
   public static string DataPath2Url(string _strPath) {
   		return( _strPath == null ? null : ("file:///"+_strPath));
   }
}
