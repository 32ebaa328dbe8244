using UnityEngine;
using System;
using System.Collections.Generic;
using Beltalix.uFuga;

/// <summary>
/// Knows the chosen booster and puts it on the player's vehicle for a game. The prefab of each
/// booster is the resource "Boosters/" + its id.
/// </summary>
public class BoosterManager
{
	public enum BoosterID { None, Radar, Slowdown, TinyShip }

	private static BoosterManager _instance = null;

	public BoosterID enabledBoosterID = BoosterID.None;

	private Dictionary<BoosterID, Booster> _boosters = new Dictionary<BoosterID, Booster>();

	private BoosterManager()
	{
		// The menu stores the chosen id as "CurrentBoosterID", "none" or empty meaning none.
		string id = Storage.persistent.GetString("CurrentBoosterID");
		if(id != string.Empty && id != "none")
		{
			enabledBoosterID = (BoosterID)Enum.Parse(typeof(BoosterID), id);
		}
	}

	public static BoosterManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new BoosterManager();
			}
			return _instance;
		}
	}

	public void Enable(BoosterID pID)
	{
		Enable(pID, true);
	}

	/// <summary>
	/// One booster is enabled at a time; disabling another than the enabled one changes nothing.
	/// </summary>
	public void Enable(BoosterID pID, bool pEnable)
	{
		if(pEnable)
		{
			enabledBoosterID = pID;
		}
		else if(enabledBoosterID == pID)
		{
			enabledBoosterID = BoosterID.None;
		}
	}

	public void Disable(BoosterID pID)
	{
		Enable(pID, false);
	}

	public Dictionary<BoosterID, GameObject> GetBoosterPrefabs(bool pEnabledOnly)
	{
		Dictionary<BoosterID, GameObject> prefabs = new Dictionary<BoosterID, GameObject>();
		foreach(BoosterID id in Enum.GetValues(typeof(BoosterID)))
		{
			GameObject prefab = GetBoosterPrefab(id, pEnabledOnly);
			if(prefab != null)
			{
				prefabs.Add(id, prefab);
			}
		}
		return prefabs;
	}

	public GameObject GetBoosterPrefab(BoosterID pID, bool pEnabledOnly)
	{
		if(pID == BoosterID.None || (pEnabledOnly && pID != enabledBoosterID))
		{
			return null;
		}
		return Resources.Load("Boosters/" + pID) as GameObject;
	}

	/// <summary>
	/// Game start: the enabled booster goes on the vehicle tagged "Player".
	/// </summary>
	public void CreateBoosterObjects()
	{
		_boosters.Clear();
		VehicleEntity vehicle = GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleEntity>();
		foreach(KeyValuePair<BoosterID, GameObject> pair in GetBoosterPrefabs(true))
		{
			Booster booster = ((GameObject)UnityEngine.Object.Instantiate(pair.Value)).GetComponent<Booster>();
			booster.Setup(vehicle);
			_boosters.Add(pair.Key, booster);
		}
	}

	public ICollection<Booster> activeBoosters
	{
		get
		{
			return _boosters.Values;
		}
	}

	public Booster firstActiveBooster
	{
		get
		{
			foreach(Booster booster in _boosters.Values)
			{
				return booster;
			}
			return null;
		}
	}

	/// <summary>
	/// Runs the booster of a pickup; null when it is not on the vehicle, runs or recharges.
	/// </summary>
	public Booster PickupBooster(BoosterID pID)
	{
		Booster booster;
		if(_boosters.TryGetValue(pID, out booster) && booster.Activate())
		{
			return booster;
		}
		return null;
	}
}
