using System.Collections.Generic;

namespace Beltalix
{
	/// <summary>
	/// Keeps the best of each stat in its own storage: HIGH keeps the highest value set, NONE adds
	/// every value to a total. The last values (for HIGH the highest set) and records are for this
	/// session only. ABSOLUTE stats read as whole numbers, TIME stats as "m:ss".
	/// </summary>
	public class StatsManager
	{
		public enum TYPE
		{
			ABSOLUTE,
			TIME
		}

		public enum SORT
		{
			HIGH,
			NONE
		}

		private static StatsManager _instance = null;

		private PersistentStorage _best = new PersistentStorage("stats", true);
		private Dictionary<string, float> _last = new Dictionary<string, float>();
		private List<string> _records = new List<string>();

		private StatsManager(){}

		public static StatsManager Instance
		{
			get
			{
				if(_instance == null){
					_instance = new StatsManager();
				}
				return _instance;
			}
		}

		public void Set(string pId, float pValue, TYPE pType, SORT pSort)
		{
			float best = _best.GetFloat(pId);
			float last;
			_last[pId] = pSort == SORT.HIGH && _last.TryGetValue(pId, out last) ? System.Math.Max(last, pValue) : pValue;
			_best.Set(pId + "_type", pType);

			if(pSort == SORT.NONE){
				_best.Set(pId, best + pValue);
			}
			else if(pValue > best){
				_best.Set(pId, pValue);
				if(!_records.Contains(pId)){
					_records.Add(pId);
				}
			}
			_best.Save();
		}

		public string GetBest(string pId)
		{
			return Format(pId, _best.GetFloat(pId));
		}

		public string GetLast(string pId)
		{
			return Format(pId, _last.ContainsKey(pId) ? _last[pId] : 0);
		}

		public bool IsRecord(string pId)
		{
			return _records.Contains(pId);
		}

		public void ResetLast()
		{
			_last.Clear();
			_records.Clear();
		}

		public void ResetAll()
		{
			ResetLast();
			_best.Delete();
			_best.Save();
		}

		private string Format(string pId, float pValue)
		{
			int whole = (int)pValue;
			if(_best.GetString(pId + "_type") == TYPE.TIME.ToString()){
				return string.Format("{0}:{1:00}", whole / 60, whole % 60);
			}
			return whole.ToString();
		}
	}
}
