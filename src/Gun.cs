/*
 * Drives one gun's visuals: Awake places it at the inspector position pos, and each GunShot starts
 * every attached shot animation with the touch count and plays the shot and bullet particles.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gun : MonoBehaviour
{
    public List<AnimationClass> gunAnims;
    public ParticleSystem gunShotParticle;
    public ParticleSystem bulletParticle;
    public int bulletCount;
    public Vector2 pos;

    private void Awake()
    {
        transform.localPosition = pos;
    }
    public void GunShot(float bulletTouchCount)
    {
        for (int i = 0; i < gunAnims.Count; i++)
        {
            gunAnims[i].StartShoot(bulletTouchCount);
        }
        gunShotParticle.Play();
        bulletParticle.Play();
    }
}
