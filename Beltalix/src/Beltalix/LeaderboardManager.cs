/*
 * Keeps local leaderboards by id, stores their entries in uFuga.Storage.leaderboards, and lets a
 * platform subclass publish them through Report. The constructor restores stored entries, saves on
 * pause and quit, then calls Init. SubmitScore adds a local-player entry and saves straight away,
 * which also reports. Each board is stored as "name/score/isLocal" entries, each ending in '%'.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Random = System.Random;

/**
 * Allows the player to compare scores in terms of various types of leaderboard.
 * Use a platform socket to talk to a secondary manager such as PlayServices.
 */
namespace Beltalix 
{
	public abstract class LeaderboardManager
	{
		protected Dictionary<string, Leaderboard> _leaderboards;
		protected abstract void Init();
		protected abstract void Report();

		public abstract void OpenLeaderboardDialog();
		public abstract void OpenLeaderboardDialog(string pLeaderboardId);

		protected LeaderboardManager()
		{
			_leaderboards = new Dictionary<string, Leaderboard>();

			Load();

			Fuga.Instance.onApplicationPause += OnApplicationPaused;
			Fuga.Instance.onApplicationQuit += OnApplicationQuit;

			Init();
		}
	
		private static LeaderboardManager _instance = null;
		
		public static LeaderboardManager Instance
		{
			get
			{
				if(_instance == null){
					_instance = new AndroidLeaderboardManager();
				}
				return _instance;
			}
		}
		
		private void OnApplicationPaused(bool pause)
		{
			if(pause){
				Save();
			}
		}
	
		private void OnApplicationQuit()
		{
			Save();
		}
		
		public void Load()
		{
			uDebug.Log(uDebug.Level.INFO, "Load");

			foreach(KeyValuePair<string, string> pair in uFuga.Storage.leaderboards.GetAll()){
				// Stored ids with no board created through Create are ignored.
				if(Has(pair.Key)){
					Leaderboard l = Get(pair.Key);
					if(l != null){
						// "LocalPlayer/120/True%" splits into one entry and an empty tail. The
						// tail, or any name containing '/', lacks exactly three fields and is
						// skipped. int.Parse and bool.Parse throw on malformed fields.
						string[] parts = pair.Value.Split('%');
						foreach(string s in parts){
							string[] entryParts = s.Split('/');
							if(entryParts.Length == 3){
								l.AddScore(entryParts[0], int.Parse(entryParts[1]), bool.Parse(entryParts[2]));
							}
						}
						//only show scores since last savegame
						l.ResetReportStatus();
					}
				}
			}
		}
		
		public void Save()
		{
			foreach(KeyValuePair<string, Leaderboard> pair in _leaderboards){
				StringBuilder buf = new StringBuilder();
				foreach(Leaderboard.Entry e in pair.Value.AllEntries){
					// bool.ToString writes "True" or "False", which bool.Parse in Load reads back.
					buf
						.Append(e.name).Append("/")
						.Append(e.score.ToString()).Append("/")
					    .Append(e.isLocalScore.ToString()).Append("%");
				}
				uFuga.Storage.leaderboards.Set(pair.Key, buf.ToString(), true);
			}
			uFuga.Storage.leaderboards.Save();
			
			Report();
		}
		
		public bool Has(string id)
		{
			return _leaderboards.ContainsKey(id);
		}
		
		public void SubmitScore(string pLeaderboard, int pScore)
		{
			Leaderboard board = Get(pLeaderboard);
			if(board != null){
				// Submitted scores always go in under "LocalPlayer" and are marked local.
				board.AddScore("LocalPlayer", pScore, true);
			}
			
			// Saves and reports every board even when the id is unknown.
			Save();
		}
		
		/// <summary>
		/// Protected, so callers outside the hierarchy can only Has, Create and SubmitScore. A
		/// missing id is logged at INFO level, not as a warning.
		/// </summary>
		protected Leaderboard Get(string id)
		{
			if(!_leaderboards.ContainsKey(id)){
				uDebug.Log(uDebug.Level.INFO, "Could not find a leaderboard with id: " + id);
				return null;
			}
			return _leaderboards[id];
		}
		
		public void Create(Leaderboard pLeaderboard)
		{
			uDebug.Log(uDebug.Level.INFO, "Create " + pLeaderboard.id);
			_leaderboards[pLeaderboard.id] = pLeaderboard;
		}
		
	}
}
