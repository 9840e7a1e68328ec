// The prefab table of the player stand-in: for each Resources path (and GameLibrary entry) that a job
// reaches, the objects and game components the prefab holds, with its field values.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static class Prefabs
	{
		static readonly Dictionary<string, Func<GameObject>> table = new Dictionary<string, Func<GameObject>>
		{
		};

		public static GameObject Build(string path)
		{
			Func<GameObject> build;
			return table.TryGetValue(path, out build) ? build() : null;
		}
	}
}
