// Stand-in for the Facebook sign-in plugin (not rebuilt): a session for a local user (env FACEBOOK_USER_ID / FACEBOOK_USER_NAME), every user's score kept in a file on the device and handed to the lobby at sign-in, posts printed.
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookManager : MonoBehaviour
{
	private static FacebookManager _instance;

	private bool m_bSessionOpened = false;
	private Texture2D m_MyPicTex = null;
	public Dictionary<string, string[]> m_Scores = new Dictionary<string, string[]>();	// id -> { name, stage }
	public List<string> m_Posts = new List<string>();

	public bool SessionOpened { get { return m_bSessionOpened; } }
	public string MyFacebookId { get { return System.Environment.GetEnvironmentVariable("FACEBOOK_USER_ID") ?? "100001"; } }
	public string MyFacebookName { get { return System.Environment.GetEnvironmentVariable("FACEBOOK_USER_NAME") ?? "Player"; } }
	public Texture2D MyPicTex { get { return m_MyPicTex; } }
	private string ScoresPath { get { return System.IO.Path.Combine(Application.persistentDataPath, "FacebookScores.txt"); } }

	public static FacebookManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;
			if (_instance == null)
			{
				GameObject obj = new GameObject("FacebookManager");
				_instance = obj.AddComponent<FacebookManager>();
			}
		}
		return _instance;
	}

	public static string GetPictureUrl(string facebookId)
	{
		return (System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080") + "/picture/" + facebookId + ".png";
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		// the users who signed in on this device before: one id/name/stage a line
		if (System.IO.File.Exists(ScoresPath))
		{
			foreach (string line in System.IO.File.ReadAllLines(ScoresPath))
			{
				string[] fields = line.Split('/');
				if (fields.Length == 3)
					m_Scores[fields[0]] = new string[] { fields[1], fields[2] };
			}
		}
	}

	public void InitFacebook()
	{
		Debug.Log("Facebook Init");
	}

	public void LoginFacebook()
	{
		m_bSessionOpened = true;
		Debug.Log("Facebook Login: " + MyFacebookId + " " + MyFacebookName);
		UpdateLoginHooks();
		ReadAllScore();
		StartCoroutine(LoadMyPicture());
	}

	public void LogoutFacebook()
	{
		m_bSessionOpened = false;
		m_MyPicTex = null;
		Debug.Log("Facebook Logout: " + MyFacebookId);
		UpdateLoginHooks();
	}

	private void UpdateLoginHooks()
	{
		PanelManager panels = PanelManager.GetInstance();
		if (panels.m_StartPanelScript != null)
		{
			panels.m_StartPanelScript.UpdateLogin();
		}
		if (panels.m_LobbyScript != null)
		{
			panels.m_LobbyScript.UpdateLogin();
		}
	}

	private IEnumerator LoadMyPicture()
	{
		WWW www = new WWW(GetPictureUrl(MyFacebookId));
		yield return www;
		if (www.error != null || m_bSessionOpened == false)
		{
			yield break;
		}
		m_MyPicTex = new Texture2D(64, 64, TextureFormat.DXT1, false);
		www.LoadImageIntoTexture(m_MyPicTex);
		UpdateLoginHooks();
	}

	public void WriteScore(string stage)
	{
		if (m_bSessionOpened == false)
		{
			Debug.Log("Facebook WriteScore: no session");
			return;
		}
		m_Scores[MyFacebookId] = new string[] { MyFacebookName, stage };
		System.IO.File.WriteAllLines(ScoresPath, ScoreEntries());
		Debug.Log("Facebook WriteScore: " + MyFacebookId + "/" + MyFacebookName + "/" + stage);
	}

	public void ReadAllScore()
	{
		if (m_bSessionOpened == false)
		{
			Debug.Log("Facebook ReadAllScore: no session");
			return;
		}
		string data = string.Join(",", ScoreEntries().ToArray());
		Debug.Log("Facebook ReadAllScore: " + data);
		PanelManager.GetInstance().m_LobbyScript.FacebookUserStages(data);
	}

	private List<string> ScoreEntries()
	{
		List<string> entries = new List<string>();
		foreach (KeyValuePair<string, string[]> score in m_Scores)
		{
			entries.Add(score.Key + "/" + score.Value[0] + "/" + score.Value[1]);
		}
		return entries;
	}

	public void PostToMeWall(string message)
	{
		Post("PostToMeWall", message);
	}

	public void PostImage(string pngFilePath)
	{
		Post("PostImage", pngFilePath);
	}

	public void RequestBrag(string name, string caption, string message, string pictureUrl)
	{
		Post("RequestBrag", name + " | " + caption + " | " + message + " | " + pictureUrl);
	}

	public void RequestFriends()
	{
		Post("RequestFriends", "");
	}

	public void RequestFriends2()
	{
		Post("RequestFriends2", "");
	}

	public void InviteFriends(string message, bool suggested)
	{
		Post("InviteFriends", message + (suggested ? " | suggested" : ""));
	}

	private void Post(string action, string texts)
	{
		string line = ("Facebook " + action + ": " + texts).TrimEnd();
		m_Posts.Add(line);
		Debug.Log(line);
	}
}
