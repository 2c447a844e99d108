using UnityEngine;

/// <summary>
/// One target of a line: the multiplier its hits earn and the sprite it shows when it carries no
/// power-up offer.
/// </summary>
public class TargetObject : MonoBehaviour
{
	public int multiplier = 1;
	public Sprite mainSprite;
}
