using UnityEngine;
using Beltalix;

/// <summary>
/// Registers the achievements set in the inspector, then loads their stored progress.
/// </summary>
public class AchievementCreator : MonoBehaviour
{
	public Achievement[] achievements;

	public void CreateAchievements()
	{
		foreach(Achievement a in achievements)
		{
			AchievementManager.Instance.Create(a);
		}
		AchievementManager.Instance.Load();
	}
}
