// Stand-in for Unity's GameObject: a node of the scene graph holding components, active flags, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, isAsset, dontDestroy;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.buildingAsset > 0;
			transform = new RectTransform();
			transform.go = this;
			components.Add(transform);
			if (!isAsset)
			{
				Engine.roots.Add(this);
				Engine.built?.Add(this);
			}
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				if (!typeof(Transform).IsAssignableFrom(t))
				{
					AddComponent(t);
				}
			}
		}

		/// <summary>Always a RectTransform, so UI code can cast it.</summary>
		public Transform transform { get; }
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is stored; Unity only accepts layers 0 to 31 and logs an error for others.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parentT == null || transform.parentT.go.activeInHierarchy);
		public Renderer renderer => GetComponent<Renderer>();

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			bool before = activeInHierarchy;
			active = value;
			if (before != activeInHierarchy)
			{
				Engine.Activate(this, value);
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			// Only the first type of each RequireComponent is added; Unity also adds the second
			// and third types the attribute can name.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.m_Type0) == null)
				{
					AddComponent(r.m_Type0);
				}
			}
			Component c = Create(type);
			Attach(c);
			Engine.Enable(c);
			return c;
		}

		internal static Component Create(Type type) => (Component)Activator.CreateInstance(type, true);

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb && !isAsset)
			{
				Engine.behaviours.Add(mb);
			}
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive) =>
			transform.Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parentT)
			{
				if (t.go.activeInHierarchy && t.go.GetComponent<T>() is T c)
				{
					return c;
				}
			}
			return default;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		/// <summary>Calls the method on every script of this (active) object that has it.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					var m = Engine.Find(c.GetType(), methodName);
					if (c is MonoBehaviour && m != null)
					{
						received = true;
						Engine.Invoke(c, m, value);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>An active scene object by name, or by path "a/b" ("/a/b" from a root).</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool fromRoot = name.StartsWith("/");
			string first = fromRoot ? parts[1] : parts[0];
			string rest = string.Join("/", parts.Skip(fromRoot ? 2 : 1));
			foreach (GameObject g in fromRoot ? Engine.roots.Where(r => r && r.activeSelf).ToList() : SceneObjects(false))
			{
				if (g.name == first)
				{
					Transform t = rest.Length == 0 ? g.transform : g.transform.Find(rest);
					if (t != null && t.go.activeInHierarchy)
					{
						return t.go;
					}
				}
			}
			return null;
		}

		/// <summary>Every object of the scene, depth first.</summary>
		internal static IEnumerable<GameObject> SceneObjects(bool includeInactive) =>
			Engine.roots.ToArray().Where(r => r).SelectMany(r => r.transform.Tree(includeInactive)).ToList();
	}
}
