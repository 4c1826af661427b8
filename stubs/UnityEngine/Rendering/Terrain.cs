// Stand-in for the engine's Terrain and TerrainData: the terrain draws nothing; its data keeps a
// real heightmap (normalized heights 0..1, indexed [y, x]) and alphamap ([y, x, layer]) that the
// Get/Set calls read and write, with the terrain's size in world units. A new TerrainData has
// 33 x 33 heights, a 16 x 16 alphamap of one layer and a size of 1000 x 600 x 1000.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class Terrain : Behaviour {
		// Enabled terrains of active objects, in the order they were enabled.
		static readonly List<Terrain> enabledTerrains = new List<Terrain>();

		TerrainData data;

		public TerrainData terrainData { get { return data; } set { data = value; } }

		void OnEnable () { if (!enabledTerrains.Contains(this)) enabledTerrains.Add(this); }

		void OnDisable () { enabledTerrains.Remove(this); }

		/// <summary>The first enabled terrain of the scene; null when there is none.</summary>
		public static Terrain activeTerrain {
			get {
				enabledTerrains.RemoveAll(t => t.destroyed);
				return enabledTerrains.Count == 0 ? null : enabledTerrains[0];
			}
		}
	}

	public sealed class TerrainData : Object {
		int heightRes = 33;
		int alphaRes = 16;
		int layers = 1;
		Vector3 terrainSize = new Vector3(1000f, 600f, 1000f);
		float[,] heights = new float[33, 33];
		float[,,] alphas = Blank(16, 1);

		public TerrainData () { }

		static float[,,] Blank (int res, int layerCount) {
			float[,,] a = new float[res, res, layerCount];
			if (layerCount > 0) for (int y = 0; y < res; y++) for (int x = 0; x < res; x++) a[y, x, 0] = 1f;
			return a;
		}

		public Vector3 size { get { return terrainSize; } set { terrainSize = value; } }

		public int heightmapWidth { get { return heightRes; } }
		public int heightmapHeight { get { return heightRes; } }

		public int alphamapWidth { get { return alphaRes; } }
		public int alphamapHeight { get { return alphaRes; } }

		static void CheckRegion (int xBase, int yBase, int width, int height, int res) {
			if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > res || yBase + height > res)
				throw new ArgumentException("Trying to access out-of-bounds terrain data.");
		}

		public float[,] GetHeights (int xBase, int yBase, int width, int height) {
			CheckRegion(xBase, yBase, width, height, heightRes);
			float[,] r = new float[height, width];
			for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) r[y, x] = heights[yBase + y, xBase + x];
			return r;
		}

		public void SetHeights (int xBase, int yBase, float[,] heights) {
			int height = heights.GetLength(0), width = heights.GetLength(1);
			CheckRegion(xBase, yBase, width, height, heightRes);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++) this.heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
		}

		public float[,,] GetAlphamaps (int x, int y, int width, int height) {
			CheckRegion(x, y, width, height, alphaRes);
			float[,,] r = new float[height, width, layers];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					for (int l = 0; l < layers; l++) r[j, i, l] = alphas[y + j, x + i, l];
			return r;
		}

		public void SetAlphamaps (int x, int y, float[,,] map) {
			int height = map.GetLength(0), width = map.GetLength(1);
			CheckRegion(x, y, width, height, alphaRes);
			if (map.GetLength(2) != layers) throw new ArgumentException("Alphamap layer count does not match the terrain's.");
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					for (int l = 0; l < layers; l++) alphas[y + j, x + i, l] = map[j, i, l];
		}
	}
}
