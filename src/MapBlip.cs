/*
 * Keeps a UI blip on its parent NewMinimap in step with a world target each LateUpdate, mapping
 * position, scale and rotation through the map and optionally clamping it inside the map
 * rectangle.
 */
using UnityEngine;

public class MapBlip : MonoBehaviour {

    public NewMinimap map;

    public Transform target;

    public bool LockRotation;
    public bool LockScale;
    public bool KeepInBounds = true;

    public float Minscale = 1;

    private RectTransform MyRectTransform;

	// Use this for initialization
	void Start () {
        map = GetComponentInParent<NewMinimap>();
        MyRectTransform = GetComponent<RectTransform>();

        // Initial blip size comes from the target's x and z scale.
        MyRectTransform.sizeDelta = new Vector2(target.transform.localScale.x, target.transform.localScale.z);
	}
	
	// Update is called once per frame
	void LateUpdate () {
        Vector2 pos = map.TransformPosition(target.position);
        if (KeepInBounds)
        {
            pos = map.MoveInside(pos);
        }
        if (!LockScale)
        {
            MyRectTransform.localScale = new Vector3(map.zoomLvl, map.zoomLvl, 1);
        }
        if (!LockRotation)
        {
            MyRectTransform.localEulerAngles = map.TransformRotation(target.eulerAngles);
        }
        MyRectTransform.localPosition = pos;
	}
}
