// Stand-in for Unity's Behaviour, MonoBehaviour and coroutines with their yield instructions, run by the Engine frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledSelf = true, enableCalled;

		public bool enabled
		{
			get => enabledSelf;
			set
			{
				if (enabledSelf == value)
				{
					return;
				}
				enabledSelf = value;
				if (go == null || destroyed)
				{
					return;
				}
				if (value)
				{
					Engine.Enable(this);
				}
				else if (enableCalled)
				{
					enableCalled = false;
					Engine.Call(this, "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.Find(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Begin((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
		}

		Coroutine Begin(IEnumerator routine, string method)
		{
			var co = new Coroutine { owner = this, routine = routine, method = method };
			if (routine == null || destroyed || !go.activeInHierarchy)
			{
				if (routine != null)
				{
					Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				}
				co.done = true;
				return co;
			}
			co.stack.Push(routine);
			Engine.coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.done = true;
			}
		}

		public void StopCoroutine(IEnumerator routine) => Stop(c => c.routine == routine);

		public void StopCoroutine(string methodName) => Stop(c => c.method == methodName);

		public void StopAllCoroutines() => Stop(c => true);

		void Stop(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in Engine.coroutines)
			{
				if (c.owner == this && which(c))
				{
					c.done = true;
				}
			}
		}

		/// <summary>Calls the method after that much game time.</summary>
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add((this, methodName, Time.time + time, Time.frameCount));
		}
	}

	public class YieldInstruction
	{
	}

	/// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;

		internal Coroutine()
		{
		}

		internal bool Ready()
		{
			if (frame >= Time.frameCount)
			{
				return false;
			}
			switch (wait)
			{
			case WaitForSeconds _:
				return Time.time + 1e-4f >= until;
			case WaitForEndOfFrame _:
				return false;
			case Coroutine c:
				return c.done;
			case AsyncOperation op:
				return op.isDone;
			case WWW w:
				return w.isDone;
			// A yielded WaitForFixedUpdate has no case of its own, so it lands here like null and
			// resumes on a later frame. Unity instead resumes it after the next physics step.
			default:
				return true;
			}
		}

		/// <summary>Runs the coroutine to its next yield; a game exception ends it and is logged.</summary>
		internal void Step()
		{
			while (!done)
			{
				IEnumerator e = stack.Peek();
				bool moved;
				try
				{
					moved = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					done = true;
					return;
				}
				if (done)
				{
					return;
				}
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0)
					{
						done = true;
						foreach (Coroutine waiting in Engine.coroutines.ToArray())
						{
							if (waiting.wait == this && !waiting.done)
							{
								waiting.Step();
							}
						}
						return;
					}
					continue;
				}
				wait = e.Current;
				frame = Time.frameCount;
				if (wait is IEnumerator inner)
				{
					stack.Push(inner);
					continue;
				}
				if (wait is Coroutine c && c.done)
				{
					continue;
				}
				if (wait is WaitForSeconds w)
				{
					until = Time.time + w.seconds;
				}
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
