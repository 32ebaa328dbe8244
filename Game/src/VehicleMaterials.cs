/*
 * Holds references to vehicle materials and a model, with no behaviour.
 */
using UnityEngine;

public class VehicleMaterials : MonoBehaviour {
    public Material dash;
    public Material mat;
    public Material gloss;
    public GameObject model;

	void Awake () {
	
	}
	
}
