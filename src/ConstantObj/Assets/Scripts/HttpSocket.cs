/*
 * Sends game requests with Unity's WWW and parses the replies. The URL is the server base, plus a
 * database path chosen by the real-server flag, plus a script path looked up by packet type.
 * WaitForPacket then polls the request each frame. Replies are read as key='value' pairs in order.
 * If Result is not 1, GameController gets HttpPacketFail; otherwise type-specific fields are
 * stored here and GameController gets HttpPacketDone. Login state, player key, ranks and item
 * counts stay on this singleton for other scripts to read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;

public class HttpSocket : MonoBehaviour {
	public enum PacketType {
		NONE = -1,
		LOGIN,
		SAVE_DATA,
		GET_RANK7_TOP,
		GET_RANK9_TOP,
		GET_RANK7_DATA,
		GET_RANK9_DATA,
		SET_VERSION,
		GET_VERSION,

		GET_ITEMS,
		SAVE_ITEM,
		SAVE_REWORD,
		SAVE_DATA2,
		LOGIN2,
	};
	/// <summary>
	/// Indexed by the integer value of PacketType, so entries must stay in enum order starting at
	/// LOGIN. The TOP and DATA rank types share a script.
	/// </summary>
	static readonly string[] PacketUrlString = { 
		"/src/login.php",
		"/src/save_data.php",
		"/src/get_rank7_data.php",
		"/src/get_rank9_data.php",
		"/src/get_rank7_data.php",
		"/src/get_rank9_data.php",
		"/src/set_version.php",
		"/src/get_version.php",

		"/src/get_items.php",
		"/src/save_item.php",
		"/src/set_attention_reward.php",
		"/src/save_data2.php",
		"/src/login2.php",
	};
	
	/// <summary>
	/// Read from the GAME_SERVER_URL environment variable, with a built-in fallback when it is
	/// unset.
	/// </summary>
	private readonly string ServerUrl				= System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080";
	private readonly string DB_Address		= ConstantObj.g_bRealServer? "/app_ld2_real" : "/app_ld2";

	private static HttpSocket	_instance;
	private		string			m_strVersion	= string.Empty;
	private		string			m_strKeyID		= string.Empty;
	private		int				m_iLevel		= 1;
	private		int				m_iExp			= 0;
	private		int				m_iRank7		= -1;
	private		int				m_iBestScore7	= 0;
	private		int				m_iTotUser		= 0;

	public bool 				m_bHasItem		= false;
	public  bool				m_bRankNeedUpdate7 = true;

	public bool					Loggined		{ get; private set; }
	public bool					RankReceived	{ get; private set; }
	private ArrayList			m_ranks7		= new ArrayList();
	/// <summary>
	/// Twenty slots, matching the item_01 to item_20 keys read by ParseItems.
	/// </summary>
	public	int[]				m_Items			= new int[20];
	public long					LastTimeStamp	{ get; private set; }
	public long					AttentionTime	{ get; private set; }
		
	public static HttpSocket GetInstance(){
		if(_instance == null) {
			_instance = FindObjectOfType(typeof(HttpSocket)) as HttpSocket;
			if (_instance == null) {
				GameObject obj = new GameObject("HttpSocket");
				_instance = obj.AddComponent<HttpSocket>();
			}
		}
		return _instance;
	}

	public string GetVersionString() {			return m_strVersion;			}
	public string GetPlayerKey() {				return m_strKeyID;				}
	public int GetExp() {						return m_iExp;					}
	public int GetLevel() {						return m_iLevel;				}
	public int GetBest7() {						return m_iBestScore7;			}
    public int GetRank7() {						return m_iRank7;				}
	public int GetTotUser() {					return m_iTotUser;				}
	public ArrayList GetRanks7() {				return m_ranks7;				}

	void Awake() {
		Loggined = false;
		RankReceived = false;
		AttentionTime = LastTimeStamp = 0;
	}
	
	public void GET(PacketType _type) {
		StringBuilder strArg = new StringBuilder();
		strArg.Append(ServerUrl);
		strArg.Append(DB_Address);
		strArg.Append(PacketUrlString[(int)_type]);
		
		StartCoroutine(WaitForPacket(_type, strArg.ToString()));
	}

   	public void POST(PacketType _type, string _strKey, string _strArg) {
		WWWForm form = new WWWForm();
		form.AddField(_strKey,  _strArg);
		StringBuilder strArg = new StringBuilder();
		strArg.Append(ServerUrl);
		strArg.Append(DB_Address);
		strArg.Append(PacketUrlString[(int)_type]);
		
		StartCoroutine(WaitForPacket(_type, strArg.ToString(), form));
	}
	
	/// <summary>
	/// Searches for _strKey from _iEnd + 1, or from 0 when _bStart is set. Returns the text between
	/// the next two single quotes and leaves _iEnd on the closing quote. For "Result='1'
	/// timestamp='5'" the first call returns "1" and the timestamp search starts after it, so keys
	/// must be read in reply order. A missing key returns an empty string and leaves _iEnd
	/// unchanged.
	/// </summary>
	string ParseText(WWW _www, ref int _iEnd, string _strKey, bool _bStart = false) {
		int KeyStart = _www.text.IndexOf(_strKey, _bStart?0:(_iEnd+1));
		if( KeyStart == -1)			return string.Empty;
		int dataStart = _www.text.IndexOf("\'", KeyStart+1)+1;
		_iEnd = _www.text.IndexOf("\'", dataStart);
		return _www.text.Substring(dataStart, _iEnd-dataStart);
	}
	
	/// <summary>
	/// Yields each frame until the download finishes or reports an error. A transport error is only
	/// logged and also sets Loggined for non-login types. Neither callback reaches GameController
	/// in that case.
	/// </summary>
	IEnumerator WaitForPacket(PacketType _type, string _strUrl, WWWForm _form = null) {
		WWW www = (_form == null)? new WWW(_strUrl)	:new WWW(_strUrl, _form);
		while (!www.isDone && www.error == null) {
			yield return null;
		}
		
		if(www.error != null) {
			DeviceManager.GetInstance().Log(_type.ToString()+" Error: \r\n"+www.error);
			switch(_type) {
			case PacketType.LOGIN:
			case PacketType.LOGIN2:		break;
			default:									Loggined = true;	break;
			}
		}
		else {
			DeviceManager.GetInstance().Log(_type.ToString()+" Ok!: \r\n"+www.text, true);
			int KeyEnd = 0;
			
			if(ParseText(www, ref KeyEnd, "Result=", true)!="1") {
				switch(_type) {
				case PacketType.LOGIN:
				case PacketType.LOGIN2:
					Loggined = false;
					break;
				}
				// SendMessage invokes the method by name on GameController's object, so the method
				// names must match exactly.
				GameController.GetInstance().SendMessage("HttpPacketFail", _type);
				LastTimeStamp = long.Parse(ParseText(www, ref KeyEnd, "timestamp="));
				yield break;
			}
			
			LastTimeStamp = long.Parse(ParseText(www, ref KeyEnd, "timestamp="));
			switch(_type) {
			case PacketType.GET_VERSION:		//save into member..
				m_strVersion	= ParseText(www, ref KeyEnd, "num=");
				break;
			case PacketType.LOGIN:
			case PacketType.LOGIN2:
				m_strKeyID 	= ParseText(www, ref KeyEnd, "a=");
				string strParse		= ParseText(www, ref KeyEnd, "exp=");
				
				m_iExp		= int.Parse(strParse);
				strParse	= ParseText(www, ref KeyEnd, "level=");
				
				m_iLevel	= int.Parse(strParse);
				strParse	= ParseText(www, ref KeyEnd, "top_score7=");
				
				m_iBestScore7 = int.Parse(strParse);
				strParse	= ParseText(www, ref KeyEnd, "attention_time=");
				long lTemp = 0;
				if(long.TryParse(strParse, out lTemp))		AttentionTime = lTemp;
				else 																AttentionTime = 0;
				// Login marks ranks as stale; the next rank reply clears the flag.
				m_bRankNeedUpdate7 = true;
				Loggined = true;
				break;
				
			case PacketType.GET_RANK7_TOP:		//	save m_ranks
			case PacketType.GET_RANK7_DATA:
				RankReceived = true;
				if(m_bRankNeedUpdate7)	m_bRankNeedUpdate7 = false;
				m_ranks7.Clear();
				
				m_iRank7	= int.Parse(ParseText(www, ref KeyEnd, "rank="));
				
				m_iTotUser		= int.Parse(ParseText(www, ref KeyEnd, "tuser="));
				
				int iEnd		= www.text.IndexOf("</RANKS>");
				// Starts inside the <RANKS> tag. Each pass reads one entry's fields in order. The
				// loop ends at </RANKS> or when no further numeric no= value is found.
				KeyEnd			= www.text.IndexOf("<RANKS>")+5;
				
				while(KeyEnd < iEnd) {
					string	rank	= ParseText(www, ref KeyEnd, "<RANK no=");
					int iRank = 0;
					if(int.TryParse(rank, out iRank) == false)	break;

					string	level	= ParseText(www, ref KeyEnd, "level=");
					string	snskey	= ParseText(www, ref KeyEnd, "snskey=");
					string	ukey	= ParseText(www, ref KeyEnd, "ukey=");
					string	country	= ParseText(www, ref KeyEnd, "country=");
					string	dcountry	= ParseText(www, ref KeyEnd, "dcountry=");
					string	name	= ParseText(www, ref KeyEnd, "name=");
					// An empty name falls back to ukey. The country is dcountry when it has
					// exactly two characters, otherwise country.
					if(string.IsNullOrEmpty(name))	name = ukey;
					
					string	score	= ParseText(www, ref KeyEnd, "score=");
					int iScore = 0;
					int.TryParse(score, out iScore);
					
					m_ranks7.Add(new RankData(9, iRank, dcountry.Length==2?dcountry:country, name, iScore, level, snskey));
				}
				break;
			case PacketType.GET_ITEMS:
			case PacketType.SAVE_ITEM:
				ParseItems(www, ref KeyEnd);
				break;
			case PacketType.SAVE_REWORD:
				ParseItems(www, ref KeyEnd);
				AttentionTime = long.Parse(ParseText(www, ref KeyEnd, "item_last_utime="));
				break;
			}
			GameController.GetInstance().SendMessage("HttpPacketDone", _type);
		}
		yield return null;
	}

	/// <summary>
	/// Key numbers use two digits, so i = 0 reads item_01= and i = 19 reads item_20=, in that
	/// order.
	/// </summary>
	void ParseItems(WWW www, ref int KeyEnd) {
		for(int i=0; i<20; i++) {
			StringBuilder sb = new StringBuilder();
			sb.Append("item_");
			sb.Append((i+1).ToString("D2"));
			sb.Append("=");
			m_Items[i] = int.Parse(ParseText(www, ref KeyEnd, sb.ToString()));
		}
		m_bHasItem = true;
	}

	public void GetVersion() {
		GET(PacketType.GET_VERSION);
	}
	
	/// <summary>
	/// Compares server and installed versions one dot-separated segment at a time as integers. An
	/// empty installed version or an exact match means no update. Differing segment counts or a
	/// non-numeric segment mean an update. Server 1.2.10 against 1.2.9 gives 10 &gt; 9, so true;
	/// server 1.2.3 against 1.3.0 stops at 2 &lt; 3, so false.
	/// </summary>
	public bool VersionNeedToUpdate() {
		string cversion = DeviceManager.GetInstance().GetVersionName();
		if(string.IsNullOrEmpty(cversion))	return false;		//	PC || OSXEditor
		if(m_strVersion == cversion)				return false;

		char[] punctuation = new char[]{ '.' };
		string[] srv = m_strVersion.Split(punctuation);
		string[] cur = cversion.Split(punctuation);
		int srv_len = srv.Length;
		int cur_len = cur.Length;
		
		if(srv_len != cur_len)			return true;	
		for(int i=0; i<srv_len; i++) {
			int srv_num=0, cur_num=0;
			if(!int.TryParse(srv[i], out srv_num) || !int.TryParse(cur[i], out cur_num))	return true;
			if(srv_num > cur_num)	return true;
			else if(srv_num<cur_num)	return false;
		}
		return false;
	}
}
