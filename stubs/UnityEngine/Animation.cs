// Stand-in for Unity's Animator and its state info: keeps parameters and always reports a finished state, so code that waits on an animation goes on.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	public class AnimationClip : Object
	{
		public float length;
	}

	public struct AnimationInfo
	{
		public AnimationClip clip;
		public float weight;
	}

	// A state that has played to its end (normalizedTime past 1) and carries the tag "Idle".
	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime => 1.01f;
		public bool IsName(string stateName) => stateName == name;
		public bool IsTag(string tag) => tag == "Idle";
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		// Last state started by Play, last trigger and the parameters set, as a reader (the player's screen, a test) may show them.
		public string CurrentState = "Idle";
		public string LastTrigger;
		[System.NonSerialized] public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

		// The clips' animation events, as "state or trigger:Method": the message sent to this object when that clip
		// ends, which here is the next frame.
		public string[] Events = new string[0];

		public void Play(string stateName) { CurrentState = stateName; Ended(stateName); }
		public void SetBool(string name, bool value) { Parameters[name] = value; }
		public void SetFloat(string name, float value) { Parameters[name] = value; }
		// A trigger is consumed at once: the state it leads to has already finished.
		public void SetTrigger(string name) { LastTrigger = name; Ended(name); }

		void Ended(string clip)
		{
			foreach (string e in Events)
			{
				if (e.StartsWith(clip + ":"))
				{
					string method = e.Substring(clip.Length + 1);
					Engine.Post(() => { if (this) gameObject.SendMessage(method, SendMessageOptions.DontRequireReceiver); });
				}
			}
		}
		public bool IsInTransition(int layerIndex) => false;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = CurrentState };
		public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) =>
			new[] { new AnimationInfo { clip = new AnimationClip { name = CurrentState }, weight = 1f } };
	}
}
