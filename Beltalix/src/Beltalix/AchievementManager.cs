/*
 * Keeps achievement progress in memory by id and stores it in uFuga.Storage.achievements as
 * "max%current" strings. A platform subclass supplies Init, Report and the dialog. The constructor
 * restores stored values, hooks pause and quit so progress gets saved, then calls Init. Set and
 * AddTo update progress and flag an achievement the moment it becomes complete.
 * GetRecentlyCompletedAchievements returns those flags and clears them, and every Save ends with
 * Report.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Random = System.Random;

/**
 * Allows the player to earn achievements for a number of criteria.
 * Use a platform socket to talk to a secondary manager such as PlayServices.
 */
namespace Beltalix 
{
	public abstract class AchievementManager
	{
		protected Dictionary<string, Achievement> _achievements;
		protected abstract void Init();
		protected abstract void Report();
		
		public abstract void OpenAchievementDialog();
		
		protected AchievementManager()
		{
			_achievements = new Dictionary<string, Achievement>();

			Load();

			Fuga.Instance.onApplicationPause += OnApplicationPaused;
			Fuga.Instance.onApplicationQuit += OnApplicationQuit;

			Init();
		}
	
		private static AchievementManager _instance = null;
		
		/// <summary>
		/// Created lazily on first access and always an AndroidAchievementManager, so that first
		/// access also runs Load and Init.
		/// </summary>
		public static AchievementManager Instance
		{
			get
			{
				if(_instance == null){
					_instance = new AndroidAchievementManager();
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

		/// <summary>
		/// Deletes the stored data, then zeroes progress and clears flags while keeping each max.
		/// Saving afterwards writes the zeroed values back and reports them.
		/// </summary>
		public void Reset()
		{
			uFuga.Storage.achievements.Delete();

			foreach(KeyValuePair<string, Achievement> pair in _achievements){
				pair.Value.current = 0.0f;
				pair.Value.wasRecentlyCompleted = false;
			}

			Save();

		}
		
		public void Load()
		{
			uDebug.Log(uDebug.Level.INFO, "Load");

			foreach(KeyValuePair<string, string> pair in uFuga.Storage.achievements.GetAll()){
				// Only stored ids already registered through Create are restored; the rest are
				// ignored.
				if(Has(pair.Key)){
					Achievement a = Get(pair.Key);
					if(a != null){
						// A stored value of "10%3" gives max 10 and current 3; float.Parse throws
						// on malformed text.
						string[] parts = pair.Value.Split('%');
						a.max = float.Parse(parts[0]);
						a.current = float.Parse(parts[1]);
					}
				}
			}
		}
		
		public void Save()
		{
			foreach(KeyValuePair<string, Achievement> pair in _achievements){
				StringBuilder buf = new StringBuilder();
				// Default float formatting here is read back by the float.Parse calls in Load.
				buf.Append(pair.Value.max).Append("%").Append(pair.Value.current);
				uFuga.Storage.achievements.Set(pair.Key, buf.ToString(), true);
			}
			uFuga.Storage.achievements.Save();
			
			Report();
		}
		
		public bool Has(string id)
		{
			return _achievements.ContainsKey(id);
		}
		
		public Achievement Get(string id)
		{
			if(!_achievements.ContainsKey(id)){
				uDebug.Log(uDebug.Level.WARNING, "Could not find an achievement with id \"{0}\"", id);
				return null;
			}
			return _achievements[id];
		}
		
		public void Create(Achievement pAchievement)
		{
			uDebug.Log(uDebug.Level.INFO, "Create " + pAchievement.id);
			_achievements[pAchievement.id] = pAchievement;
		}
		
		public void Set(string id, float value)
		{
			Achievement a = Get(id);
			if(a == null){
				uDebug.Log(uDebug.Level.WARNING, "Cannot set achievement progress; no such achievement called \"{0}\"", id);
				return;
			}
			float prevProgress = a.Progress;
			a.current = value;
			// Flags only the step into Progress 1, using exact float equality, so further Sets at
			// full progress don't flag it again.
			if(prevProgress != 1.0f && a.Progress == 1.0f){
				Debug.Log("Achievement was completed!: " + id);
				a.wasRecentlyCompleted = true;
			}
		}
		
		public void AddTo(string id, float addValue)
		{
			Achievement a = Get(id);
			if(a == null){
				return;
			}
			Set(id, a.current + addValue);
		}
		
		public List<string> GetRecentlyCompletedAchievements()
		{
			// Report runs before the flags are read and cleared.
			Report();
			
			List<string> names = new List<string>();
			foreach(KeyValuePair<string, Achievement> pair in _achievements){
				if(pair.Value.wasRecentlyCompleted){
					names.Add(pair.Key);
					// Cleared as it is collected, so each completion is returned once.
					pair.Value.wasRecentlyCompleted = false;
				}
			}
			return names;
		}
		
	}
}
