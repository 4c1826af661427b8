/*
 * Each Update samples real time since startup on the one persistent instance. sTime and sDeltaTime
 * read those fields through Instance and return 0 outside play mode.
 */
using UnityEngine;

/// <summary>
/// 不受时间缩放影响的时间类
/// </summary>
public class UnScaledTime : CustomUnitySingletonPersistent<UnScaledTime> {
	/// <summary>
	/// 上一次记录的时间,_sec
	/// </summary>
	private float time;
	/// <summary>
	/// 距离上一次 Update有多长时间,_sec
	/// </summary>
	private float deltaTime;
	public static float sDeltaTime {
		get {
			if (!Application.isPlaying)
				return 0;
			return Instance.deltaTime;
		}
	}
	public static float sTime {
		get {
			if (!Application.isPlaying)
				return 0;
			return Instance.time;
		}
	}
	void Update() {
		float now = Time.realtimeSinceStartup;
		// The gap is clamped to 0..1, so a 3 s stall reports 1. The first frame, with time still
		// 0, also reports at most 1.
		deltaTime = Mathf.Clamp01(now - time);
		time = now;
	}
	public void setDelay (float delay, System.Action onComplete) {
		StartCoroutine (doSomethingInAWhile (delay, onComplete));
	}
	System.Collections.IEnumerator doSomethingInAWhile (float delay, System.Action onComplete) {
		yield return new WaitForSeconds (delay);
		onComplete ();
	}
}
