/*
 * Moves the middle piece to the top piece and sets its y scale to the vertical distance from top
 * to bottom.
 */
using UnityEngine;

public class Window : MonoBehaviour {
	public Transform top;
	public Transform middle;
	public Transform bottom;

	void Start () {
		middle.position = top.position;
		float scale = top.position.y - bottom.position.y;
		middle.localScale = new Vector3 (1, scale, 1);
	}
}
