/*
 * A loading indicator: every 0.15 s one more point is shown until all are visible, and then the
 * cycle starts again from the first point. StopAnimation ends the cycle and shows every point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingAnimation : MonoBehaviour {
	public GameObject[] points;
	private int indexPoint=0;

	// Use this for initialization
	protected void OnEnable () {
		indexPoint=-1;
		Utils.SetActive(points, false);
	}

	protected void OnDisable () {
		StopAllCoroutines();
	}

	public void StartAnimation()
	{
		gameObject.SetActive(true);
		indexPoint=-1;
		Utils.SetActive(points, false);
		StartCoroutine(updateAnim());
	}

	public void StopAnimation()
	{
		StopAllCoroutines();
		Utils.SetActive(points, true);
	}

	IEnumerator updateAnim(){
		while(this.isActiveAndEnabled){
			// Starting from -1, the first step shows only points[0]; with 3 points the visible
			// count goes 1, 2, 3, 1.
			indexPoint=(indexPoint+1)%points.Length;
			for(int i=0;i<points.Length;i++)
			{
				Utils.setActiveTween(points[i],i<=indexPoint);
			}
			yield return new WaitForSeconds(0.15f);
		}
	}
}
