// Stand-in for the Unity engine (UnityEngine.Random): a seeded, repeatable random source. Not the engine; written from the game's calls.
namespace UnityEngine
{
	/// <summary>xorshift128 seeded through splitmix64; starts from seed 0 so runs repeat.</summary>
	public static class Random
	{
		private static uint s0, s1, s2, s3;

		static Random()
		{
			InitState(0);
		}

		public static void InitState(int seed)
		{
			ulong z = (ulong)(uint)seed;
			s0 = Mix(ref z);
			s1 = Mix(ref z);
			s2 = Mix(ref z);
			s3 = Mix(ref z);
			if ((s0 | s1 | s2 | s3) == 0)
			{
				s0 = 1;
			}
		}

		private static uint Mix(ref ulong z)
		{
			z += 0x9E3779B97F4A7C15UL;
			ulong x = z;
			x = (x ^ (x >> 30)) * 0xBF58476D1CE4E5B9UL;
			x = (x ^ (x >> 27)) * 0x94D049BB133111EBUL;
			return (uint)((x ^ (x >> 31)) >> 32);
		}

		private static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// <summary>0 to 1, both ends included.</summary>
		public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

		/// <summary>min inclusive, max exclusive; min when they are equal; (max, min] when max is smaller.</summary>
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			long span = (long)max - min;
			if (span > 0)
			{
				return (int)(min + (long)(Next() % (ulong)span));
			}
			return (int)(min - (long)(Next() % (ulong)(-span)));
		}

		/// <summary>min to max, both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
