/*
 * Snapshots the whole heightmap and alphamaps of this object's Terrain on Awake. They are written
 * back whenever the component is disabled, and on quit in the editor, so terrain edits made while
 * running are undone.
 */
using UnityEngine;

public class BackupTerrain : MonoBehaviour {
	private float[,,] alphaMapBackup;
	private float[,] heightMapBackup;
	private int xResolution;
	private int zResolution;
	internal int alphaMapWidth;
	internal int alphaMapHeight;
	
	public int drawEdge = 2;
	public int fadeEdge = 2;

	public int defaultTextureIndex;
	public int paintTextureIndex;
	
	private Terrain _terrain;
	public Terrain terrain {
		get {
			return _terrain = _terrain != null ? _terrain : GetComponent<Terrain>();
		}
	}
	
	protected void Awake() {
		xResolution = terrain.terrainData.heightmapWidth;
		zResolution = terrain.terrainData.heightmapHeight;
		
		alphaMapWidth = terrain.terrainData.alphamapWidth;
		alphaMapHeight = terrain.terrainData.alphamapHeight;
		
		heightMapBackup = terrain.terrainData.GetHeights(0, 0, xResolution, zResolution);
		alphaMapBackup = terrain.terrainData.GetAlphamaps(0, 0, alphaMapWidth, alphaMapHeight);
	}
	
	protected void Reset() {
		if (terrain != null && terrain.terrainData != null) {
			// The null checks make a call that comes before Awake, such as Unity's editor Reset
			// message, a no-op.
			if (heightMapBackup != null) {
				terrain.terrainData.SetHeights(0, 0, heightMapBackup);
			}
			if (alphaMapBackup != null) {
				terrain.terrainData.SetAlphamaps(0, 0, alphaMapBackup);
			}
		}
	}
	
	protected void OnApplicationQuit() {
		if (Application.isEditor) {
			Reset();
		}
	}
	
	protected void OnDisable() {
		Reset();
	}
}
