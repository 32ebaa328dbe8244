/*
 * Keeps the player's running triangle total and the registered progress items in static state. The
 * two stored totals load lazily on first use, and both are written back on every change. Items are
 * looked up by id or booster name and unlocked once the total reaches their threshold. Each item
 * also gets a start threshold from its neighbours so it can report fractional progress.
 */
using UnityEngine;
using System.Collections.Generic;
using Beltalix;
using Beltalix.uFuga;

public static class ProgressManager
{
	private static bool _hasLoaded;
	
	private static float _progress;
	private static float _lastViewedProgress;
	
	private static List<ProgressItem> _items;
	private static Material _itemMaterial;
	
	private static int _moreBoostersEvery = 10;
	private static int _numBoostersEvery = 3;
	
	public static void Add(float value)
	{
		Load();
		
		_progress += value;
		Save();
	}
	
	public static float Get()
	{
		Load();
		return _progress;
	}
	
	/// <summary>
	/// Returns the total seen at the previous call and records the current one as seen; e.g. with 5
	/// stored and 12 now it returns 5, and the next call returns 12.
	/// </summary>
	public static float GetLast()
	{
		Load();
		
		float v = _lastViewedProgress;
		_lastViewedProgress = _progress;
		
		Save();
		
		return v;
	}
	
	private static void Load()
	{
		if(!_hasLoaded)
		{
			_progress = Storage.persistent.GetFloat("Progression");
			_lastViewedProgress = Storage.persistent.GetFloat("LastViewedProgression");
			
			_hasLoaded = true;
		}
	}
	
	public static void Save()
	{
		Load();
		
		Storage.persistent.Set("Progression", _progress);
		Storage.persistent.Set("LastViewedProgression", _lastViewedProgress);
	}
	
	public static void Clear()
	{
		_progress = 0;
		_lastViewedProgress = 0;
		// Marked loaded so that the Load inside Save does not overwrite these zeros with the
		// stored values.
		_hasLoaded = true;
		Save();
	}
	
	public static void AddItem(ProgressItem item)
	{
		if(_items == null)
		{
			_items = new List<ProgressItem>();
		}
		_items.Add(item);
	}
	
	public static List<ProgressItem> GetAllItems(bool getPurchased)
	{
		List<ProgressItem> items = new List<ProgressItem>();
		if(_items == null)
		{
			return items;
		}
		
		foreach(ProgressItem p in _items)
		{
			if(getPurchased == false && p.HasBeenPurchased() == true)
			{
				continue;
			}
			
			items.Add(p);
		}
		
		UpdateItems(items);
		
		return items;
	}
	
	public static void SetItemMaterial(Material pMaterial)
	{
		_itemMaterial = pMaterial;
	}
	
	public static Material GetItemMaterial()
	{
		return _itemMaterial;
	}
	
	public static void SetBoostersEvery(int numTris, int numBoosters)
	{
		_moreBoostersEvery = numTris;
		_numBoostersEvery = numBoosters;
	}
	
	public static int GetMoreBoostersEvery()
	{
		return _moreBoostersEvery;
	}
	
	public static int GetNumBoostersEvery()
	{
		return _numBoostersEvery;
	}
	
	public static void UpdateAllProgression()
	{
		Load();
		
		uDebug.Info("UpdateAllProgression: " + _progress);
		
		foreach(ProgressItem p in _items)
		{
			if(_progress >= p.triangles)
			{
				p.Unlock();
			}
		}
		
		Save();
	}
	
	public static bool IsLocked(string pID)
	{
		if(_items == null)
		{
			return true;
		}
		
		// The first match wins; an id that is not found, or no items registered at all, counts as
		// locked.
		foreach(ProgressItem p in _items)
		{
			if(p.id == pID || p.booster.ToString() == pID)
			{
				return p.IsLocked();
			}
		}
		
		return true;
	}
	
	public static ProgressItem GetItemFromProgression(float pProgress, bool getPurchased)
	{
		ProgressItem item = null;
		// Picks the item with the smallest threshold strictly above pProgress; returns null if no
		// item is above it.
		float lowest = 1000000000f;
		foreach(ProgressItem p in GetAllItems(getPurchased))
		{
			if(p.triangles > pProgress && p.triangles < lowest)
			{
				item = p;
				lowest = p.triangles;
			}	
		}
		return item;
	}
	
	private static void UpdateItems(List<ProgressItem> items)
	{
		foreach(ProgressItem p in items)
		{
			// For each item, this finds the largest threshold strictly below its own and starts
			// the item one above it; e.g. thresholds 10, 20, 30 give starts 11 and 21, while the
			// 10 item keeps its previous startTriangles.
			float highest = -1;
			foreach(ProgressItem check in items)
			{
				if(check.triangles < p.triangles && check.triangles > highest)
				{
					p.startTriangles = check.triangles + 1;
					highest = check.triangles;
				}
			}
		}
	}
	
	public static ProgressItem GetItemByID(string pID)
	{
		foreach(ProgressItem p in _items)
		{
			if(p.id == pID || p.booster.ToString() == pID)
			{
				return p;
			}
		}
		return null;
	}
}
