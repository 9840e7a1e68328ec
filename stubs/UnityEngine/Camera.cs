// Stand-in for Unity's Camera: a fixed orthographic camera looking down +z from its transform.position (rotation ignored).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		static Camera fallback;

		public float aspect => (float)Screen.width / Screen.height;

		// The enabled camera on the scene's object named "Main Camera", else the first enabled camera in the scene,
		// else a default one at (0, 0, -10) kept across scenes; never null.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.activeInHierarchy && c != fallback)
					{
						if (c.gameObject.name == "Main Camera") return c;
						if (first == null) first = c;
					}
				if (first != null) return first;
				if (fallback == null)
				{
					var go = new GameObject("Main Camera");
					go.transform.position = new Vector3(0f, 0f, -10f);
					fallback = go.AddComponent<Camera>();
					DontDestroyOnLoad(go);
				}
				return fallback;
			}
		}

		Vector3 Pos => transform.position;
		float HalfH => orthographicSize;
		float HalfW => orthographicSize * aspect;

		public Vector3 WorldToViewportPoint(Vector3 p) => new Vector3((p.x - Pos.x + HalfW) / (2f * HalfW), (p.y - Pos.y + HalfH) / (2f * HalfH), p.z - Pos.z);
		public Vector3 ViewportToWorldPoint(Vector3 v) => new Vector3(Pos.x + (v.x * 2f - 1f) * HalfW, Pos.y + (v.y * 2f - 1f) * HalfH, Pos.z + v.z);
		public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
	}
}
