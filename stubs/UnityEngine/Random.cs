// Stand-in for Unity's Random: a seeded System.Random, so runs are repeatable.
namespace UnityEngine
{
	public static class Random
	{
		/// <summary>
		/// Every run starts at seed 1, while Unity picks a random seed at startup.
		/// </summary>
		static int seed_ = 1;
		static System.Random rng = new System.Random(seed_);

		public static int seed
		{
			get => seed_;
			set
			{
				seed_ = value;
				rng = new System.Random(value);
			}
		}

		/// <summary>From min to max, max excluded (min if the range is empty).</summary>
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

		/// <summary>From min to max, both included.</summary>
		public static float Range(float min, float max) => min + (max - min) * value;

		public static float value => (float)(rng.Next(0, 1 << 24) / (double)((1 << 24) - 1));

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f)
					{
						return v;
					}
				}
			}
		}
	}
}
