using UnityEngine;

/// <summary>
/// Scrolls the material's texture upwards, frequency times a second, like hologram scan lines.
/// </summary>
public class HologramEffect : MonoBehaviour
{
	public Material material;
	public float frequency = 1;

	void Update()
	{
		material.mainTextureOffset = new Vector2(0, Mathf.Repeat(Time.time * frequency, 1));
	}
}
