/*
 * Component base with an empty virtual StartShoot that derived classes may override.
 */
using UnityEngine;

public class AnimationClass : MonoBehaviour
{
    public virtual void StartShoot(float bulletTouchCount)
	{
	}
}
