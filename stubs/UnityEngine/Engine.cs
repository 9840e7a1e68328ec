// Stand-in for the Unity player loop: frames, life cycle, coroutines, destroys, scene loads; driven by the console player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameTime = 1f / 30f;
		public static Func<string, bool> SceneBuilder;
		public static Func<string, GameObject> PrefabBuilder;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static event Action<string> Log;

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour mb, string method, float time, int frame)> invokes = new List<(MonoBehaviour, string, float, int)>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		internal static List<GameObject> built;      // objects made while a scene builder runs
		internal static int deferAwake, buildingAsset;
		internal static string pendingScene;
		internal static AsyncOperation pendingOp;
		internal static bool inFrame, quitted;
		static readonly List<Action> posted = new List<Action>();
		static double time, realTime, fixedTime;

		/// <summary>Root objects now in the scene (DontDestroyOnLoad ones too).</summary>
		public static IEnumerable<GameObject> Roots => roots.Where(r => r).ToArray();

		/// <summary>Thread-safe: runs the action on the frame loop at the start of the next frame.</summary>
		public static void Post(Action action)
		{
			lock (posted)
			{
				posted.Add(action);
			}
		}

		static int outsideWork;

		/// <summary>Work outside the frame loop (a request to a server) that the next frame waits for, up to ten
		/// seconds, so that a run in simulated time is repeatable.</summary>
		public static void BeginOutsideWork()
		{
			System.Threading.Interlocked.Increment(ref outsideWork);
		}

		public static void EndOutsideWork()
		{
			System.Threading.Interlocked.Decrement(ref outsideWork);
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			// Unity never holds a frame back; here the frame waits, for at most ten seconds (10000
			// ms), until every BeginOutsideWork call has been matched by an EndOutsideWork.
			System.Threading.SpinWait.SpinUntil(() => System.Threading.Volatile.Read(ref outsideWork) == 0, 10000);
			inFrame = true;
			// Each frame adds exactly FrameTime times timeScale to game time and FrameTime to real
			// time, whatever the wall clock does; Unity measures both from the real clock.
			float dt = FrameTime * Time.timeScale;
			time += dt;
			Time.time = (float)time;
			Time.deltaTime = dt;
			realTime += FrameTime;
			Time.realtimeSinceStartup = (float)realTime;
			Time.frameCount++;
			Action[] actions;
			lock (posted)
			{
				actions = posted.ToArray();
				posted.Clear();
			}
			foreach (Action a in actions)
			{
				Guard(a);
			}
			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour mb in list)
			{
				if (Runs(mb) && !mb.started)
				{
					mb.started = true;
					if (Call(mb, "Start") is IEnumerator e && mb)
					{
						mb.StartCoroutine(e);
					}
				}
			}
			fixedTime += dt;
			float update = Time.deltaTime;
			Time.deltaTime = Time.fixedDeltaTime;
			while (fixedTime >= Time.fixedDeltaTime)
			{
				fixedTime -= Time.fixedDeltaTime;
				Each(list, "FixedUpdate");
			}
			Time.deltaTime = update;
			Each(list, "Update");
			foreach (var inv in invokes.ToArray())
			{
				if (inv.frame < Time.frameCount && Time.time + 1e-4f >= inv.time)
				{
					invokes.Remove(inv);
					if (inv.mb)
					{
						Call(inv.mb, inv.method);
					}
				}
			}
			Resume(false);
			Each(list, "LateUpdate");
			Resume(true);
			coroutines.RemoveAll(c => c.done);
			EndOfFrame();
			Input.EndFrame();
			inFrame = false;
		}

		/// <summary>Runs frames for that much game time.</summary>
		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		/// <summary>What Application.LoadLevel does: at the end of the current frame (at once outside a frame).</summary>
		public static void LoadScene(string name)
		{
			pendingScene = name;
			if (!inFrame)
			{
				EndOfFrame();
			}
		}

		public static void PointerDown(Vector3 screen)
		{
			Input.mousePos = screen;
			Input.mouseHeld = Input.mouseDown = true;
		}

		public static void PointerMove(Vector3 screen)
		{
			Input.mousePos = screen;
		}

		public static void PointerUp()
		{
			Input.mouseHeld = false;
			Input.mouseUp = true;
		}

		/// <summary>The key reads as pressed during the next frame (Escape = back button).</summary>
		public static void KeyDown(KeyCode key)
		{
			Input.down.Add(key);
			Input.held.Add(key);
		}

		/// <summary>Ends the application: OnApplicationQuit on every script, once.</summary>
		public static void Quit()
		{
			if (quitted)
			{
				return;
			}
			quitted = true;
			Application.isPlaying = false;
			Each(behaviours.ToArray(), "OnApplicationQuit", true);
			PlayerPrefs.Save();
		}

		internal static void Emit(string line)
		{
			Log?.Invoke(line);
		}

		internal static bool Runs(MonoBehaviour mb) => mb.awoken && !mb.destroyed && mb.enabledSelf && mb.go.activeInHierarchy;

		static void Each(MonoBehaviour[] list, string method, bool all = false)
		{
			foreach (MonoBehaviour mb in list)
			{
				if (all ? mb && mb.awoken : Runs(mb) && mb.started)
				{
					Call(mb, method);
				}
			}
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
				{
					continue;
				}
				if (!co.owner || !co.owner.go.activeInHierarchy)
				{
					co.done = true;
				}
				else if (endOfFrame ? co.wait is WaitForEndOfFrame : co.Ready())
				{
					co.Step();
				}
			}
		}

		static void EndOfFrame()
		{
			ProcessDestroys();
			if (pendingOp != null && !pendingOp.isDone)
			{
				pendingOp.progress = 0.9f;
				if (pendingOp.allowSceneActivation)
				{
					pendingScene = pendingOp.scene;
				}
			}
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				DoLoad(name);
				if (pendingOp != null && pendingOp.scene == name && pendingOp.allowSceneActivation)
				{
					pendingOp.progress = 1f;
					pendingOp.isDone = true;
					pendingOp = null;
				}
			}
		}

		internal static void ProcessDestroys()
		{
			while (toDestroy.Count > 0)
			{
				Object[] list = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in list)
				{
					DestroyNow(o);
				}
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o is GameObject g)
			{
				if (g.destroyed)
				{
					return;
				}
				DestroyTree(g, g.activeInHierarchy);
				g.transform.Detach();
			}
			else if (o is Component c && !(c is Transform))
			{
				DestroyComponent(c, c.go != null && c.go.activeInHierarchy);
			}
			else if (o != null)
			{
				o.destroyed = true;
			}
		}

		static void DestroyTree(GameObject g, bool active)
		{
			foreach (Component c in g.components.ToArray())
			{
				DestroyComponent(c, active);
			}
			foreach (Transform t in g.transform.children.ToArray())
			{
				DestroyTree(t.go, active && t.go.activeSelf);
			}
			g.destroyed = true;
			g.transform.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			// Destroying a Transform is silently skipped here, whereas Unity refuses and logs an
			// error.
			if (c.destroyed || c is Transform)
			{
				return;
			}
			if (active)
			{
				Disable(c);
			}
			if (c.awoken)
			{
				Call(c, "OnDestroy");
			}
			c.destroyed = true;
			c.go.components.Remove(c);
			if (c is MonoBehaviour mb)
			{
				behaviours.Remove(mb);
				StopAll(mb);
			}
		}

		internal static void StopAll(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines)
			{
				if (co.owner == mb)
				{
					co.done = true;
				}
			}
		}

		/// <summary>Awake (once) and OnEnable on a component of an active scene object.</summary>
		internal static void Enable(Component c)
		{
			if (deferAwake > 0 || c.destroyed || c.go.isAsset || !c.go.activeInHierarchy)
			{
				return;
			}
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			if (c is Behaviour b && b.enabledSelf && !b.enableCalled && !b.destroyed && b.go.activeInHierarchy)
			{
				b.enableCalled = true;
				Call(b, "OnEnable");
			}
		}

		internal static void Disable(Component c)
		{
			if (c is Behaviour b && b.enableCalled)
			{
				b.enableCalled = false;
				Call(b, "OnDisable");
			}
			if (c is MonoBehaviour mb)
			{
				StopAll(mb);
			}
		}

		/// <summary>Awake/OnEnable (or OnDisable) through a tree whose activity changed.</summary>
		internal static void Activate(GameObject g, bool on)
		{
			if (g.destroyed || g.isAsset)
			{
				return;
			}
			foreach (Component c in g.components.ToArray())
			{
				if (on)
				{
					Enable(c);
				}
				else
				{
					Disable(c);
				}
			}
			foreach (Transform t in g.transform.children.ToArray())
			{
				if (t.go.activeSelf)
				{
					Activate(t.go, on);
				}
			}
		}

		/// <summary>Runs the scene builder between destroying the old scene and waking the new one.</summary>
		static void DoLoad(string name)
		{
			foreach (GameObject r in roots.ToArray())
			{
				if (r && !r.dontDestroy)
				{
					DestroyNow(r);
				}
			}
			invokes.RemoveAll(i => !i.mb);
			Application.SetLevel(name);
			built = new List<GameObject>();
			deferAwake++;
			bool ok = false;
			try
			{
				ok = SceneBuilder != null && SceneBuilder(name);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				deferAwake--;
			}
			if (!ok)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded.");
			}
			List<GameObject> made = built;
			built = null;
			foreach (GameObject g in made)
			{
				Placeholders(g);
			}
			foreach (GameObject r in roots.ToArray())
			{
				if (r && r.activeSelf)
				{
					Activate(r, true);
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb && mb.go.activeInHierarchy)
				{
					Call(mb, "OnLevelWasLoaded", Application.loadedLevel);
				}
			}
		}

		// ---- messages by reflection ----

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type t, string name)
		{
			if (!methods.TryGetValue((t, name), out MethodInfo m))
			{
				for (Type ty = t; ty != null && ty != typeof(Object) && m == null; ty = ty.BaseType)
				{
					m = ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
						.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				}
				methods[(t, name)] = m;
			}
			return m;
		}

		/// <summary>Calls a message method if the object has it; a game exception is logged, as Unity does.</summary>
		internal static object Call(object target, string name, object arg = null)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
			{
				return null;
			}
			return Invoke(target, m, arg);
		}

		internal static object Invoke(object target, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			try
			{
				return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// ---- placeholders for missing art ----

		static readonly string[] placeholderTypes = { "UnityEngine.UI.Text", "UnityEngine.UI.Image", "UnityEngine.SpriteRenderer", "UnityEngine.Animator", "UnityEngine.ParticleSystem", "UnityEngine.AudioSource" };

		/// <summary>Gives null art/UI reference fields of the game's components on this object a blank stand-in.</summary>
		internal static void Placeholders(GameObject g)
		{
			if (!g || g.isAsset)
			{
				return;
			}
			Assembly engine = typeof(Object).Assembly;
			foreach (Component c in g.components.ToArray())
			{
				for (Type ty = c.GetType(); ty != null && ty.Assembly != engine; ty = ty.BaseType)
				{
					foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!Serialized(f) || f.GetValue(c) != null)
						{
							continue;
						}
						Type ft = f.FieldType;
						// Unity leaves an unassigned serialized reference field empty. Here, a
						// null GameObject, Transform or RectTransform field gets a new child
						// object named after the field. A listed Text, Image, SpriteRenderer,
						// Animator, ParticleSystem or AudioSource field gets that component on
						// such a child. A Sprite field gets a blank sprite with the field's name.
						object v = null;
						if (ft == typeof(GameObject))
						{
							v = Child(c, f.Name);
						}
						else if (ft == typeof(Transform) || ft == typeof(RectTransform))
						{
							v = Child(c, f.Name).transform;
						}
						else if (ft.Name == "Sprite" && ft.Namespace == "UnityEngine" && ft.Assembly == engine)
						{
							Object s = (Object)Activator.CreateInstance(ft, true);
							s.name = f.Name;
							v = s;
						}
						else if (ft.Assembly == engine && placeholderTypes.Contains(ft.FullName))
						{
							v = Child(c, f.Name).AddComponent(ft);
						}
						if (v != null)
						{
							f.SetValue(c, v);
						}
					}
				}
			}
		}

		static GameObject Child(Component c, string name)
		{
			deferAwake++;
			try
			{
				GameObject child = new GameObject(name);
				child.transform.SetParent(c.transform, false);
				return child;
			}
			finally
			{
				deferAwake--;
			}
		}

		/// <summary>A field Unity would serialize: public or [SerializeField], not static/readonly/[NonSerialized].</summary>
		internal static bool Serialized(FieldInfo f) =>
			!f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
	}
}
