/*
 * Keeps a nine-piece window frame the right size while this object's scale changes. Each frame,
 * Update compares the local scale with the last one seen and calls UpdateScale only when it
 * differs. UpdateScale applies the inverse scale to the container so the pieces are not stretched
 * by this object's scale. It then stretches the edge and center pieces and moves the right and
 * bottom pieces out to the new size. Awake must run first, because it caches the pieces' original
 * local positions, and the layout is computed from those.
 */
using UnityEngine;
using System.Collections.Generic;

public class NineSliceWindow : MonoBehaviour
{
	public Transform container;
	public Transform upperLeft, upper, upperRight;
	public Transform left, center, right;
	public Transform lowerLeft, lower, lowerRight;
	/// <summary>
	/// Holds each piece's local position from its first lookup, and later lookups return that
	/// cached value even after the piece has moved.
	/// </summary>
	private Dictionary<Transform, Vector3> _orgPositions;
	private Vector3 _oldScale = Vector3.one;
	private float totalWidth = 2.5f;
	private float totalHeight = 2.5f;

	// Use this for initialization
	void Awake()
	{
		// Every piece goes through GetOrgPosition here, so the cache holds the layout as placed
		// before any rescale; assigning the result back leaves each position unchanged.
		_orgPositions = new Dictionary<Transform, Vector3>();

		upperLeft.transform.localPosition = GetOrgPosition(upperLeft);
		upper.transform.localPosition = GetOrgPosition(upper);
		upperRight.transform.localPosition = GetOrgPosition(upperRight);
		left.transform.localPosition = GetOrgPosition(left);
		center.transform.localPosition = GetOrgPosition(center);
		right.transform.localPosition = GetOrgPosition(right);
		lowerLeft.transform.localPosition = GetOrgPosition(lowerLeft);
		lower.transform.localPosition = GetOrgPosition(lower);
		lowerRight.transform.localPosition = GetOrgPosition(lowerRight);
	}

	// Update is called once per frame
	void Update()
	{
		// _oldScale starts at Vector3.one, so an object that starts at scale one is not laid out
		// until its scale first changes.
		if (transform.localScale != _oldScale)
		{
			UpdateScale();
			_oldScale = transform.localScale;
		}
	}

	private void UpdateScale()
	{
		// Dividing by the scale gives the inverse, so container scale times this scale is one on
		// each axis.
		float containerScaleX = 1f / transform.localScale.x;
		float containerScaleY = 1f / transform.localScale.y;
		float containerScaleZ = 1f / transform.localScale.z;

		container.localScale = new Vector3(containerScaleX, containerScaleY, containerScaleZ);

		// Worked example: with localScale.x = 2, nWidth = 2.5 * 2 = 5, and uWidth = (5 - 2) / 0.5
		// = 6; at scale 1, nWidth = 2.5 and uWidth = 1.
		float nWidth = totalWidth * transform.localScale.x;
		float nHeight = totalHeight * transform.localScale.y;

		float uWidth = (nWidth - 2) / 0.5f;
		float vHeight = (nHeight - 2) / 0.5f;

		upper.localScale = new Vector3(uWidth, 1, 1);

		upperRight.localPosition = new Vector3(nWidth - 1, GetOrgPosition(upperRight).y, GetOrgPosition(upperRight).z);

		// The negative x scale mirrors the left edge piece horizontally.
		left.localScale = new Vector3(-1, vHeight, 1);

		center.localScale = new Vector3(uWidth, vHeight, 1);

		right.localScale = new Vector3(1, vHeight, 1);
		// Takes x and z from upperRight's new position; y is upperRight's cached y plus right's
		// cached y.
		right.localPosition = upperRight.localPosition + new Vector3(0, GetOrgPosition(right).y, 0);

		// Bottom pieces move down as height grows: at localScale.y = 2, nHeight = 5, so y = -4.
		lowerLeft.localPosition = new Vector3(GetOrgPosition(lowerLeft).x, -nHeight + 1, GetOrgPosition(lowerLeft).z);

		lower.localPosition = new Vector3(GetOrgPosition(lower).x, -nHeight + 1, GetOrgPosition(lower).z);
		// The negative y scale mirrors the bottom edge piece vertically.
		lower.localScale = new Vector3(uWidth, -1, 1);

		lowerRight.localPosition = new Vector3(nWidth - 1, -nHeight + 1, GetOrgPosition(lowerRight).z);
	}

	/// <summary>
	/// Adds tr to the cache on first call, storing its current local position.
	/// </summary>
	private Vector3 GetOrgPosition(Transform tr)
	{
		if (!_orgPositions.ContainsKey(tr))
		{
			_orgPositions.Add(tr, tr.localPosition);
		}

		return _orgPositions[tr];
	}
}
