/*
 * Wraps a Level with its color strings parsed into Unity Colors, and passes index, platform count
 * and max angle through from the wrapped level. A string that fails to parse leaves that color at
 * its default.
 */
using UnityEngine;

public class LevelWithColor
{
	public Level level;
	public Color uiColor;
	public Color matColor;

	public LevelWithColor(Level level)
	{
		this.level = level;
		if (ColorUtility.TryParseHtmlString(level.uiColor, out var color))
		{
			uiColor = color;
		}
		if (ColorUtility.TryParseHtmlString(level.matColor, out color))
		{
			matColor = color;
		}
	}

	public int index => level.index;
	public int platformCount => level.platformCount;
	public float angleMax => level.angleMax;

	public string[] PrefabsForPlatformIndex(int index)
	{
		// Ignores the index and returns the same single prefab name for every platform.
		return new string[] { "p_reg" };
	}

	public void CopyFrom(LevelWithColor levelWithColor)
	{
		// Copies into the existing Level instead of replacing the reference.
		level.CopyFrom(levelWithColor.level);
		uiColor = levelWithColor.uiColor;
		matColor = levelWithColor.matColor;
	}
}
