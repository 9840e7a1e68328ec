// Stand-in for Unity's Time: simulated game time, advanced by Engine.Frame by Engine.FrameTime * timeScale;
// realtimeSinceStartup by Engine.FrameTime alone, as real time goes on while the game is paused.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
	}
}
