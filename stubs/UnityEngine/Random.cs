// Stand-in for the Unity engine (UnityEngine): UnityEngine.Random, deterministic (a seeded System.Random) so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		const int DefaultSeed = 0;
		static System.Random s_Rng = new System.Random(DefaultSeed);

		/// <summary>A value in [0, 1], both ends included.</summary>
		public static float value { get { return (float)(s_Rng.Next(0, 0x1000001) / (double)0x1000000); } }

		/// <summary>min inclusive, max exclusive; max not above min gives min.</summary>
		public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }

		/// <summary>min and max both inclusive.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>A new run (StandIn.Reset) draws the same values again.</summary>
		internal static void Reset() { s_Rng = new System.Random(DefaultSeed); }
	}
}
