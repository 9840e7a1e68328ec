// Stand-in for Unity's Input: mouse button 0 / "Fire1" and keys, fed only by the player through Engine.Pointer* and Engine.KeyDown.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static bool mouseHeld, mouseDown, mouseUp;
		internal static Vector3 mousePos;
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		public static Vector3 mousePosition => mousePos;

		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;

		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

		public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && mouseDown;

		public static bool GetButtonUp(string buttonName) => buttonName == "Fire1" && mouseUp;

		public static bool GetKey(KeyCode key) => held.Contains(key);

		public static bool GetKeyDown(KeyCode key) => down.Contains(key);

		public static bool GetKeyUp(KeyCode key) => up.Contains(key);

		/// <summary>Down/Up last one frame; a pressed key is released after its frame.</summary>
		internal static void EndFrame()
		{
			mouseDown = mouseUp = false;
			held.ExceptWith(down);
			up = down;
			down = new HashSet<KeyCode>();
		}
	}
}
