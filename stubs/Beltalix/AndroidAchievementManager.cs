// Stands in for Google Play Games achievements: reports go to the log, the achievements screen opens as a native dialog.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Beltalix
{
	public class AndroidAchievementManager : AchievementManager
	{
		private Dictionary<string, float> _reported = new Dictionary<string, float>();

		protected override void Init()
		{
			Debug.Log("Play Games: achievements client started");
		}

		// Sends only progress that changed since the last report.
		protected override void Report()
		{
			foreach (KeyValuePair<string, Achievement> pair in _achievements)
			{
				float progress = pair.Value.Progress;
				if (_reported.ContainsKey(pair.Key) && _reported[pair.Key] == progress) continue;
				_reported[pair.Key] = progress;
				Debug.Log("Play Games: achievement " + pair.Key + " at " + Mathf.RoundToInt(progress * 100) + "%");
			}
		}

		public override void OpenAchievementDialog()
		{
			StringBuilder buf = new StringBuilder();
			foreach (KeyValuePair<string, Achievement> pair in _achievements)
			{
				buf.Append(pair.Key).Append(": ").Append(Mathf.RoundToInt(pair.Value.Progress * 100)).Append("%\n");
			}
			PopupManager.Instance.ShowMessageWithButton("Achievements", buf.ToString(), "OK");
		}
	}
}
