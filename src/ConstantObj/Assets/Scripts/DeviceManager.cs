using UnityEngine;
using System;

// 단말 정보 (버전, SIM 국가, 로그인 인자), 결제, 페이스북 점수 기록
public class DeviceManager : MonoBehaviour
{
	private static DeviceManager _instance;

	public string m_strSimCountry = string.Empty;
	public string m_strLoginArg = string.Empty;		// LOGIN2 패킷 인자 : 이 단말의 ID
	private string m_strVersionName = string.Empty;

	public static DeviceManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(DeviceManager)) as DeviceManager;
			if (_instance == null)
			{
				GameObject obj = new GameObject("DeviceManager");
				_instance = obj.AddComponent<DeviceManager>();
			}
		}
		return _instance;
	}

	void Awake()
	{
		// 앱 버전 : 단말의 버전은 비어 있지 않다
		m_strVersionName = Environment.GetEnvironmentVariable("GAME_VERSION_NAME");
		if (string.IsNullOrEmpty(m_strVersionName))
			m_strVersionName = "1.0.0";
		m_strSimCountry = Environment.GetEnvironmentVariable("GAME_SIM_COUNTRY") ?? "KR";

		// 단말 ID : 처음 실행할 때 만들어서 저장해 둔다.
		m_strLoginArg = EncryptedPlayerPrefs.GetString("DeviceId");
		if (string.IsNullOrEmpty(m_strLoginArg))
		{
			m_strLoginArg = Guid.NewGuid().ToString("N");
			EncryptedPlayerPrefs.SetString("DeviceId", m_strLoginArg);
		}
	}

	// 다른 곳에서 시작하지 않는 것들 : 광고 예외 국가, 서버 버전 확인
	public void Init()
	{
		MapDataManager.GetInstance().LoadAdException();
		HttpSocket.GetInstance().GetVersion();
	}

	// _bNormal == false : 예상하지 못한 상황 (경고로 남긴다)
	public void Log(object _msg, bool _bNormal = true)
	{
		if (_bNormal)
			Debug.Log(_msg);
		else
			Debug.LogWarning(_msg);
	}

	public string GetVersionName()
	{
		return m_strVersionName;
	}

	// 결제 : 결제가 끝나면 PlayerData.PurchaseOk 로 골드가 들어온다.
	public void BuyItem(int _billItemIndex)
	{
		BillingStore.GetInstance().Buy(_billItemIndex, PlayerData.GetInstance().PurchaseOk);
	}

	// 페이스북에 기록하는 진행 상황 = 마지막 스테이지
	public string stageToIndexString()
	{
		return PlayerData.GetInstance().m_strLatestStage;
	}

	public void WriteScoreToFacebook()
	{
		string strStage = stageToIndexString();
		if (string.IsNullOrEmpty(strStage))
			return;
		FacebookManager.GetInstance().WriteScore(strStage);
	}
}
