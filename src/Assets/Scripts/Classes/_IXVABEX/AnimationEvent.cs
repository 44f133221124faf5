using UnityEngine;

public enum AnimationEventType
{
	None = 0,
	DestroyParent,
	DestroyThis,
	DeActive,
	SendMessage,
	DeActiveOnTweenReverse,
};
