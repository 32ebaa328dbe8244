using UnityEngine;

/// <summary>
/// HUD bar of the running booster: the bar shows the charge left and hides while the booster
/// charges up.
/// </summary>
public class BoosterBar : MonoBehaviour
{
	public Transform bar;
	public bool isChargingUp = true;
	public float charge;

	void Update()
	{
		bar.gameObject.SetActiveRecursively(!isChargingUp);
		bar.localScale = new Vector3(charge, 1, 1);
	}
}
