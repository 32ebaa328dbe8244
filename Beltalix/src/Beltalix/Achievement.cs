using System;

namespace Beltalix
{
	/// <summary>
	/// Progress toward max; complete once current reaches max.
	/// </summary>
	[Serializable]
	public class Achievement
	{
		public string id;
		public float max = 1;
		public float current;
		public bool wasRecentlyCompleted;

		public float Progress
		{
			get{ return current >= max ? 1.0f : current / max; }
		}
	}
}
