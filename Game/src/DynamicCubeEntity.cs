/*
 * Moves a cube over a WorldChunk grid by tipping it over an edge. On each beat it picks a random
 * neighbouring tile, Move works out the end pose at once, and Update rolls the cube there at 125
 * degrees a second and snaps onto it. _position, the cell index, is re-read from the cube's
 * position every frame. SetChunk must run before ResetMe or any beat, since both read _chunk.
 */
using UnityEngine;

public class DynamicCubeEntity : MonoBehaviour
{
	public enum DIRECTION
	{
		LEFT,
		RIGHT,
		FORWARD,
		BACKWARD
	}

	public Transform cube;
	public Transform rotatePoint;

	public DynamicCubeDestroyer destroyer;
	private int _currentHeight;

	private bool _rotate;
	private Vector3 _rotateVector = Vector3.zero;
	private Vector3 _targetPos = Vector3.zero;
	private Quaternion _targetRot = Quaternion.identity;
	
	public Vector3 _position = Vector3.zero;
	public AudioClip move;
	public AudioClip place;

	private float _size = 1.0f;

	private WorldChunk _chunk;

    private void OnEnable ()
    {
        GameEventManager.onBeat += OnBeat;
    }

    private void OnDisable()
    {
        GameEventManager.onBeat -= OnBeat;
    }

    private void OnBeat()
    {
        int dir = Random.Range(0, 4);

        WorldChunk.Tile tile = null;

        switch (dir)
        {
            case 0:
                tile = _chunk.GetTile((int)_position.x - 1, (int)_position.z);
                // A null tile means no move on this beat.
                if (tile != null)
                {
                    Move(DIRECTION.LEFT, tile.height);
                }
                break;
            case 1:
                tile = _chunk.GetTile((int)_position.x + 1, (int)_position.z);
                if (tile != null)
                {
                    Move(DIRECTION.RIGHT, tile.height);
                }
                break;
            case 2:
                tile = _chunk.GetTile((int)_position.x, (int)_position.z + 1);
                if (tile != null)
                {
                    Move(DIRECTION.FORWARD, tile.height);
                }
                break;
            case 3:
                tile = _chunk.GetTile((int)_position.x, (int)_position.z - 1);
                if (tile != null)
                {
                    Move(DIRECTION.BACKWARD, tile.height);
                }
                break;
            default:

                break;
        }
    }

	void Update()
	{
		UpdatePosition();

		if (_rotate)
		{
			float delta = Time.deltaTime * 125f;

			// Snapping once less than one frame's turn is left avoids overshoot and the drift that
			// repeated small rotations add.
			if (Quaternion.Angle(cube.rotation, _targetRot) < delta)
			{
				AudioManager.Instance.Play(gameObject.GetInstanceID() + "_click" + Random.value, place, this.cube.transform);

				cube.localPosition = _targetPos;
				cube.rotation = _targetRot;
				_rotate = false;
			}
			else
			{
				cube.RotateAround(rotatePoint.position, _rotateVector, delta);
			}
		}
	}

	void UpdatePosition()
	{
		// With _size 1, a centre at (3.5, 2.5, 4.5) maps to cell (3, 2, 4).
		float px = Mathf.Round((cube.localPosition.x - _size / 2.0f) / _size);
		float py = Mathf.Round((cube.localPosition.y - _size / 2.0f) / _size);
		float pz = Mathf.Round((cube.localPosition.z - _size / 2.0f) / _size);

		_position = new Vector3(px, py, pz);
	}

	public void Move(DIRECTION dir, int height)
	{
		// A request during a roll is dropped, not queued; so is a step of more than one level.
		if (_rotate)
		{
			return;
		}

		int dHeight = Mathf.Abs(height - _currentHeight);

		if (dHeight > 1)
		{
			return;
		}

		// Level moves turn 90 degrees; a step up or down turns 180 so the cube flips over the edge
		// onto the new level.
		float angle = 90;

		if (height > _currentHeight)
		{
			// Lifts the pivot to the top edge for a step up; UpdatePosition overwrites _position
			// next frame, so this only shapes the pivot.
			_position += Vector3.up;
			angle = 180;
		}

		if (height < _currentHeight)
		{
			angle = 180;
		}

		_currentHeight = height;

		Vector3 p = cube.localPosition;
		Quaternion r = cube.rotation;

		switch (dir)
		{
			case DIRECTION.LEFT:
				_rotateVector = Vector3.forward;
				rotatePoint.localPosition = _position * _size;
				_rotate = true;
				break;
			// The pivot sits on the bottom edge on the side of travel: from cell (2, 0, 3) it is
			// (3, 0, 3), and 90 degrees carries the centre from (2.5, 0.5, 3.5) to (3.5, 0.5,
			// 3.5).
			case DIRECTION.RIGHT:
				_rotateVector = -Vector3.forward;
				rotatePoint.localPosition = _position * _size + Vector3.right * _size;
				_rotate = true;
				break;
			case DIRECTION.FORWARD:
				_rotateVector = Vector3.right;
				rotatePoint.localPosition = _position * _size + Vector3.forward * _size;
				_rotate = true;
				break;
			case DIRECTION.BACKWARD:
				_rotateVector = Vector3.left;
				rotatePoint.localPosition = _position * _size;
				_rotate = true;
				break;
		}

		// Does the whole turn now to record the end pose, then restores the start so Update can
		// animate toward it.
		cube.RotateAround(rotatePoint.position, _rotateVector, angle);

		_targetPos = cube.localPosition;
		_targetRot = cube.rotation;

		cube.localPosition = p;
		cube.rotation = r;
	}

	public void SetSize(float newSize)
	{
		// _size stays 1 whatever is passed; the object's scale carries the size, so the cell maths
		// stays in unit steps.
		_size = 1;
		transform.localScale = Vector3.one * newSize;
	}

	public void SetChunk(WorldChunk newChunk)
	{
		_chunk = newChunk;
	}

	public void ResetMe()
	{
		_rotate = false;

		// The whole-number Random.Range leaves out its maximum, so x stays below the chunk size.
		int x = Random.Range(0, (int)_chunk.GetSize().x);
		int z = Random.Range(0, (int)_chunk.GetSize().y);

		_currentHeight = (int)_chunk.GetHeight(x, z);

		cube.localPosition = new Vector3(x, _currentHeight, z);
		cube.localPosition+= Vector3.one * (_size / 2);

		rotatePoint.localPosition = cube.localPosition;

		cube.rotation = Quaternion.identity;

		destroyer.Reset();
	}
}
