/*
 * Runs a five-step onboarding sequence that shows a pointing finger at a different UI element for
 * each value of GameMaster.tutLevel. CheckNextTutorial advances the level, shrinks every finger,
 * has ShowTut grow the finger for the new level, and saves. Once the level passes 4, it does
 * nothing more. Steps 0, 1 and 3 spawn fingers from a prefab parented to line controls, while
 * steps 2 and 4 reuse scene objects.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// WindowManager.Awake calls through this field, so it relies on this Awake having run first.
	/// </summary>
	public static Tutorial _Instance;

	public GameObject fingerPrefab;

	public GameObject firstTut;
	public GameObject secondTutUpgrade, secondTut;
	public GameObject thirdTut;
	public GameObject fourthTut;
	public GameObject fifthTut;
	
	void Awake ()
	{
		_Instance = this;
	}

	public void AfterCloseGDPR ()
	{
		// A count of 0 re-shows the current step without advancing it.
		CheckNextTutorial(0, true);
	}

	public void CheckNextTutorial (int count = 1, bool show = true)
	{
		if (GameMaster.tutLevel > 4) return;
		// Example: tutLevel 4 with count 1 becomes 5, so ShowTut reaches its default case and
		// hides every finger. The next call returns at the guard above.
		GameMaster.tutLevel += count;

		// Every finger is closed because which step was showing is not tracked separately.
		CloseFinger(firstTut);
		CloseFinger(secondTutUpgrade);
		CloseFinger(secondTut);
		CloseFinger(thirdTut);
		CloseFinger(fourthTut);
		CloseFinger(fifthTut);

		if (show) ShowTut();

		GameMaster._Instance.Save();

	}

	/// <summary>
	/// Shrinks an active finger to zero scale over 0.2 s; the object stays active but becomes
	/// invisible. Null or inactive objects are skipped.
	/// </summary>
	private void CloseFinger (GameObject go)
	{
		if (go == null) return;
		if (!go.activeInHierarchy) return;

		Go.killAllTweensWithTarget(go.transform);

		Go.to(go.transform, 0.2f, new GoTweenConfig()
			.scale(0, false)
			.setEaseType(GoEaseType.SineIn)
		);
	}

	private void ShowFinger (GameObject go)
	{
		// The target scale is read before zeroing, so the object must arrive at its intended size.
		// Only x is read, which gives a uniform target.
		float scale = go.transform.localScale.x;

		Go.killAllTweensWithTarget(go.transform);

		go.transform.localScale = Vector3.zero;

		Go.to(go.transform, 0.6f, new GoTweenConfig()
			.scale(scale, false)
			.setDelay(0.1f)
			.setEaseType(GoEaseType.BackOut)
		);

	}

	public void ShowTut ()
	{	
		switch (GameMaster.tutLevel)
		{
			case 0:
				firstTut = Instantiate(fingerPrefab, new Vector3(58, -38, 0), Quaternion.identity);
				Debug.Log(LinesCalculator._Instance.lines[0].name);
				// Reparenting keeps the world position, so localPosition is set afterwards to
				// place the finger relative to the gun.
				firstTut.transform.parent = LinesCalculator._Instance.lines[0].lineControll.gun.transform;
				firstTut.transform.localPosition = new Vector3(58, -38, 0);
				firstTut.SetActive(true);
				ShowFinger(firstTut);
				break;
			case 1:
				// An A/B flag chooses whether step two points at the first line's upgrade button
				// or its rate button.
				if (ABTest_Save._Instance.OneUpgradeButton)
				{
					secondTutUpgrade = Instantiate(fingerPrefab, LinesCalculator._Instance.lines[0].upgradeBtn.transform.position - Vector3.up, Quaternion.identity);
					secondTutUpgrade.transform.parent = LinesCalculator._Instance.lines[0].upgradeBtn.transform;
					secondTutUpgrade.transform.localPosition = new Vector3(9, -35, 0);
					secondTutUpgrade.SetActive(true);
					ShowFinger(secondTutUpgrade);
				}
				else
				{
					secondTut = Instantiate(fingerPrefab, LinesCalculator._Instance.lines[0].rateBtn.transform.position - Vector3.up, Quaternion.identity);
					secondTut.transform.parent = LinesCalculator._Instance.lines[0].rateBtn.transform;
					secondTut.transform.localPosition = new Vector3(9, -35, 0);
					secondTut.SetActive(true);
					ShowFinger(secondTut);
				}
				break;
			case 2:
				thirdTut.SetActive(true);
				ShowFinger(thirdTut);
				break;
			case 3:
				// Needs at least two lines. No localPosition is set, so the finger stays one unit
				// below the lock button in world space.
				fourthTut = Instantiate(fingerPrefab, LinesCalculator._Instance.lines[1].lockBtn.transform.position - Vector3.up, Quaternion.identity);
				fourthTut.transform.parent = LinesCalculator._Instance.lines[1].lockBtn.transform;
				fourthTut.SetActive(true);
				ShowFinger(fourthTut);
				break;
			case 4:
				fifthTut.SetActive(true);
				ShowFinger(fifthTut);
				break;
			// Reached once tutLevel exceeds 4; hides the fingers outright instead of tweening
			// them.
			default:
				if (firstTut != null) firstTut.SetActive(false);
				if (secondTutUpgrade != null) secondTutUpgrade.SetActive(false);
				if (secondTut != null) secondTut.SetActive(false);
				if (thirdTut != null) thirdTut.SetActive(false);

				if (fourthTut != null) fourthTut.SetActive(false);
				if (fifthTut != null) fifthTut.SetActive(false);
				break;
		}
	}

}
