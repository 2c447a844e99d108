/*
 * On each shot, snaps the transform to startScale and tweens it to endScale and back, ping-ponging
 * iterationCount times after the delay.
 */
using UnityEngine;

public class ScaleScript : AnimationClass 
{
	public Vector3 startScale;
	public Vector3 endScale;
	public float delay;
	public float speed;
	public GoEaseType ease = GoEaseType.CubicInOut;
	public int iterationCount = 1;

	public override void StartShoot (float bulletTouchCount)
	{
		// Killing earlier tweens first stops overlapping shots from fighting over the scale.
		Go.killAllTweensWithTarget (transform);
		transform.localScale = startScale;
		Go.to (transform, speed, new GoTweenConfig().scale(endScale,false).setDelay(delay)
			.setIterations (iterationCount, GoLoopType.PingPong)
			.setEaseType(ease));
	}
}
