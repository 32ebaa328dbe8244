using UnityEngine;

/// <summary>
/// The booster count of the booster window, shown by the SpriteText beside it.
/// </summary>
public class BoosterNumber : MonoBehaviour
{
	public void Show(int number)
	{
		((SpriteText)GetComponent("SpriteText")).Text = number.ToString();
	}
}
