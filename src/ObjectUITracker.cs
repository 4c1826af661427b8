/*
 * Registers this object's tracker settings with the scene's tracker manager while the component is
 * enabled and removes them when it is disabled. UITrackerInfo carries the per-target settings,
 * plus the UI objects the manager builds from its prefabs. If no manager exists when either
 * happens, only an error is logged and nothing is tracked.
 */
using UnityEngine;

/// <summary>
/// Attach this when you want to show object tracking in the UI.
/// </summary>
public class ObjectUITracker : MonoBehaviour
{

	public UITrackerInfo HudInfo;

	/// <summary>
	/// In order to avoid Unity's strange adding and removal of components, we need to use OnEnable and OnDisable.
	/// On enabled, add UITracker into UITracker manager.
	/// </summary>
	protected void OnEnable()
	{
		// With no target set in the inspector, the tracker follows this object's own transform.
		HudInfo.target = HudInfo.target == null ? transform : HudInfo.target;
		if (CustomUnitySingleton<UITrakerManager>.hasInstance) {
			// createHud ignores an info instance that is already registered, so enabling again
			// creates no duplicate UI objects.
			CustomUnitySingleton<UITrakerManager>.Instance.createHud(HudInfo);
		} else {
			Debug.LogError("Need have a Hud Manager in scene");
		}
	}

	/// <summary>
	/// On disabled, remove UITracker from the UITracker Manager
	/// </summary>
	protected void OnDisable()
	{
		if (CustomUnitySingleton<UITrakerManager>.hasInstance) {
			CustomUnitySingleton<UITrakerManager>.Instance.removeHud(HudInfo);
		} else {
			Debug.LogError("Need have a Hud Manager in scene");
		}
	}
}

/// <summary>
/// Class that handles the prefab and the informations about the UiTracker.
/// </summary>
[System.Serializable]
public class UITrackerInfo
{
	public bool visible = true; //Control show & hide the UITracker
	public Transform target;    //Target transform
	public string text;     //Display text, use linefeed char "\n" and the color/size tag (ex: <color=#319c9c> and <size=70>)
	public bool showDistance = true;    //Display the distance of tye UITracker
	/// <summary>
	/// Both limits are exclusive (min, max) bounds, and a max of zero or less means no upper bound,
	/// so the default zero vector allows any positive distance.
	/// </summary>
	public Vector2 showDistanceLimit;   //The distance range limiters, to avoid be show the distance into short and long distances
	public Vector2 globalDistanceLimit; //If the target is outside of distance ranges, UITracker will be invisible
	public Vector3 offset;  //Offset of the target, can be used for reposition of target center or limit address of transform origin

	public TypeHud typeHud=TypeHud.Decreasing;
	public float m_MaxSize=50;

    public HudObjectInfo arrow; //The arrow informations if the object is outside the camera
    public HudObjectInfo icon;  //The icon informations
    public HudObjectInfo tag;   //The tag informations

    /// <summary>
    /// Gets the target position display into UITracker manager.
    /// </summary>
    public Vector3 targetPosition
    {
        get
        {
            Vector3 returnPos = target.position + offset;
			// A Terrain's transform sits at its corner, so half its size is added to aim at its
			// middle; e.g. a 1000 x 600 x 1000 terrain at the origin gives (500, 300, 500) plus
			// offset.
			if (target.GetComponent<Terrain>()) {
				returnPos += new Vector3(target.GetComponent<Terrain>().terrainData.size.x / 2, target.GetComponent<Terrain>().terrainData.size.y / 2, target.GetComponent<Terrain>().terrainData.size.z / 2);
			}
			return returnPos;
        }
    }

    /// <summary>
    /// Class that have the informations of prefab, such as distance limit of their display and the tag offset.
    /// </summary>
    [System.Serializable]
	public class HudObjectInfo
	{
        public GameObject hudPrefab;    //Prefab of UITracker
        public Vector2 hudOffset;   //The offset in relation to the UITracker center
        public Vector2 distanceLimit;   //Max and min distance limiters for display UITracker

        /// <summary>
        /// Set by the manager on registration and destroyed on removal.
        /// </summary>
        internal GameObject hudObject;  //The UI where prefab is stored
	}
}
