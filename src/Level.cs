/*
 * Serializable level description whose colors are HTML color strings. CopyFrom copies each field
 * and clones both arrays, so the copy and the source don't share them.
 */
using System;
using UnityEngine;

[Serializable]
public class Level
{
	public int index;
	public string uiColor;
	public string matColor;
	public int platformCount;
	public float angleMax;
	public int[] sectionStarts;
	public string[] prefabsForSection;

	public void CopyFrom(Level level)
	{
		index = level.index;
		uiColor = level.uiColor;
		matColor = level.matColor;
		platformCount = level.platformCount;
		angleMax = level.angleMax;
		// Throws if either source array is null.
		sectionStarts = (int[])level.sectionStarts.Clone();
		prefabsForSection = (string[])level.prefabsForSection.Clone();
	}
}
