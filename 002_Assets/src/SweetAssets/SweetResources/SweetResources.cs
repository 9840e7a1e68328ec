using System.Collections;
using UnityEngine;

namespace SweetAssets.SweetResources
{
	/// <summary>
	/// Loads the game's assets from Resources: level files by their name, other resources by their path.
	/// </summary>
	public class SweetResources : MonoBehaviour
	{
		public const string LevelLocation = "JSON/zip/";

		public bool IsReady { get { return true; } }

		public SweetResource<T> LoadAssetAsync<T>(string name) where T : Object
		{
			return LoadResource<T>(LevelLocation + name);
		}

		public SweetResource<T> LoadResource<T>(string path) where T : Object
		{
			T resource = Resources.Load<T>(path);
			if (resource == null)
			{
				Debug.LogError("No resource at " + path);
			}
			return new SweetResource<T> { Resource = resource };
		}
	}

	/// <summary>
	/// A resource that was asked for; loading from Resources is done at once.
	/// </summary>
	public class SweetResource<T> where T : Object
	{
		public T Resource;

		public bool isDone { get { return true; } }

		public T asset { get { return Resource; } }

		public IEnumerator Wait()
		{
			yield break;
		}
	}
}
