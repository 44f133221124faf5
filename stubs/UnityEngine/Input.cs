// Stand-in for UnityEngine.Input (Unity is not here): mouse and key state that the player stand-in sets for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		static bool s_down, s_up;
		static Vector3 s_mousePosition;
		static List<KeyCode> s_keysUp = new List<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		/// <summary>
		/// Only button 0 is tracked; any other button always gives false, unlike Unity, which
		/// reports each mouse button.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
		public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }

		public static void SetMouse(bool down, bool up, Vector3 position)
		{
			s_down |= down;
			s_up |= up;
			s_mousePosition = position;
		}

		public static void PressKey(KeyCode key)
		{
			s_keysUp.Add(key);
		}

		internal static void EndFrame()
		{
			s_down = s_up = false;
			s_keysUp.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			s_mousePosition = Vector3.zero;
			multiTouchEnabled = true;
		}
	}
}
