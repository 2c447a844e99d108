/*
 * Passes a press to the parent LineController's target, choosing RandomSibls or AllOneSibles by
 * the random flag.
 */
using UnityEngine;

public class UAInvisibleButton : MonoBehaviour
{
	public bool random;

    public void ChangeSibls()
    {
		if (random)
		{
			transform.parent.GetComponent<LineController>().target.RandomSibls();
		}
		else 
		{ 
			transform.parent.GetComponent<LineController>().target.AllOneSibles();
		}
    }
}
