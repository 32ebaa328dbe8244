using UnityEngine;

/// <summary>
/// Camera container that keeps the offset it has to the player at start: forward exactly, sideways
/// and in height eased. Shakes and a short pull-back on boosts are added on top.
/// </summary>
public class FollowCam2D : MonoBehaviour
{
	public static FollowCam2D Instance;

	public float followSpeed = 5.0f;
	public float boostDistance = 2.0f;

	private Transform _target;
	private Vector3 _focus;
	private Vector3 _offset;
	private Vector3 _position;

	private float _boost;
	private float _shakeAmount;
	private float _shakeTime;
	private float _shakeTimer;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		_target = GameObject.FindGameObjectWithTag("Player").transform;
		_offset = transform.position - _target.position;
		_position = transform.position;
	}

	void LateUpdate()
	{
		// After a crash the camera stays on the point of destruction.
		if(_target != null)
		{
			_focus = _target.position;
		}

		Vector3 wanted = _focus + _offset;
		_position = new Vector3(
			Mathf.Lerp(_position.x, wanted.x, Time.deltaTime * followSpeed),
			Mathf.Lerp(_position.y, wanted.y, Time.deltaTime * followSpeed),
			wanted.z);

		_boost = Mathf.Lerp(_boost, 0, Time.deltaTime * 3);

		Vector3 shake = Vector3.zero;
		if(_shakeTimer < _shakeTime)
		{
			_shakeTimer += Time.deltaTime;
			// In the screen plane, fading out over its time.
			shake = new Vector3(Random.value - 0.5f, Random.value - 0.5f, 0) * (2 * _shakeAmount * (1 - _shakeTimer / _shakeTime));
		}

		transform.position = _position + Vector3.back * (_boost * boostDistance) + shake;
	}

	public void Shake(float amount, float time)
	{
		_shakeAmount = amount;
		_shakeTime = time;
		_shakeTimer = 0;
	}

	public void Boost()
	{
		_boost = 1;
	}

	/// <summary>
	/// Moves the camera by x, y, z from where it follows and turns it by pitch and yaw degrees.
	/// </summary>
	public void Offset(float x, float y, float z, float pitch, float yaw)
	{
		_offset += new Vector3(x, y, z);
		transform.eulerAngles += new Vector3(pitch, yaw, 0);
	}

	public void OnDestruction(Vector3 pos)
	{
		_focus = pos;
		_target = null;
	}

	public void ResetTarget()
	{
		_target = null;
	}
}
