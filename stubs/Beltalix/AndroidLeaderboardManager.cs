// Stands in for Google Play Games leaderboards: scores are reported to the log, the leaderboard screens open as native dialogs.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Beltalix
{
	public class AndroidLeaderboardManager : LeaderboardManager
	{
		protected override void Init()
		{
			Debug.Log("Play Games: leaderboards client started");
		}

		protected override void Report()
		{
			foreach (KeyValuePair<string, Leaderboard> pair in _leaderboards)
			{
				foreach (Leaderboard.Entry e in pair.Value.AllEntries)
				{
					if (e.isLocalScore && e.needsReport) Debug.Log("Play Games: score " + e.score + " to leaderboard " + pair.Key);
				}
				pair.Value.ResetReportStatus();
			}
		}

		public override void OpenLeaderboardDialog()
		{
			StringBuilder buf = new StringBuilder();
			foreach (KeyValuePair<string, Leaderboard> pair in _leaderboards)
			{
				buf.Append(pair.Key).Append(": ").Append(Best(pair.Value)).Append("\n");
			}
			PopupManager.Instance.ShowMessageWithButton("Leaderboards", buf.ToString(), "OK");
		}

		public override void OpenLeaderboardDialog(string pLeaderboardId)
		{
			Leaderboard board = Get(pLeaderboardId);
			string text = board == null ? "No such leaderboard" : "Best: " + Best(board);
			PopupManager.Instance.ShowMessageWithButton("Leaderboard " + pLeaderboardId, text, "OK");
		}

		private static int Best(Leaderboard pBoard)
		{
			int best = 0;
			foreach (Leaderboard.Entry e in pBoard.AllEntries) best = Mathf.Max(best, e.score);
			return best;
		}
	}
}
