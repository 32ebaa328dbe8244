using UnityEngine;
using Beltalix;

/// <summary>
/// Registers the leaderboards set in the inspector, then loads their stored scores.
/// </summary>
public class LeaderboardCreator : MonoBehaviour
{
	public Leaderboard[] leaderboards;

	public void CreateLeaderboards()
	{
		foreach(Leaderboard l in leaderboards)
		{
			LeaderboardManager.Instance.Create(l);
		}
		LeaderboardManager.Instance.Load();
	}
}
