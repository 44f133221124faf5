// Stand-in for NGUI's UICamera (NGUI is not here): hoveredObject is the widget under the finger, set by the player stand-in from its touches.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
}
