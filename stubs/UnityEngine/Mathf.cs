// Stand-in for Unity's Mathf, AnimationCurve/Keyframe and LayerMask: real math.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = MathF.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float f) => MathF.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Sign(float f) => f >= 0f ? 1f : -1f;
		public static float Sin(float f) => MathF.Sin(f);
		public static float Cos(float f) => MathF.Cos(f);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Floor(float f) => MathF.Floor(f);
		public static float Ceil(float f) => MathF.Ceiling(f);
		public static int FloorToInt(float f) => (int)MathF.Floor(f);
		public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
		public static int RoundToInt(float f) => (int)MathF.Round(f, MidpointRounding.ToEven);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0f, 1f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
		public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
		public static float Repeat(float t, float length) => Clamp(t - MathF.Floor(t / length) * length, 0f, length);
		public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - MathF.Abs(t - length); }
		public static bool Approximately(float a, float b) => MathF.Abs(b - a) < Max(1e-6f * Max(MathF.Abs(a), MathF.Abs(b)), Epsilon * 8f);
		public static float MoveTowards(float cur, float target, float maxDelta) => MathF.Abs(target - cur) <= maxDelta ? target : cur + Sign(target - cur) * maxDelta;
		public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2f * t * t * t + 3f * t * t; return to * t + from * (1f - t); }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	// Evaluates with cubic Hermite interpolation between keys; clamped outside them; no keys: 0.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public float Evaluate(float t)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (t <= keys[0].time) return keys[0].value;
			int n = keys.Length - 1;
			if (t >= keys[n].time) return keys[n].value;
			int i = 0;
			while (t > keys[i + 1].time) i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}

	public struct LayerMask
	{
		static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		/// <summary>
		/// Only Unity's built-in layer names are known here, so a layer name added in the project's
		/// settings gives -1, where Unity gives that layer's index.
		/// </summary>
		public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(Names, name);
	}
}
