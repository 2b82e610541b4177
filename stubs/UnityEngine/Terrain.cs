// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum TerrainRenderFlags
	{
		Heightmap = 1,
		Trees = 2,
		Details = 4,
		All = Heightmap | Trees | Details
	}

	public sealed class DetailPrototype
	{
	}

	public sealed class TerrainData : Object
	{
		private int[][,] m_DetailLayers = new int[0][,];
		private DetailPrototype[] m_DetailPrototypes = new DetailPrototype[0];

		public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

		public int heightmapWidth { get; set; } = 513;

		public int heightmapHeight { get; set; } = 513;

		public Vector3 heightmapScale
		{
			get { return new Vector3(size.x / (heightmapWidth - 1), size.y, size.z / (heightmapHeight - 1)); }
		}

		public int alphamapWidth { get; set; } = 512;

		public int alphamapHeight { get; set; } = 512;

		public int alphamapLayers { get; set; } = 1;

		public int detailWidth { get; private set; } = 1024;

		public int detailHeight { get; private set; } = 1024;

		public int detailResolution
		{
			get { return detailWidth; }
		}

		public DetailPrototype[] detailPrototypes
		{
			get { return (DetailPrototype[])m_DetailPrototypes.Clone(); }
			set
			{
				m_DetailPrototypes = value ?? new DetailPrototype[0];
				m_DetailLayers = new int[m_DetailPrototypes.Length][,];
				for (var i = 0; i < m_DetailLayers.Length; i++)
					m_DetailLayers[i] = new int[detailHeight, detailWidth];
			}
		}

		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > alphamapWidth || y + height > alphamapHeight)
				throw new ArgumentException("Trying to access out-of-bounds terrain alphamap information.");
			// Gives full weight on the first layer and zero on the rest for every cell, as no
			// splat data is kept here.
			var maps = new float[height, width, alphamapLayers];
			for (var j = 0; j < height; j++)
				for (var i = 0; i < width; i++)
					maps[j, i, 0] = 1f;
			return maps;
		}

		public float GetSteepness(float x, float y)
		{
			// Always 0 here; Unity derives steepness from the heightmap.
			return 0f;
		}

		public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
		{
			var result = new int[height, width];
			var source = m_DetailLayers[layer];
			for (var j = 0; j < height; j++)
				for (var i = 0; i < width; i++)
					result[j, i] = source[yBase + j, xBase + i];
			return result;
		}

		public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
		{
			var target = m_DetailLayers[layer];
			for (var j = 0; j < details.GetLength(0) && yBase + j < detailHeight; j++)
				for (var i = 0; i < details.GetLength(1) && xBase + i < detailWidth; i++)
					target[yBase + j, xBase + i] = details[j, i];
		}

		public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
		{
			detailWidth = detailHeight = detailResolution;
			for (var i = 0; i < m_DetailLayers.Length; i++)
				m_DetailLayers[i] = new int[detailHeight, detailWidth];
		}
	}

	public sealed class Terrain : Behaviour
	{
		private static readonly List<Terrain> s_Terrains = new List<Terrain>();

		public Terrain()
		{
			s_Terrains.Add(this);
		}

		public static Terrain activeTerrain
		{
			get
			{
				s_Terrains.RemoveAll(t => t == null);
				return s_Terrains.Find(t => t.isActiveAndEnabled);
			}
		}

		public TerrainData terrainData { get; set; }

		public bool drawHeightmap { get; set; } = true;

		public TerrainRenderFlags editorRenderFlags { get; set; } = TerrainRenderFlags.All;

		public float detailObjectDistance { get; set; } = 80f;

		public Vector3 GetPosition()
		{
			return transform.position;
		}

		public float SampleHeight(Vector3 worldPosition)
		{
			// Always 0, as no heights are kept here; Unity samples the heightmap under the
			// position.
			return 0f;
		}
	}
}
