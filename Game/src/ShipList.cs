using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The playable ships, made by Startup from the ship prefabs. Each meter is a ship's value as a
/// fraction of the best ship's.
/// </summary>
public class ShipList {
	
	public class Ship {
		public string id;
		public VehicleEntity vehicle;
		public float speed;
		public float handling;
		public float scoring;
		
		public float GetSpeedPercent() { return speed; }
		public float GetHandlingPercent() { return handling; }
		public float GetScoringPercent() { return scoring; }
	}
	
	private static ShipList _instance;
	private List<Ship> _ships;
	
	public static ShipList Instance {
		get {
			if(_instance == null) _instance = new ShipList();
			return _instance;
		}
	}
	
	public void Create(Transform[] ships) {
		_ships = new List<Ship>();
		float maxSpeed = 0, maxHandling = 0, maxScoring = 0;
		foreach(Transform t in ships) {
			Ship ship = new Ship();
			ship.vehicle = (VehicleEntity)t.GetComponent(typeof(VehicleEntity));
			ship.id = ship.vehicle.id;
			_ships.Add(ship);
			maxSpeed = Mathf.Max(maxSpeed, ship.vehicle.maxSpeed);
			maxHandling = Mathf.Max(maxHandling, ship.vehicle.handling);
			maxScoring = Mathf.Max(maxScoring, ship.vehicle.scoreMultiplier);
		}
		foreach(Ship ship in _ships) {
			ship.speed = ship.vehicle.maxSpeed / maxSpeed;
			ship.handling = ship.vehicle.handling / maxHandling;
			ship.scoring = ship.vehicle.scoreMultiplier / maxScoring;
		}
	}
	
	/// <summary>
	/// Null until Create has run.
	/// </summary>
	public List<Ship> GetAll() {
		return _ships;
	}
	
	public Ship GetShipById(string id) {
		foreach(Ship ship in _ships) {
			if(ship.id == id) return ship;
		}
		return null;
	}
}
