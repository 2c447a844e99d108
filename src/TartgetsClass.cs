using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The targets of one line. The front target takes the hits; after a magazine it goes and the next
/// comes in over the reload time. A target's children are its colour variants, one shown at a
/// time.
/// </summary>
public class TartgetsClass : MonoBehaviour
{
	public LineManager lManager;
	public List<GameObject> targets;
	public GameObject frontTarget;
	public TextMeshPro earningText;

	private int hits;
	private int frontIndex;
	/// <summary>
	/// Set while the front target shows a power-up offer; shooting it down shows the offer's
	/// button.
	/// </summary>
	private bool frontHasOffer;

	void Start()
	{
		frontTarget = targets[frontIndex];
		// A locked line has no prestige level yet.
		if (GameMaster.prestigeLevel.ContainsKey(lManager.lineNumber))
			ChangeSiblColorByPrestige();
	}

	public void Hited(int shots, int bulletCount, float reloadTime, string earning, bool show)
	{
		if (show)
		{
			earningText.text = earning;
			earningText.GetComponent<EarningTextAnim>().OnHitAnimation();
		}

		hits += shots;
		if (hits < bulletCount)
			return;
		hits = 0;

		if (frontHasOffer)
			PowerUpsHandler._Instance.ShowPowerUpButton();

		frontTarget.SetActive(false);
		frontIndex = (frontIndex + 1) % targets.Count;
		frontTarget = targets[frontIndex];
		frontTarget.SetActive(true);

		TargetObject to = frontTarget.GetComponent<TargetObject>();
		Sprite sprite = PowerUpsHandler._Instance.CheckTargetSprite(to);
		frontHasOffer = sprite != (to != null ? to.mainSprite : PowerUpsHandler._Instance.defaultSprite);
		frontTarget.GetComponent<SpriteRenderer>().sprite = sprite;
		ShowSibl(frontTarget, ABTest_Save._Instance.target_variety ? Random.Range(0, frontTarget.transform.childCount) : lManager.GetMainSiblNumber());

		Go.killAllTweensWithTarget(frontTarget.transform);
		frontTarget.transform.localScale = Vector3.zero;
		Go.to(frontTarget.transform, reloadTime, new GoTweenConfig().scale(1f, false).setEaseType(GoEaseType.BackOut));
	}

	public void ChangeSiblColorByPrestige()
	{
		for (int i = 0; i < targets.Count; i++)
		{
			ShowSibl(targets[i], lManager.GetMainSiblNumber());
		}
	}

	public void RandomSibls()
	{
		for (int i = 0; i < targets.Count; i++)
		{
			ShowSibl(targets[i], Random.Range(0, targets[i].transform.childCount));
		}
	}

	public void AllOneSibles()
	{
		int sibl = Random.Range(0, targets[0].transform.childCount);
		for (int i = 0; i < targets.Count; i++)
		{
			ShowSibl(targets[i], sibl);
		}
	}

	private void ShowSibl(GameObject target, int sibl)
	{
		for (int i = 0; i < target.transform.childCount; i++)
		{
			target.transform.GetChild(i).gameObject.SetActive(i == sibl);
		}
	}
}
