// Stand-in for Unity's Debug: log lines go to Engine.Log (the player prints them); a development build.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild => true;

		public static void Log(object message) => Engine.Emit(message == null ? "Null" : message.ToString());

		public static void LogWarning(object message) => Engine.Emit("Warning: " + message);

		public static void LogError(object message) => Engine.Emit("Error: " + message);

		public static void LogException(Exception exception) =>
			Engine.Emit("Exception: " + exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
	}
}
