/*
 * Each time the object is enabled, snaps its scale to startScale and then tweens it to endScale
 * with an overshooting ease after delayTime.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using TMPro;

public class ScaleOnEnable : MonoBehaviour 
{
	public float delayTime;
    public float playTime;
    public Vector3 startScale;
    public Vector3 endScale;
    void OnEnable()
    {
        // The reset is needed because after one play the scale stays at endScale, and the next
        // enable would animate nothing.
        transform.localScale = startScale;
        Go.to(transform, playTime, new GoTweenConfig().scale(endScale, false).setEaseType(GoEaseType.BackEaseOut).setDelay(delayTime));
	}
}
