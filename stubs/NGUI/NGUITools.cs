// Stand-in for NGUI's NGUITools (NGUI is not here): AddChild clones a prefab under a parent; GetActive tells whether a widget is really shown.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		Vector3 pos = prefab.transform.localPosition;
		Vector3 scale = prefab.transform.localScale;
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.transform.localPosition = pos;
		go.transform.localScale = scale;
		go.layer = parent.layer;
		go.SetActive(true);
		return go;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && GetActive(mb.gameObject);
	}
}
