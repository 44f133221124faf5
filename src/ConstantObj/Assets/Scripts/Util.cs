using UnityEngine;

public class Util
{
	// 없는 오브젝트(null)는 그냥 넘어간다.
	public static void DestroyGameObject(GameObject _obj)
	{
		if (_obj)
		{
			Object.Destroy(_obj);
		}
	}
}
