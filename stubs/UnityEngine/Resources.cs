// Stand-in for Unity's Resources and TextAsset: data files from the Resources folder, prefabs from the player's table, blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text => new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		/// <summary>A TextAsset from a data file, a prefab from the player's table, or blank art of the asked type; else null.</summary>
		public static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(TextAsset)) && DataFile(path) is string file)
			{
				return new TextAsset { name = Path.GetFileNameWithoutExtension(file), bytes = File.ReadAllBytes(file) };
			}
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject g = Prefab(path);
				return type == typeof(Object) || type == typeof(GameObject) ? g : g?.GetComponent(type);
			}
			return type == typeof(TextAsset) || type.IsAbstract ? null : Blank(type, path);
		}

		/// <summary>Data files in that folder; blank art named after the folder's files (or two pieces of a sprite sheet).</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Folder(path);
			string[] files = dir == null ? new string[0] : Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToArray();
			if (typeof(T) == typeof(TextAsset))
			{
				return files.Select(f => Load<T>(path + "/" + Path.GetFileNameWithoutExtension(f))).Where(a => a != null).ToArray();
			}
			if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T)) || typeof(T).IsAbstract)
			{
				return new T[0];
			}
			string[] names = dir != null ? files.Select(Path.GetFileNameWithoutExtension).ToArray() : new[] { path + "_0", path + "_1" };
			return names.Select(n => (T)Blank(typeof(T), dir != null ? path + "/" + n : n)).ToArray();
		}

		static GameObject Prefab(string path)
		{
			if (cache.TryGetValue("prefab:" + path, out Object o))
			{
				return (GameObject)o;
			}
			if (Engine.PrefabBuilder == null)
			{
				return null;
			}
			GameObject g;
			Engine.buildingAsset++;
			try
			{
				g = Engine.PrefabBuilder(path);
			}
			finally
			{
				Engine.buildingAsset--;
			}
			if (g != null)
			{
				if (g.name == "New Game Object")
				{
					g.name = path.Substring(path.LastIndexOf('/') + 1);
				}
				cache["prefab:" + path] = g;
			}
			return g;
		}

		/// <summary>Missing art: one blank asset per type and path, named after the path's last part.</summary>
		static Object Blank(Type type, string path)
		{
			string key = type.FullName + ":" + path;
			if (!cache.TryGetValue(key, out Object o))
			{
				o = (Object)Activator.CreateInstance(type, true);
				o.name = path.Substring(path.LastIndexOf('/') + 1);
				cache[key] = o;
			}
			return o;
		}

		/// <summary>The data file for a resource path (any extension), matching names without regard to case.</summary>
		static string DataFile(string path)
		{
			int slash = path.LastIndexOf('/');
			string dir = slash < 0 ? Engine.ResourcesPath : Folder(path.Substring(0, slash));
			string name = path.Substring(slash + 1);
			if (dir == null || !Directory.Exists(dir))
			{
				return null;
			}
			string[] files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).ToArray();
			return files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name)
				?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
		}

		static string Folder(string path)
		{
			string dir = Engine.ResourcesPath;
			foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				if (!Directory.Exists(dir))
				{
					return null;
				}
				dir = Directory.GetDirectories(dir).FirstOrDefault(d => Path.GetFileName(d) == part)
					?? Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
				if (dir == null)
				{
					return null;
				}
			}
			return Directory.Exists(dir) ? dir : null;
		}
	}
}
