/*
 * Keeps the registered trackers and, every frame, places each one's arrow, icon and tag on the
 * canvas this object sits under. Entries whose target is gone or inactive are dropped first. The
 * rest show only when visible and inside their global range, measured from LocalPlayer. A target
 * in front of the camera and inside this rect gets its icon at the projected point with the tag
 * stacked above. Any other target has its elements pushed to the rect's edge along its
 * camera-space direction, with the arrow rotated toward it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UITrakerManager : CustomUnitySingleton<UITrakerManager>
{
    
    /// <summary>
    /// Every distance check is measured from this transform, not from the camera.
    /// </summary>
    public Transform LocalPlayer;   //The transform that have the LocalPlayer position

    /// <summary>
    /// Gap in canvas units between stacked elements and between successive elements at the edge.
    /// </summary>
    public float globalOffset = 5;  //Global offset to define space to tag off the icon
	internal GUIStyle TextStyle;        //GUIStyle tool for the UITracker if need UseGUILayout
	
	/// <summary>
	/// Holds the same info instances the tracker components own, so changes to their visible flag
	/// or text take effect on the next frame.
	/// </summary>
	internal List<UITrackerInfo> Huds = new List<UITrackerInfo>();  //UITrackers list
	
	private Canvas _canvas; //The canvas transform where UITrackers show 
	public Canvas canvas {
		get {
			return _canvas = _canvas ?? Utils.FindInParents<Canvas>(gameObject);
		}
	}
	
	private CanvasScaler _canvasScaler;
	public CanvasScaler canvasScaler {
		get {
			return _canvasScaler = _canvasScaler ?? Utils.FindInParents<CanvasScaler>(gameObject);
		}
	}

    /// <summary>
    /// Use current camera on scene
    /// Get the main camera or the current, if the other 2 don't't exist
    /// </summary>
    public static Camera mCamera
    {
		get{ 
			return Camera.main ?? Camera.current;
		}
	}

	protected void OnDisable() {
	}

    /// <summary>
    /// Update the UITracker postition, rotation and visualization toreach with the target position and object definitions
    /// </summary>
	protected void Update() {
		for (int i = 0; i < Huds.Count; i++) {
			if (Huds[i].target == null || !Huds[i].target.gameObject.activeInHierarchy) {
				removeHud(Huds[i]);
				// Removing shifts the next entry into slot i, so the index steps back to avoid
				// skipping it; e.g. dropping entry 2 of 5 moves old entry 3 into slot 2.
				--i;
				continue;
			}
			updateHud(i);
		}
	}

	/// <summary>
	/// Destroys the UI objects of the UITracker and removes it from the list.
	/// </summary>
	/// <param name="hud">UITracker to remove</param>
	public void removeHud(UITrackerInfo hud) {
		// Each element is optional, so only UI objects that createHud actually made are destroyed.
		if (hud.arrow != null && hud.arrow.hudObject) {
			Destroy(hud.arrow.hudObject);
		}
		if (hud.icon != null && hud.icon.hudObject) {
			Destroy(hud.icon.hudObject);
		}
		if (hud.tag != null && hud.tag.hudObject) {
			Destroy(hud.tag.hudObject);
		}
		Huds.Remove(hud);
	}

	/// <summary>
	/// Adds the UITracker to the list and creates its UI objects from the prefabs.
	/// </summary>
	/// <param name="hud">UITracker to add</param>
	public void createHud(UITrackerInfo hud) {
		// IndexOf compares by reference here, so the same instance is never added twice, while two
		// separate infos for one target each get their own UI objects.
		if (Huds.IndexOf(hud) == -1) {
			Huds.Add(hud);
			if (hud.arrow != null && hud.arrow.hudPrefab) {
				hud.arrow.hudObject = Utils.AddChild(gameObject, hud.arrow.hudPrefab);
			}
			if (hud.icon != null && hud.icon.hudPrefab) {
				hud.icon.hudObject = Utils.AddChild(gameObject, hud.icon.hudPrefab);
			}
			if (hud.tag != null && hud.tag.hudPrefab) {
				hud.tag.hudObject = Utils.AddChild(gameObject, hud.tag.hudPrefab);
			}
		}
	}

    /// <summary>
    /// Required method for updating the UITracker in the scene
    /// </summary>
    /// <param name="i">In index the target on Huds manager list</param>
    private void updateHud(int i)
    {
        float distance = Vector3.Distance(LocalPlayer.position, Huds[i].targetPosition); 
		// Failing either check sends control to the else branch, which hides every element.
		if (Huds[i].visible && checkDistance(distance, Huds[i].globalDistanceLimit)) { 
			Vector2 globalOffset = new Vector2(this.globalOffset, this.globalOffset);	
			Vector2 objOffset = Vector2.zero;	          
			Vector2 canvasSize = new Vector2(Utils.rectTransform(this).rect.width, Utils.rectTransform(this).rect.height);
			
			Vector3 obPos = Huds[i].targetPosition;
			
			//Arrow
			if (Huds[i].arrow != null && Huds[i].arrow.hudObject) {
				// The arrow shows only when the target is off screen and inside the arrow's own
				// distance range.
				Huds[i].arrow.hudObject.SetActive(isOnScreen(obPos) == false && checkDistance(distance, Huds[i].arrow.distanceLimit));
			}
			
			//Icon
			if (Huds[i].icon != null && Huds[i].icon.hudObject) {
				Huds[i].icon.hudObject.SetActive(checkDistance(distance, Huds[i].icon.distanceLimit));
			}
			
			//Tag
			if (Huds[i].tag != null && Huds[i].tag.hudObject != null) {
				Huds[i].tag.hudObject.SetActive(checkDistance(distance, Huds[i].tag.distanceLimit));
				if (Huds[i].tag.hudObject.activeInHierarchy && Huds[i].tag.hudObject.GetComponentInChildren<Text>() != null) {
					// Under an English culture, text "Base" at 1234.6 units shows "Base" above
					// "1,235m". With no text only the distance line appears, and outside
					// showDistanceLimit only the text appears.
					if (Huds[i].showDistance && checkDistance(distance, Huds[i].showDistanceLimit)) {
						if (!string.IsNullOrEmpty(Huds[i].text)) {
							Huds[i].tag.hudObject.GetComponentInChildren<Text>().text = Huds[i].text + "\n" + string.Format("{0:N0}m", distance);
						} else {
							Huds[i].tag.hudObject.GetComponentInChildren<Text>().text = string.Format("{0:N0}m", distance);
						}
					} else {
						Huds[i].tag.hudObject.GetComponentInChildren<Text>().text = Huds[i].text;
					}
				}
			}
			
			if (isOnScreen(obPos)) {
				Vector2 canvasPos = Utils.WorldToCanvas(canvas, obPos, mCamera);
				//Icon
				if (Huds[i].icon != null && Huds[i].icon.hudObject && Huds[i].icon.hudObject.activeInHierarchy) {
					Vector3 icnPos = canvasPos + Huds[i].icon.hudOffset;
					Huds[i].icon.hudObject.transform.localPosition = new Vector3(icnPos.x, icnPos.y, 0);
					// objOffset.y collects half of each element's height plus the gap so the tag
					// sits above the icon; e.g. a 40-high icon, a 20-high tag and gap 5, with zero
					// hud offsets, put the tag 40 units above the point.
					objOffset.y += Utils.rectTransform(Huds[i].icon.hudObject).sizeDelta.y / 2 + globalOffset.y;
				}
				
				//Tag
				if (Huds[i].tag != null && Huds[i].tag.hudObject && Huds[i].tag.hudObject.activeInHierarchy) {
					objOffset.y += Utils.rectTransform(Huds[i].tag.hudObject).sizeDelta.y / 2 + globalOffset.y;
					Vector3 tagPos = canvasPos + Huds[i].tag.hudOffset + objOffset;
					Huds[i].tag.hudObject.transform.localPosition = new Vector3(tagPos.x, tagPos.y, 0);
				}
			} else {
                //Get the direction from the camera to the target and translate direction into the camera space
                Vector3 dir = obPos - mCamera.transform.position;
                // The direction is normalised as a 3D vector and its z is then dropped, so x and y
                // give the screen-plane direction with a length of at most 1.
                Vector2 normDir = mCamera.transform.InverseTransformDirection(dir).normalized;

                // With zero object size this is where that direction meets the rect's edge; each
                // later element is pulled inward from it.
                Vector2 pivot = GetPivot(normDir, canvasSize, new Vector2(0, 0));
                //Arrow
                if (Huds[i].arrow != null && Huds[i].arrow.hudObject && Huds[i].arrow.hudObject.activeInHierarchy) {
					// objOffset grows by the arrow's size before placement, which insets the arrow
					// by half its size. It then grows again by that size plus the gap, so the icon
					// and tag land further inside.
					objOffset += Utils.rectTransform(Huds[i].arrow.hudObject).sizeDelta;
					Vector3 arrPos = GetPivot(pivot, canvasSize, objOffset) + Huds[i].arrow.hudOffset;
					objOffset += Utils.rectTransform(Huds[i].arrow.hudObject).sizeDelta + globalOffset;
					
					Huds[i].arrow.hudObject.SetActive(true);
					// The arrow's z rotation is set to the direction's angle, so it points from
					// the centre toward the target.
					Utils.setEulerZ(Huds[i].arrow.hudObject.transform, GetPivotRotation(normDir, canvasSize));
					Huds[i].arrow.hudObject.transform.localPosition = new Vector3(arrPos.x, arrPos.y, 0);
				}
				
				//Icon
				if (Huds[i].icon != null && Huds[i].icon.hudObject && Huds[i].icon.hudObject.activeInHierarchy) {
					objOffset += Utils.rectTransform(Huds[i].icon.hudObject).sizeDelta + globalOffset;
					// The icon and tag use ScalePivot, which shrinks the edge point toward the
					// centre by the accumulated offset instead of projecting it again.
					Vector3 icnPos = ScalePivot(pivot, canvasSize, objOffset) + Huds[i].icon.hudOffset;
					objOffset += Utils.rectTransform(Huds[i].icon.hudObject).sizeDelta + globalOffset;
					Huds[i].icon.hudObject.transform.localPosition = new Vector3(icnPos.x, icnPos.y, 0);
				}

				//Tag
				if (Huds[i].tag != null && Huds[i].tag.hudObject && Huds[i].tag.hudObject.activeInHierarchy) {
					objOffset += Utils.rectTransform(Huds[i].tag.hudObject).sizeDelta + globalOffset;
					Vector3 tagPos = ScalePivot(pivot, canvasSize, objOffset) + Huds[i].tag.hudOffset;
					Huds[i].tag.hudObject.transform.localPosition = new Vector3(tagPos.x, tagPos.y, 0);
				}
			}
		} else {
			// Hidden elements stay registered, so they reappear once visibility and range allow.
			if (Huds[i].arrow != null && Huds[i].arrow.hudObject != null) {
				Huds[i].arrow.hudObject.SetActive(false);
			}
			if (Huds[i].icon != null && Huds[i].icon.hudObject != null) {
				Huds[i].icon.hudObject.SetActive(false);
			}
			if (Huds[i].tag != null && Huds[i].tag.hudObject != null) {
				Huds[i].tag.hudObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Gets the rotation angle of UITracker when the target is far outside of camera.
    /// </summary>
    /// <param name="x1">first vector value x</param>
    /// <param name="y1">first vector value y</param>
    /// <param name="x2">second vector value x</param>
    /// <param name="y2">second vector value y</param>
    /// <returns>float in degree rotation angle</returns> 
	public static float GetRotation(float x1, float y1, float x2, float y2) {
		// Atan yields -90 to 90 degrees, so 180 is added when the run is negative to reach the
		// left half; e.g. from (0, 0) to (-1, 1) gives -45 + 180 = 135.
		float angle = Mathf.Atan((y2 - y1) / (x2 - x1)) * 180 / Mathf.PI;
		if (x2 - x1 < 0) {
			angle += 180;
		}
		return angle;
	}
	
	/// <summary>
	/// Gets the rotation of UITracker if the target is far outside of camera.
    /// </summary>
    /// <param name="direction">Target direction</param>
    /// <param name="parentSize">The size of parent transform</param>
    /// <returns>float with roration angle in degree by calculate with method GetRotation</returns>
	public static float GetPivotRotation(Vector2 direction, Vector2 parentSize) {
		Vector2 point = new Vector2();
		float aspectRatio = parentSize.y / parentSize.x;
		// Taking the centre away from point leaves parentSize.y times direction, so the result is
		// the direction's own angle; e.g. (-0.6, 0.8) gives about 126.9 degrees.
		point.x = parentSize.x * (direction.x * aspectRatio + 0.5f);
		point.y = parentSize.y * (direction.y + 0.5f);
		return GetRotation(parentSize.x / 2f, parentSize.y / 2f, point.x, point.y);
	}
	
	/// <summary>
	/// Gets the arrow pivot when the target is far outside of camera.
    /// </summary>
    /// <param name="direction">Target direction</param>
    /// <param name="parentSize">The size of parent transform</param>
    /// <param name="objectSize">The size of UITracker transform</param>
    /// <returns>Vector2 pivot on the edge of the parent space</returns>
    public static Vector2 GetPivot(Vector2 direction, Vector2 parentSize, Vector2 objectSize)
    {
        Vector2 point = new Vector2();
        float aspectRatio = parentSize.y / parentSize.x;
        point.x = parentSize.x * (direction.x * aspectRatio + 0.5f);
        point.y = parentSize.y * (direction.y + 0.5f);

        float x = point.x - parentSize.x * 0.5f;
        float y = point.y - parentSize.y * 0.5f;
        float tangens = y / x;
        Vector2 returnVector = Vector2.zero;

        float scale;
        // A slope steeper than the height-to-width ratio leaves through the top or bottom edge;
        // otherwise the ray leaves through a side. The ray is scaled to that edge, less half the
        // object size. On 1600 x 900 with zero size, direction (0.6, 0.8) gives x 540 and y 720, a
        // slope of 1.33 above 0.5625, so the result is (337.5, 450); (1, 0) gives (800, 0).
        if (tangens > aspectRatio || tangens < -aspectRatio) {
            scale = (parentSize.y / 2f - objectSize.y / 2f) / y;
            if (y < 0) {
                returnVector.y = objectSize.y / 2f - parentSize.y / 2f;
                // Dividing by a negative y makes the scale negative, so it is negated to keep x on
                // the same side as the direction.
                scale = scale * -1;
            } else {
                returnVector.y = parentSize.y / 2f - objectSize.y / 2f;
            }
            returnVector.x = x * scale;
        } else {
            scale = (parentSize.x / 2f - objectSize.x / 2f) / x;
            if (x < 0) {
                returnVector.x = objectSize.x / 2f - parentSize.x / 2f;
                scale = scale * -1;
            } else {
                returnVector.x = parentSize.x / 2f - objectSize.x / 2f;
            }
            returnVector.y = y * scale;
        }

        return returnVector;
    }

    /// <summary>
    /// Check if the distance can be used on rending action of UITracker
    /// </summary>
    /// <param name="distance">distance between UITracker and LocalPlayer</param>
    /// <param name="distanceLimit">UITracker distance limit to render</param>
    /// <returns>true or false depending to method made present for the line</returns>
    private static bool checkDistance(float distance, Vector2 distanceLimit)
    {
		// Both bounds are exclusive and a max of zero or less removes the upper bound; e.g. limit
		// (10, 100) accepts 50 but rejects 5 and 100.
		return distance > distanceLimit.x && (distance < distanceLimit.y || distanceLimit.y <= 0);
	}

    /// <summary>
    /// Calculate scale pivot to reposition UITracker icon, using on scene setup.
    /// </summary>
    /// <param name="pivot">Pivot vector2 target</param>
    /// <param name="parentSize">The size of parent transform</param>
    /// <param name="objectSize">The size of UITracker transform</param>
    /// <returns>Vector2 pivot in parent space</returns>
    private static Vector2 ScalePivot(Vector2 pivot, Vector2 parentSize, Vector2 objectSize)
    {
        // Each axis shrinks by (parent - object) / parent; e.g. pivot x 800 on a 1600-wide rect
        // with an offset of 100 becomes 750.
        pivot.x *= (parentSize.x - objectSize.x) / parentSize.x;
        pivot.y *= (parentSize.y - objectSize.y) / parentSize.y;
        return pivot;
    }

    /// <summary>
    /// Checks whether the position is in front of the camera and inside the canvas rect.
    /// </summary>
    /// <param name="pos">The 3D position to use for to get the pixel camera to check rect</param>
    /// <returns>true or false depending to method made present for the line</returns>
    private bool isOnScreen(Vector3 pos){
        // Points at or behind the camera plane are rejected first, because their projection can
        // still land inside the rect as a mirrored position.
        if (Vector3.Dot(pos - mCamera.transform.position, mCamera.transform.forward) <= 0.0f) {
            return false;
        }
        Vector2 pixelPos = Utils.WorldToCanvas(canvas, pos, mCamera);
        if (pixelPos.x < Utils.rectTransform(this).rect.xMin || pixelPos.x > Utils.rectTransform(this).rect.xMax || pixelPos.y < Utils.rectTransform(this).rect.yMin || pixelPos.y > Utils.rectTransform(this).rect.yMax) {
            return false;
        } 
        return true;
    }
}
