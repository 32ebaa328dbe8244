/*
 * Registers the inspector-set material, items and booster spacing with the static ProgressManager
 * on Awake, then unlocks every item whose threshold the stored progress already reaches.
 */
using UnityEngine;

public class ProgressCreator: MonoBehaviour
{
	public int moreBoostersEvery;
	public int numBoostersEvery;
	public Material itemMaterial;
	public ProgressItem[] progressItems;
	
	public void Awake()
	{
		ProgressManager.SetItemMaterial(itemMaterial);
		foreach(ProgressItem p in progressItems)
		{
			ProgressManager.AddItem(p);
		}
		ProgressManager.SetBoostersEvery(moreBoostersEvery, numBoostersEvery);
		ProgressManager.UpdateAllProgression();
	}
}
