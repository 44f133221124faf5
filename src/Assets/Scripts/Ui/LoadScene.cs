/*
 * Starts loading the scene at build index 1 in the background from Start, and each frame mirrors
 * the load's progress on a slider and a percentage label.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {
	UISlider m_StartLoadProgress;
	UILabel m_StartLoadLabel;
	AsyncOperation m_async  = null; 

	//----------------------------------------------------------------
	//	Life-Cycle
	//----------------------------------------------------------------
	void Start()
	{
		m_StartLoadProgress = GameObject.Find("StartLoadProgress").GetComponent<UISlider>();
		m_StartLoadLabel = GameObject.Find("StartLoadLabel").GetComponent<UILabel>();
		m_async = Application.LoadLevelAsync(1);
	}
	
	void Update()
	{
		if (m_async != null) {
			if (!m_async.isDone) {
				// Progress runs from 0 to 1 and is scaled to a whole percent, so 0.456 shows
				// "46%".
				m_StartLoadLabel.text = Mathf.RoundToInt(m_async.progress * 100).ToString() + "%";
				m_StartLoadProgress.value = m_async.progress;
			} else {
				// Once the load is done, the display is pinned at 100% whatever the last progress
				// value was.
				m_StartLoadLabel.text = "100%";
				m_StartLoadProgress.value = 1;
			}
		}
	}
}
