/*
 * On each shot, snaps the transform back to its start rotation and position, then tweens the
 * rotation, and the position too when posMeasure is not zero, with ping-pong looping.
 */
using UnityEngine;

public class RotatorScript : AnimationClass
{
	public float rotMeasure;
	public float posMeasure;
	public float delay;
	public float speed;
	public bool hipFire;
	public float startRot;
	public Vector2 startPos = Vector2.zero;
	public GoEaseType ease = GoEaseType.CubicInOut;
	public int iterationCount = 1;

	public override void StartShoot (float bulletTouchCount)
	{
		// Without hipFire the swing is always rotMeasure; with it the swing scales, so rotMeasure
		// 5 and a count of 3 rotate by 15 degrees.
		if (!hipFire)
			bulletTouchCount = 1;
		
		// Killing running tweens and resetting the pose means rapid shots restart from the start
		// pose instead of stacking.
		Go.killAllTweensWithTarget (transform);
        transform.localEulerAngles = new Vector3(0, 0, startRot);
        transform.localPosition = startPos;
        if (posMeasure == 0)
        {
            Go.to(transform, speed, new GoTweenConfig().localEulerAngles(new Vector3(0, 0, startRot + rotMeasure * bulletTouchCount), false)
                .setIterations(iterationCount, GoLoopType.PingPong).setDelay(delay)
                .setEaseType(ease));
        }
        else
        {
            // Here the rotation target is rotMeasure × count itself, not an offset from startRot;
            // x moves to posMeasure while y stays at startPos.y.
            Go.to(transform, speed, new GoTweenConfig().localEulerAngles(new Vector3(0, 0, rotMeasure * bulletTouchCount), false)
                .localPosition(new Vector3(posMeasure, startPos.y, 0), false)
                .setIterations(iterationCount, GoLoopType.PingPong).setDelay(delay).setEaseType(ease));
        }
		
	}
}
