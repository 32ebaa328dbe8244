/*
 * Labels the top-left screen corner with the shared counter's rounded frame rate.
 */
using UnityEngine;

public class FPSHud : MonoBehaviour
{

	void OnGUI()
	{
		GUI.Label( new Rect(5, 0, 50, 20), "" + Mathf.Round(FPSCounter.Instance.Fps)); // Display FPS
	}
	
}
