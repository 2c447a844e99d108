/*
 * Runs the firing loop of one line. Each frame Update advances a timer while the line may shoot,
 * is held or is in all-shot mode, and when the timer passes the rate interval one shot pays out
 * money, hits the target and plays the gun effects if the line is in view. After bulletCount shots
 * the line either resets at once or reloads, with a reload-bar tween calling AfterReload when it
 * ends. Touching the gun shortens the interval and, in all-shot mode, hands control of all lines
 * to LinesCalculator; releasing undoes it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class LineController : MonoBehaviour
{
    /// <summary>
    /// Copied from the gun in Awake; the number of shots fired before a reload.
    /// </summary>
    public int bulletCount;
    int bulletsShot;
    public float tmpRate;

    [Header("Game Objects")]
    public LineManager lManager;
    public TartgetsClass target;
    public ParticleSystem bulletsParticle;
    public Gun gun;
    public bool isDoubleGun;
    int doubleCounter;
    public List<Gun> doubleGun;

    [Header("Reloading")]
    public GameObject reloadHolder;
    public GameObject reloadBar;


    public GameObject flame;

    [Header("Not For Public Show")]
    public float rateTime;
    public float reloadTime;
    public BigInteger earning;
    public string earningToShow;

    [Header("Variables")]
    public int bulletShootAtSameTimeCount = 1;
    public float touchPower = 1;
    /// <summary>
    /// Grows by 0.02 per shot while the gun is held and resets to 1 at the end of a magazine;
    /// passed to the gun animations.
    /// </summary>
    float bulletCountFromStartTouching = 1;

    public bool allowToShoot;
    public bool reloading;

    public bool touched;

    public bool allShot;

    /// <summary>
    /// For A/B/C Tests
    /// </summary>
    GameObject randomUAButton;
    GameObject allOneUAButton;

    void Awake()
    {
        // A double-gun line takes its magazine size from the first gun of the pair.
        if (isDoubleGun)
        {
            bulletCount = doubleGun[0].bulletCount;
        }
        else
        {
            bulletCount = gun.bulletCount;
        }
    }

    private void Start()
    {
        // The extra buttons are created only while that test is on, as children of this line.
        if (ABTest_3_Save._Instance.TEST_ON_OR_OFF)
        {
            randomUAButton = Instantiate(LinesCalculator._Instance.randomUAButtonPrefab, transform);
            allOneUAButton = Instantiate(LinesCalculator._Instance.allOneUAButtonPrefab, transform);
        }
    }

    /// <summary>
    /// Builds the earnings label from base earning times both calculator coefficients; a nuke
    /// coefficient other than 1 creates the flame once under the gun and moves it to the muzzle
    /// particle's position.
    /// </summary>
    public void CheckEarningToShow()
    {
        BigInteger showFinalVar = earning * LinesCalculator._Instance.coeficient * LinesCalculator._Instance.nukeCoeficient;

        earningToShow = "+" + GameController._Instance.GetNumber(showFinalVar.ToString());
        if (LinesCalculator._Instance.nukeCoeficient != 1)
        {
            if (flame == null)
            {
                if (isDoubleGun)
                {
                    flame = Instantiate(GameController._Instance.flameParticle, doubleGun[0].transform);
                }
                else
                {
                    flame = Instantiate(GameController._Instance.flameParticle, gun.transform);
                }

            }
            if (isDoubleGun)
            {
                flame.transform.position = doubleGun[0].gunShotParticle.transform.position;
            }
            else
            {
                flame.transform.position = gun.gunShotParticle.transform.position;
            }
            flame.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            if (flame != null)
            {
                flame.GetComponent<ParticleSystem>().Play();
                flame.GetComponent<ParticleSystem>().Stop();
            }
        }
    }

    void Update()
    {

        // The timer advances only when not reloading and at least one of allowToShoot, touched or
        // allShot is set.
        if ((!reloading && allowToShoot) || (!reloading && touched) || (!reloading && allShot))
        {
            tmpRate += Time.deltaTime;
        }

        // Interval is rateTime times touchPower times furryPower, floored at 0.025 s; for example
        // 0.5 × 0.3 × 1 gives 0.15 s, while 0.05 × 0.3 × 1 gives 0.015 s and is raised to 0.025 s.
        var calcRateTime = rateTime * touchPower * GameController._Instance.furryPower;
        if (calcRateTime <= 0.025)
        {
            calcRateTime = 0.025f;
        }

        // Pauses the flame while the line is off screen and resumes it when the line is back in
        // view.
        if (LinesCalculator._Instance.nukeCoeficient != 1)
        {
            if (lManager.isInView)
            {
                if (flame.GetComponent<ParticleSystem>().isPlaying == false)
                {
                    flame.GetComponent<ParticleSystem>().Play();
                }
            }
            else
            {
                flame.GetComponent<ParticleSystem>().Pause();
            }
        }



        if (tmpRate >= calcRateTime)
        {
            // Resetting to 0 drops any overshoot, so at most one shot fires per frame.
            tmpRate = 0;
            // The touchPower chosen here applies from the next interval on.
            if (touched)
            {
                bulletCountFromStartTouching += 0.02f;
                touchPower = 0.3f;
            }
            else if (allShot)
            {
                touchPower = 0.3f;
            }
            else
            {
                touchPower = 1f;
            }

            if (!reloading)
            {
                // Payout example: prestige 2, target multiplier 3 and one bullet per shot give
                // totalMultiplier 6, which is then multiplied by earning and both coefficients;
                // without a TargetObject on the front target the multiplier stays 1.
                int targetMultiplier = 1;
                if (target.frontTarget.GetComponent<TargetObject>() != null)
                {
                    targetMultiplier = target.frontTarget.GetComponent<TargetObject>().multiplier;
                }

                BigInteger totalMultiplier = (GameMaster.prestigeLevel[lManager.lineNumber] * targetMultiplier * bulletShootAtSameTimeCount);
                BigInteger showLineVar = totalMultiplier * earning * LinesCalculator._Instance.coeficient * LinesCalculator._Instance.nukeCoeficient;
                GameController._Instance.AddMoney(showLineVar, true);
                bulletsShot++;

                bool particleCheck = flame != null && flame.GetComponent<ParticleSystem>().isPlaying;

                // The last argument is true only when the line is in view and no flame is playing.
                target.Hited(bulletShootAtSameTimeCount, bulletCount, reloadTime, "+" + GameController._Instance.GetNumber(showLineVar.ToString()),
                    lManager.isInView && particleCheck == false);
                if (bulletsShot >= bulletCount)
                {

                    // Either test flag refills the magazine at once; otherwise the holder is shown
                    // and the bar tween runs if the calculator allows reloading, else AfterReload
                    // hides the holder again in the same frame.
                    if (ABTest_Save._Instance.NoReloadButton || ABTest_Save._Instance.OneUpgradeButton)
                    {
                        AfterReload();
                    }
                    else
                    {
                        reloading = true;
                        reloadHolder.SetActive(true);
                        if (LinesCalculator._Instance.reload == true)
                        {
                            Reload();
                        }
                        else
                        {
                            AfterReload();
                        }
                    }

                    bulletCountFromStartTouching = 1f;
                }

                if (lManager.isInView)
                {
                    if (!isDoubleGun)
                    {
                        gun.GunShot(bulletCountFromStartTouching);
                    }
                    else
                    {
                        // Double guns alternate between index 0 and 1 on successive shots.
                        doubleGun[doubleCounter].GunShot(bulletCountFromStartTouching);
                        doubleCounter++;
                        if (doubleCounter > 1)
                        {
                            doubleCounter = 0;
                        }
                    }

                }

                if (touched)
                {
                    VibrationManager._instance.Vibrate(TapticModel.heavy);
                    // In tutorial step 0, holding the gun while money covers the line's rate price
                    // advances the tutorial.
                    if (GameMaster.tutLevel == 0 && lManager.ratePrice <= new BigInteger(GameMaster.money, 10))
                    {
                        Tutorial._Instance.CheckNextTutorial(1, true);
                    }
                }

            }

        }
    }

    void Reload()
    {
        // Killing existing tweens first stops an earlier bar tween from calling AfterReload again.
        Go.killAllTweensWithTarget(reloadBar.transform);

        reloadBar.transform.localScale = new Vector3(0, reloadBar.transform.localScale.y, 1);

        // The bar grows from x scale 0 to 62 over reloadTime × furryPower seconds, and its
        // completion calls AfterReload.
        Go.to(reloadBar.transform, reloadTime * GameController._Instance.furryPower, new GoTweenConfig()
             .scale(new Vector3(62, reloadBar.transform.localScale.y, 1f), false)
             .onComplete(AfterReload)
             .setEaseType(GoEaseType.Linear));
    }

    /// <summary>
    /// Clears the reload state, the shot count and the timer so firing starts over; the optional
    /// argument lets it serve as the tween's completion callback.
    /// </summary>
    public void AfterReload(object obj = null)
    {
        reloading = false;
        reloadHolder.SetActive(false);
        bulletsShot = 0;
        tmpRate = 0;

    }

    public void OnTouchGun()
    {
        touched = true;
        // Setting the timer to 5 makes the next Update fire immediately whenever the interval is
        // at most 5 seconds.
        tmpRate = 5;
        // In all-shot mode the calculator takes control of all lines; otherwise only this line
        // drops to 0.3 of its interval.
        if (LinesCalculator._Instance.AllShot)
        {
            LinesCalculator._Instance.SetAllLineControl(lManager.lineNumber, true);
        }
        else
        {
            touchPower = 0.3f;
        }
    }

    public void OnReleaseGun()
    {
        touched = false;
        touchPower = 1f;
        // Release tells the calculator to drop all-line control, whether or not it was enabled.
        LinesCalculator._Instance.SetAllLineControl(lManager.lineNumber, false);
    }

}
