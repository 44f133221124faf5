// Stand-in for NGUI's SpringPanel (NGUI is not here): springs a scroll view's panel to a target local position over the next frames, shifting its clip offset the opposite way.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	float m_fLastTime;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
			sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.m_fLastTime = Time.realtimeSinceStartup;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		// NGUIMath.SpringLerp over real time: per millisecond the position moves strength/1000 of the way
		float delta = Time.realtimeSinceStartup - m_fLastTime;
		m_fLastTime = Time.realtimeSinceStartup;
		if (delta > 1f)
			delta = 1f;
		int ms = Mathf.RoundToInt(delta * 1000f);
		float keep = (float)System.Math.Pow(1f - 0.001f * strength, ms);

		Vector3 before = transform.localPosition;
		Vector3 after = target + keep * (before - target);
		Vector3 rest = after - target;
		// Unlike NGUI's SpringPanel, no onFinished callback runs on arrival.
		if (rest.x * rest.x + rest.y * rest.y + rest.z * rest.z < 0.01f)
		{
			after = target;
			enabled = false;
		}
		transform.localPosition = after;

		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector2 clip = panel.clipOffset;
			clip.x -= after.x - before.x;
			clip.y -= after.y - before.y;
			panel.clipOffset = clip;
		}
	}
}
