// What a player would see, printed as text: the scene, the active popups and panels with their texts,
// and on the match-3 board the grid, score, moves and objectives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
	public static class View
	{
		public static string Describe()
		{
			var sb = new StringBuilder();
			sb.AppendLine("== scene " + Application.loadedLevelName + "  time " + Time.time.ToString("0.0"));
			foreach (GameObject root in Engine.Roots.Where(r => r.activeInHierarchy))
			{
				var texts = Texts(root).ToList();
				if (root.GetComponent<Canvas>() != null || texts.Count > 0)
				{
					sb.AppendLine("[" + root.name + "]");
					// Popups opened inside another canvas.
					foreach (Canvas inner in root.GetComponentsInChildren<Canvas>().Where(c => c.gameObject != root))
					{
						sb.AppendLine("  [" + inner.name + "]");
					}
					foreach (string t in texts)
					{
						sb.AppendLine("  " + t);
					}
				}
			}
			WorldView.DescribeWorld(sb);
			Scenes.DescribeFacebook(sb);
			Board.Describe(sb);
			Scenes.DescribeBoosters(sb);
			return sb.ToString();
		}

		static IEnumerable<string> Texts(GameObject root)
		{
			foreach (var text in root.GetComponentsInChildren<UnityEngine.UI.Text>())
			{
				if (!string.IsNullOrEmpty(text.text))
				{
					yield return text.gameObject.name + ": " + text.text.Replace("\n", " ");
				}
			}
		}

		/// <summary>The active object of that name (or path) in the scene, searched through every root.</summary>
		public static GameObject FindActive(string name)
		{
			GameObject go = GameObject.Find(name);
			if (go != null)
			{
				return go;
			}
			foreach (GameObject root in Engine.Roots.Where(r => r.activeInHierarchy))
			{
				foreach (Transform t in root.GetComponentsInChildren<Transform>())
				{
					if (t.name == name)
					{
						return t.gameObject;
					}
				}
			}
			return null;
		}

		/// <summary>Calls a public method of one of the object's components, as a scene's button would.</summary>
		public static bool Call(GameObject go, string method, string arg)
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == method))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == (arg == null ? 0 : 1))
					{
						// A Unity button's persistent call takes only a bool, int, float, string
						// or Object argument; this one also parses enums and converts other types.
						object value = arg == null ? null : ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, arg) : Convert.ChangeType(arg, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
						m.Invoke(c, arg == null ? null : new[] { value });
						return true;
					}
				}
			}
			return false;
		}
	}
}
