/*
 * Drops a crate under a parachute each time it is enabled. It eases quickly from y 20 to fallPos,
 * then falls linearly to y -20 over falltime seconds and disables itself. The parachute opens with
 * an elastic scale and then pulses without end, while Update swings rotObj and sways posObj on
 * sine waves. OnDisable kills the tweens so the next enable starts clean.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CrateClass : MonoBehaviour {

	public GameObject parachute;
	public GameObject rotObj;
	public GameObject posObj;
	public GameObject crate;

	bool swing;
	float timer;

	public float falltime = 10;
	public float fallPos = 6.5f;
	public float speed = 10;
	public float distance = 10;
	public float movSpeed = 10;
	public float movDistance = 10;

	void OnEnable()
	{
		// Resets the parachute, position and swing objects left over from the last drop.
		parachute.transform.localScale = new Vector3(0.2f,1.3f,1);
		transform.position = new Vector3(0,20,85);
		Go.killAllTweensWithTarget(transform);
		Go.to(transform, 0.3f, new GoTweenConfig().position(new Vector3(0,fallPos,85), false).onComplete(AfterFall).setEaseType(GoEaseType.ExpoOut));
		Go.killAllTweensWithTarget(parachute.transform);
		Go.to(parachute.transform, 1.5f, new GoTweenConfig().scale(1.3f, false).onComplete(ParachuteDone).setDelay(0.1f).setEaseType(GoEaseType.ElasticOut));
		rotObj.transform.localEulerAngles = Vector3.zero;
		posObj.transform.localPosition = Vector3.zero;
		timer = 0;
	}

	void OnDisable()
	{
		Go.killAllTweensWithTarget(transform);
		Go.killAllTweensWithTarget(parachute.transform);
		Go.killAllTweensWithTarget(crate.transform);
	}

	public void ParachuteDone(object obj)
	{
		// Iterations of -1 loop forever; only OnDisable stops this tween.
		Go.to(parachute.transform, 1, new GoTweenConfig().scale(new Vector3(1.3f,1.1f,1), false).setIterations(-1, GoLoopType.PingPong).setEaseType(GoEaseType.SineInOut));

		Go.to(parachute.transform, 1, new GoTweenConfig().scale(new Vector3(1.3f,1.1f,1), false).setIterations(-1, GoLoopType.PingPong).setEaseType(GoEaseType.SineInOut));
	}

	public void AfterFall(object obj)
	{
		Go.to(transform, falltime, new GoTweenConfig().position(new Vector3(0,-20,85), false).onComplete(AfterArrive).setEaseType(GoEaseType.Linear));
	}

	public void AfterArrive(object obj)
	{
		gameObject.SetActive(false);
	}

	void Update()
	{
		// The angle is sin(t·speed)·distance degrees, so with distance 10 it swings between -10
		// and 10.
		rotObj.transform.localEulerAngles = new Vector3(0, 0, Mathf.Sin(Time.time * speed) * distance);

		posObj.transform.localPosition = new Vector3(Mathf.Sin(Time.time * movSpeed) * movDistance, 0, 0);
		timer += Time.deltaTime;
	}
}
