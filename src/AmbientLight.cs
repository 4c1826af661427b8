/*
 * Pushes the ambient colour and skybox material into the render settings. In the editor this
 * happens every frame; in play mode it happens only when the skybox differs from skyMat.
 */
using UnityEngine;

/* Ambient light overriding for skybox adjusting in editor.
*/
[ExecuteInEditMode]
public class AmbientLight : MonoBehaviour {
	public Color ambient = Color.white;
	public Material skyMat;

	private void Start() {
		ApplyRenderSettings();
	}

	private void Update() {
		if (!Application.isPlaying || RenderSettings.skybox != skyMat) {
			ApplyRenderSettings();
		}
	}

	private void ApplyRenderSettings () {
		RenderSettings.ambientLight = ambient;
		if (skyMat != null) {
			RenderSettings.skybox = skyMat;
		}
	}
}
