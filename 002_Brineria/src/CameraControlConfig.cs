/*
 * Holds camera presets and settings loaded from a config asset, with helpers to fetch a preset by
 * index, cycle through the non-null presets, and find the curve for a change between projection
 * types.
 */
using System;
using System.Collections.Generic;

using Brineria;
using Brineria.IO;

using UnityEngine;

[ConfigPath("Resources/Settings/CameraControlConfig")]
public class CameraControlConfig : ConfigFile<CameraControlConfig>
{
	/// <summary>
	/// Cursor used by Next; it is not serialized, so it starts at 0 on each load.
	/// </summary>
	[NonSerialized]
	public int i;
	[FlagProperty]
	public CameraControl.DataFlag dataFlag;

	public List<CameraControl.Preset> presets = new List<CameraControl.Preset>();
	public bool zoomDirection = true;
	public bool displayCrosshair = true;

	public CameraControl.Preset buildingsMode;
	public CameraControl.Preset roadsMode;

	public List<CameraControl.ZoomPreset> zoomPresets = new List<CameraControl.ZoomPreset>();

	public CameraControl.DemoScenesConfig demoScenes;
	public CameraControl.DemoScenesConfig unlockedDemoScenes;

	[Serializable]
	public struct ProjectionTransition
	{
		public CameraControl.CameraProjectionType from;
		public CameraControl.CameraProjectionType to;
		public AnimationCurve curve;
	}

	public List<ProjectionTransition> projectionTransitions;

	public CameraControl.Preset GetPreset(int index)
	{
		return presets != null && presets.Count > index ? presets[index] : null;
	}

	/// <summary>
	/// Advances before reading, so from i = 0 the first result is presets[1]. Null entries are
	/// skipped, and after one full lap with none found, or on an empty list, null is returned.
	/// </summary>
	public CameraControl.Preset Next()
	{
		for (var i = 0; i < presets.Count; i++)
		{
			this.i = (this.i + 1) % presets.Count;
			if (presets[this.i] != null) return presets[this.i];
		}
		return null;
	}

	/// <summary>
	/// Pads with nulls up to index and stamps the config's dataFlag on the preset before storing
	/// it.
	/// </summary>
	public void SetPreset(int index, CameraControl.Preset preset)
	{
		while (presets.Count <= index) presets.Add(null);
		preset.dataFlag = dataFlag;
		presets[index] = preset;
	}

	public AnimationCurve GetProjectionTransitionCurve(CameraControl.CameraProjectionType from, CameraControl.CameraProjectionType to)
	{
		if (projectionTransitions == null) return null;
		// The first entry matching both from and to wins; the result is null when none match or
		// the list is missing.
		for (int i = 0, count = projectionTransitions.Count; i < count; i++)
		{
			var transition = projectionTransitions[i];
			if (transition.from != from) continue;
			if (transition.to != to) continue;

			return transition.curve;
		}
		return null;
	}
}
