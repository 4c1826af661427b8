/*
 * Sizes a Projector from a width and height in local units and keeps it facing straight down while
 * following the parent's yaw. The size is reapplied every frame only in the editor.
 */
using UnityEngine;

// Blob shadow managing by projector and its parent rotation.
[ExecuteInEditMode]
public class BlobShadow : MonoBehaviour {
	[SerializeField]
	private Vector2 editSize;
	public Vector2 size {
		set {
			_size = value;
			Projector projector = GetComponent<Projector>();
			projector.orthographicSize = _size.y * transform.lossyScale.z;
			projector.aspectRatio = _size.x * transform.lossyScale.x / projector.orthographicSize;
		}
	}
	private Vector2 _size;

	private void Start () {
		size = editSize;
	}
	
	private void Update () {
		transform.rotation = Quaternion.Euler(90, transform.parent.rotation.eulerAngles.y, 0);
		if (!Application.isPlaying) {
			size = editSize;
		}
	}
}
