/*
 * Flashes a sprite's colour: each StartShoot call jumps to startColor and tweens it toward
 * endColor over speed seconds, ping-ponging iterationCount times.
 */
using UnityEngine;

public class ColorScript : AnimationClass {
	private SpriteRenderer sp;
	private Color mainColor;
	public float delay;
	public Color startColor;
	public Color endColor;
	public float speed;
	public GoEaseType ease = GoEaseType.Punch;
	public int iterationCount = 1;

	/// <summary>
	/// The tween writes this property by name, and the setter passes each value to the
	/// SpriteRenderer, so Awake must run first.
	/// </summary>
	public Color MainColor
	{
		get
		{
			return mainColor;
		}
		set
		{
			mainColor = value;
			sp.color = mainColor;
		}
	}

	void Awake()
	{
		sp = GetComponent<SpriteRenderer> ();
		mainColor = sp.color;
	}

	public override void StartShoot(float bulletTouchCount)
	{
		// Kills any earlier tween so that quick repeat calls restart the flash instead of
		// stacking.
		Go.killAllTweensWithTarget(this);
		MainColor = startColor;
		Go.to(this, speed, new GoTweenConfig()
			.colorProp("MainColor", endColor, false)
			.setDelay(delay)
			.setIterations(iterationCount, GoLoopType.PingPong)
			.setEaseType(ease));
	}
}
