/*
 * Tweens a blend value with iTween and sends the matching mix of two colors to another object's
 * SetColor handler on each update. Build must run before AnimateTo, since the updates use the
 * stored object and colors.
 */
using UnityEngine;

public class SpriteColorTweener : MonoBehaviour
{
	private float _currentValue;
	
	private GameObject _gameObject;
	private Color _startColor;
	private Color _endColor;
	
	public void Build(GameObject pSprite, Color pStartColor, Color pEndColor, float pStartValue)
	{
		_gameObject = pSprite;
		_startColor = pStartColor;
		_endColor = pEndColor;
		_currentValue = pStartValue;
	}
	
	public void AnimateTo(float pTo, float pSpeed)
	{
		// Starts from the last value reached, so a later call carries on from where the previous
		// tween left off.
		iTween.ValueTo(gameObject,
                	   iTween.Hash("from", _currentValue, 
                            "to", pTo, 
                            "time", pSpeed, 
                            "easeType", "easeInOutSine",
							"onupdate", "AnimateColor"));
	}
	
	private void AnimateColor(float val)
	{
		_currentValue = val;
		// Color.Lerp clamps the value to 0..1, so 0.5 gives the midpoint color.
		_gameObject.SendMessage("SetColor", Color.Lerp(_startColor, _endColor, _currentValue), SendMessageOptions.DontRequireReceiver);
	}
}
