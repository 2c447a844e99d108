/*
 * Each frame redraws the three-point string through the top, middle and bottom holders so it
 * follows them.
 */
using UnityEngine;

public class CrossBowScript : MonoBehaviour {

	public LineRenderer lr;
	public Transform topHolder;
	public Transform bottomHolder;
	public Transform middleHolder;

	// Update is called once per frame
	void Update () {
		lr.SetPosition(0, topHolder.position);
		lr.SetPosition(1, middleHolder.position);
		lr.SetPosition(2, bottomHolder.position);
	}
}
