/*
 * Easing helper: Juice maps a progress value, normally 0 to 1, through the chosen curve. LINEAR
 * returns the value unchanged.
 */
using UnityEngine;

public static class Tools
{
	public enum Flavor
	{
		LINEAR,
		SIN,
		COS,
		QUAD,
		CUBE,
		SMOOTH,
		SMOOTHER,
		DAMP,
		CUBE_UP,
		CUBE_DOWN
	}

	public static float Juice(float perc, Flavor flavor)
	{
		switch (flavor)
		{
		case Flavor.SIN:
			perc = Mathf.Sin(perc * Mathf.PI * 0.5f);
			break;
		case Flavor.COS:
			perc = 1f - Mathf.Cos(perc * Mathf.PI * 0.5f);
			break;
		case Flavor.QUAD:
			perc *= perc;
			break;
		case Flavor.CUBE:
			perc = perc * perc * perc;
			break;
		case Flavor.SMOOTH:
			// Smoothstep: 0.5 gives 0.25 * 2 = 0.5, with zero slope at both ends.
			perc = perc * perc * (3f - 2f * perc);
			break;
		case Flavor.SMOOTHER:
			perc = perc * perc * perc * (perc * (6f * perc - 15f) + 10f);
			break;
		case Flavor.DAMP:
			perc = 0.6f / (perc - 4.2f) * Mathf.Sin(Mathf.PI * 2f * perc / 0.4f);
			break;
		case Flavor.CUBE_UP:
			// Cubic ease-out: 0.5 gives -0.125 + 1 = 0.875, rising fast and then slowing.
			perc = (perc - 1f) * (perc - 1f) * (perc - 1f) + 1f;
			break;
		case Flavor.CUBE_DOWN:
			perc = perc * perc * perc;
			break;
		}
		return perc;
	}
}
