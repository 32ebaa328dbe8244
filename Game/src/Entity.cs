/*
 * Base for scene objects that can be put back where they started. Awake records the transform,
 * then Init calls Reset to restore it, and Update and FixedUpdate forward to overridable hooks.
 */
using UnityEngine;

public class Entity : MonoBehaviour
{
	private Vector3 _originalPosition;
	private Quaternion _originalRotation;
	private Vector3 _originalScale;

	void Awake()
	{
		UpdateOriginalTransforms();
		Init();
	}

	public virtual void Init()
	{
		Reset();
	}

	public virtual void Reset()
	{
		transform.position = _originalPosition;
		transform.rotation = _originalRotation;
		transform.localScale = _originalScale;
	}

	public void ReportEntity(WorldChunk chunk)
	{
		chunk.Report(this);
	}

	void Update()
	{
		InternalUpdate();
	}

	public virtual void InternalUpdate()
	{
	}

	void FixedUpdate()
	{
		InternalFixedUpdate();
	}

	public virtual void InternalFixedUpdate()
	{
	}

	/// <summary>
	/// Call again after moving an entity so that later Resets return it to the new pose.
	/// </summary>
	public virtual void UpdateOriginalTransforms()
	{
		_originalPosition = transform.position;
		_originalRotation = transform.rotation;
		_originalScale = transform.localScale;
	}
}
