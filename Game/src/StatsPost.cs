using UnityEngine;

/// <summary>
/// One row of a stats list; filled by SendMessage (SetName, SetValue, SetRecord, NoRecords).
/// </summary>
public class StatsPost : MonoBehaviour {
	
	public SpriteText nameText;
	public SpriteText valueText;
	public GameObject record;
	
	void SetName(string text) {
		nameText.Text = text;
	}
	
	void SetValue(string text) {
		valueText.Text = text;
	}
	
	void SetRecord() {
		record.SetActiveRecursively(true);
	}
	
	void NoRecords() {
		record.SetActiveRecursively(false);
	}
}
