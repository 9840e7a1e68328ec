// Stand-in for Unity's Component: a part of a GameObject, with the shortcuts to its object's other components.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;

		public override string name
		{
			get => go != null ? go.name : base.name;
			set
			{
				if (go != null)
				{
					go.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

		public T GetComponent<T>() => go.GetComponent<T>();

		public Component GetComponent(Type type) => go.GetComponent(type);

		public T[] GetComponents<T>() => go.GetComponents<T>();

		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

		public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);

		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

		public void SendMessage(string methodName) => go.SendMessage(methodName);

		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);

		public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
	}
}
