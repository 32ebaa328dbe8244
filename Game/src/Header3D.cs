using UnityEngine;

/// <summary>
/// The title over a menu state; the text is the SpriteText on this object or under it.
/// </summary>
public class Header3D : MonoBehaviour {
	
	public void SetHeader(string header) {
		((SpriteText)GetComponentInChildren(typeof(SpriteText))).Text = header;
	}
}
