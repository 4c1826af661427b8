/*
 * Shows or hides this object on enable according to the current cobrand.
 */
using UnityEngine;
using System;

public class ActiveOnCobrand : MonoBehaviour {
	public WebManager.Cobrands[] cobrands;
	public bool showOnCobrands = true;

	/// <summary>
	/// == binds before ^, so with showOnCobrands true a listed cobrand gives false ^ true and keeps
	/// the object shown.
	/// </summary>
	private void OnEnable() {
		// Toggles object visibility based on current cobrand.
		gameObject.SetActive(Array.IndexOf(cobrands, CustomUnitySingletonPersistent<WebManager>.Instance.cobrand) == -1 ^ showOnCobrands);
	}
}
