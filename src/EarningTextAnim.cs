/*
 * Pops an earnings text in two ways: OnHitAnimation grows it at a random tilt and spot and then
 * shrinks it away, and OnExplodeAnimation grows it, slides it up, then shrinks it. onExplode is
 * true from the start of the explode sequence until its last step begins.
 */
using UnityEngine;

public class EarningTextAnim : MonoBehaviour
{
	public bool onExplode;

	public void OnHitAnimation()
	{
		// Kills running tweens and resets to zero scale so each hit starts fresh.
		Go.killAllTweensWithTarget(transform);
		transform.localScale = Vector3.zero;
		transform.localPosition = new Vector2(-20, -20);
		transform.localEulerAngles = new Vector3(0,0,Random.Range(-20f,20f));
		
		Go.to(transform, 0.4f, new GoTweenConfig()
			.scale(Random.Range(60,75), false)
			.localPosition(new Vector2(Random.Range(-95f, -70f), Random.Range(-78f, 26f)), false)
			.setEaseType(GoEaseType.ElasticOut)
			.onComplete(OnCompleteShowParticle));
	}
	public void OnCompleteShowParticle(object obj)
	{
		Go.to(transform, 0.2f, new GoTweenConfig().scale(0f, false).setDelay(0.2f).setEaseType(GoEaseType.SineIn));
	}

	#region Explode
	public void OnExplodeAnimation()
	{
		onExplode = true;
		Go.killAllTweensWithTarget(transform);
		transform.localScale = Vector3.zero;
		transform.localPosition = new Vector2(-20, 20);
		transform.localEulerAngles = new Vector3(0,0,0);
		
		Go.to(transform, 0.2f, new GoTweenConfig().scale(90f, false).setEaseType(GoEaseType.BackOut).onComplete(OnCompleteExplodeFirst));
	}
	public void OnCompleteExplodeFirst(object obj)
	{
		Go.to(transform, 0.3f, new GoTweenConfig()
			.localPosition(new Vector2(-20, 50), false)
			.setEaseType(GoEaseType.SineInOut)
			.onComplete(OnCompleteExplodeSecond));
	}
	public void OnCompleteExplodeSecond(object obj)
	{
		Go.to(transform, 0.3f, new GoTweenConfig().scale(0f, false).setEaseType(GoEaseType.BackIn));
		// Cleared as the final shrink starts, not when it finishes.
		onExplode = false;
	}
	#endregion
}
