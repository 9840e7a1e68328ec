// Stand-in for the NGUI pieces the game uses (UILabel, UITweener, TweenPosition, TweenScale, NGUITools): tweens run over game time.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text;
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float factor;
	float direction = 1f;
	float waiting;
	bool started;

	public void PlayForward() { Play(1f); }
	public void PlayReverse() { Play(-1f); }

	void Play(float dir)
	{
		direction = dir;
		enabled = true;
	}

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.factor = 0f;
		tween.started = false;
		tween.Play(1f);
		return tween;
	}

	void Update()
	{
		// ignoreTimeScale is not read: steps are always scaled game time, while the library uses
		// unscaled time when it is set.
		float dt = Time.deltaTime;
		if (!started)
		{
			started = true;
			waiting = delay;
		}
		if (waiting > 0f)
		{
			waiting -= dt;
			return;
		}
		factor += (duration > 0f ? dt / duration : 1f) * direction;
		if (style == Style.Loop && factor > 1f)
			factor -= Mathf.Floor(factor);
		else if (style == Style.PingPong && (factor > 1f || factor < 0f))
		{
			factor = factor > 1f ? 2f - factor : -factor;
			direction = -direction;
		}
		bool finished = style == Style.Once && (factor >= 1f || factor <= 0f);
		factor = Mathf.Clamp01(factor);
		float t = factor;
		// These curves are polynomial; the library's are sine-based, so in-between values differ,
		// though 0 and 1 map the same.
		if (method == Method.EaseIn) t = t * t;
		else if (method == Method.EaseOut) t = 1f - (1f - t) * (1f - t);
		else if (method == Method.EaseInOut) t = t * t * (3f - 2f * t);
		OnUpdate(t);
		if (finished)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected abstract void OnUpdate(float t);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}

	protected override void OnUpdate(float t)
	{
		transform.localPosition = Vector3.Lerp(from, to, t);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}

	protected override void OnUpdate(float t)
	{
		transform.localScale = Vector3.Lerp(from, to, t);
	}
}
