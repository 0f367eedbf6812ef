/*
 * Wraps UnityEngine.Random with its own Seed. Each call seeds the generator from Seed, draws one
 * value, and then replaces Seed with a fresh draw, so the whole sequence follows from the starting
 * Seed.
 */
using UnityEngine;

public static class Rand {

	public static int Seed;

	public static void SetRandSeed()
	{
		int tmp = Seed;
		Seed = Random.Range(int.MinValue, int.MaxValue);
		if (tmp == Seed)
		{
			// A seed that repeats itself is nudged by one so the sequence cannot stick.
			Seed += Seed <= 0 ? 1 : -1;
		}
	}

	public static int Range(int a, int b)
	{
		Random.seed = Seed;
		int ret = Random.Range(a, b);
		// Reseeding before SetRandSeed makes the next Seed depend only on the current one, not on
		// the bounds or the value just drawn.
		Random.seed = Seed;
		SetRandSeed();
		return ret;
	}
	
	public static float Range(int a, float b)
	{
		Random.seed = Seed;
		float ret = Random.Range(a, b);
		Random.seed = Seed;
		SetRandSeed();
		return ret;
	}
	
	public static float Range(float a, int b)
	{
		Random.seed = Seed;
		float ret = Random.Range(a, b);
		Random.seed = Seed;
		SetRandSeed();
		return ret;
	}
	
	public static float Range(float a, float b)
	{
		Random.seed = Seed;
		float ret = Random.Range(a, b);
		Random.seed = Seed;
		SetRandSeed();
		return ret;
	}
}
