/*
 * A Graphic subclass with empty Start and UpdateMaterial, plus a showHandCursor flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonCollider : Graphic
{
	public bool showHandCursor;
	
	protected override void Start(){}
	
	protected override void UpdateMaterial(){}
}
