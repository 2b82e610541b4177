/*
 * Holds one scene-wide list of cleared grass rects, reached through static methods that do nothing
 * until Awake has set the instance; Awake also copies the terrain's detail distance into a static
 * field.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the terrain areas whose grass is cleared; rects are in world x and z.
/// </summary>
public class TerrainGrass : MonoBehaviour
{
	public static TerrainGrass instance;

	public static float DetailDistance;

	protected readonly List<Rect> clearedRects = new List<Rect>();

	private void Awake()
	{
		instance = this;
		var terrain = GetComponent<Terrain>() ?? Terrain.activeTerrain;
		if (terrain != null)
			DetailDistance = terrain.detailObjectDistance;
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void FullyRestore()
	{
		clearedRects.Clear();
	}

	public static void ModifyRange(List<Rect> add, List<Rect> remove)
	{
		if (instance == null)
			return;

		// Rects in add are restored before rects in remove are cleared, so a rect in both lists
		// ends up cleared.
		if (add != null)
			for (int i = 0; i < add.Count; i++)
				Restore(add[i]);

		if (remove != null)
			for (int i = 0; i < remove.Count; i++)
				Clear(remove[i]);
	}

	public static void Clear(Rect rect)
	{
		if (instance == null)
			return;
		instance.clearedRects.Add(rect);
	}

	public static void Restore(Rect rect)
	{
		if (instance == null)
			return;
		// Drops every cleared rect whose center lies inside rect: a cleared (0,0,2,2) has center
		// (1,1), so Restore((0,0,5,5)) removes it.
		instance.clearedRects.RemoveAll(cleared => rect.Contains(cleared.center));
	}
}
