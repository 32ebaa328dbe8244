using UnityEngine;

/// <summary>
/// Screen flash: shows a colour at an alpha for a while, then fades it out.
/// </summary>
public class BoosterFlash : MonoBehaviour
{
	private Color _color;
	private float _alpha;
	private float _holdTime;
	private float _fadeTime = 1;
	private float _timer;

	public void Flash(Color color, float alpha, float holdTime, float fadeTime)
	{
		_color = color;
		_alpha = alpha;
		_holdTime = holdTime;
		_fadeTime = fadeTime;
		_timer = 0;
	}

	void Update()
	{
		_timer += Time.deltaTime;
		float a = _alpha * Mathf.Clamp01(1 - (_timer - _holdTime) / _fadeTime);
		renderer.enabled = a > 0;
		renderer.material.color = new Color(_color.r, _color.g, _color.b, a);
	}
}
