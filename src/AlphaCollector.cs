/*
 * Fades every material under this object and its children, inactive ones included, by one shared
 * factor. Awake records each material's starting alpha from _Color or _TintColor, and setting
 * alpha writes that alpha times the factor back.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlphaCollector : MonoBehaviour {

	//if modify the material's color outside, plz set false;
	public bool cacheColor = true;

	private float _alpha = 1;

	//init when Awake
	private readonly Dictionary<Material, Color> colorDictionary = new Dictionary<Material, Color>();
	private readonly Dictionary<Material, float> alphaDictionary = new Dictionary<Material, float>();

	void Awake() {
		Renderer[] rs = GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in rs) {
			// Reading materials makes per-renderer copies, which OnDestroy later destroys;
			// materials with neither color property are skipped.
			foreach (Material m in r.materials) {
				if (!string.IsNullOrEmpty(getColorName(m))) {
					colorDictionary[m] = m.GetColor(getColorName(m));
					alphaDictionary[m] = m.GetColor(getColorName(m)).a;
				}
			}
		}
	}

	public float alpha {
		get {
			return this._alpha;
		}
		set {
			this._alpha = value;
			foreach (Material m in alphaDictionary.Keys) {
				// The factor scales the recorded alpha, not the current one, so a material that
				// started at 0.8 gets 0.4 at alpha 0.5.
				setAlphaMaterial (m, alphaDictionary[m] * value);
			}
		}
	}

	void setAlphaMaterial(Material material, float alphaValue) {
		Color color = this.cacheColor ?colorDictionary[material]:material.GetColor (getColorName(material));
		color.a = alphaValue;
		material.SetColor (getColorName(material), color);
	}

	//return "" if material do not support color or alpha;
	static string getColorName(Material material) {
		if (material.HasProperty("_Color"))
			return "_Color";
		if (material.HasProperty ("_TintColor"))
			return "_TintColor";
		return string.Empty;
	}

	void OnDestroy() {
		foreach (Material m in alphaDictionary.Keys) {
			DestroyImmediate(m);
		}
	}
}
