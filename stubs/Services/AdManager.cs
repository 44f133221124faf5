// Stand-in for the Unity Ads plugin (not rebuilt): every ad counts as watched and the caller's callback runs at once.
using UnityEngine;

public class AdManager : MonoBehaviour
{
	public enum AdsCallerType
	{
		QuitGame,
		AddLife,
		Last5Turn,
		QuestImmediately,
	}

	private static AdManager _instance;

	public static AdManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(AdManager)) as AdManager;
			if (_instance == null)
			{
				GameObject obj = new GameObject("AdManager");
				_instance = obj.AddComponent<AdManager>();
			}
		}
		return _instance;
	}

	public void Init()
	{
		Debug.Log("AdManager Init");
	}

	public void ShowUnityAds(AdsCallerType caller, System.Action onCompleted = null)
	{
		Debug.Log("AdManager ShowUnityAds: " + caller + " watched");
		if (onCompleted != null)
		{
			onCompleted();
		}
	}
}
