using System;
using System.Collections.Generic;

namespace Beltalix
{
	/// <summary>
	/// Scores of one board; entries added since the last ResetReportStatus wait to be reported.
	/// </summary>
	[Serializable]
	public class Leaderboard
	{
		public class Entry
		{
			public string name;
			public int score;
			public bool isLocalScore;
			public bool needsReport = true;
		}

		public string id;
		private List<Entry> _entries = new List<Entry>();

		public List<Entry> AllEntries
		{
			get{ return _entries; }
		}

		public void AddScore(string pName, int pScore, bool pIsLocal)
		{
			Entry e = new Entry();
			e.name = pName;
			e.score = pScore;
			e.isLocalScore = pIsLocal;
			_entries.Add(e);
		}

		public void ResetReportStatus()
		{
			foreach(Entry e in _entries){
				e.needsReport = false;
			}
		}
	}
}
