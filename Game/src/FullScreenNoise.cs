using UnityEngine;
using System.Collections;

/// <summary>
/// A quad over the screen whose noise texture jumps every frame while its "_Blend" flashes up,
/// holds and fades out.
/// </summary>
public class FullScreenNoise : MonoBehaviour
{
	public static FullScreenNoise Instance;

	private float _strength;
	private float _fadeSpeed = 1;
	private float _holdTime;
	private float _timer;

	void Awake()
	{
		Instance = this;
		Rebuild();
	}

	public void Activate()
	{
		Activate(1, 8, 0);
	}

	/// <summary>
	/// The noise shows at strength for holdTime, then falls by fadeSpeed a second.
	/// </summary>
	public void Activate(float strength, float fadeSpeed, float holdTime)
	{
		_strength = strength;
		_fadeSpeed = fadeSpeed;
		_holdTime = holdTime;
		_timer = 0;
	}

	public void RebuildLater()
	{
		StartCoroutine(InternalRebuild());
	}

	IEnumerator InternalRebuild()
	{
		yield return 0;
		Rebuild();
	}

	private void Rebuild()
	{
		// Keeps the quad's height and stretches its width to the screen's aspect.
		transform.localScale = new Vector3(transform.localScale.y * Screen.width / Screen.height, transform.localScale.y, 1);
	}

	void Update()
	{
		_timer += Time.deltaTime;
		float blend = Mathf.Max(0, _strength - Mathf.Max(0, _timer - _holdTime) * _fadeSpeed);
		renderer.enabled = blend > 0;
		if(blend > 0)
		{
			renderer.material.SetFloat("_Blend", blend);
			renderer.material.mainTextureOffset = new Vector2(Random.value, Random.value);
		}
	}
}
