using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays WorldChunks in a grid around the player: rowsAhead rows in front, one behind and
/// sideColumns on each side. Chunks that fall out are hidden and reused for new cells of their
/// kind. A kind (kept in chunk.id) is the built height plus 10 times the content.
/// </summary>
public class ChunkWorldSpawner : MonoBehaviour
{
	[System.Serializable]
	public class ChunkColors
	{
		public Color topAmbient;
		public Color light;
		public Color floorAmbient;
		public Color invertedShadow;
		public Color forwardAmbient;
		public Color leftAmbient;
	}

	[System.Serializable]
	public class ChunkBuildInfo
	{
		public int chunkWidth = 8;
		public int chunkHeight = 10;
		public float tileSize = 1;
		public Material cubesMaterial;
		public Material floorsMaterial;
		public ChunkColors colors = new ChunkColors();
	}

	public delegate void ChunkSpawnedHandler(WorldChunk chunk);
	public static event ChunkSpawnedHandler onChunkSpawned;

	private const int ORB = 1;
	private const int JUMP = 2;
	private const int BOOSTER = 3;
	private const int BUMPER = 4;
	private const int CUBE = 5;

	// Triangle chunks are height 4 and jump chunks height 5, with their pickup in a lane.
	private float _jumpChance = 0.05f;
	private float _orbChance = 0.15f;
	private float _cubeChance = 0.25f;
	private float _boosterChance = 0.1f;
	private float _bumperChance = 0.2f;

	public ChunkBuildInfo buildInfo = new ChunkBuildInfo();
	public int rowsAhead = 5;
	public int sideColumns = 1;

	public Transform ambientSmoke;
	public Transform orbPrefab;
	public Transform boosterPrefab;
	public Transform jumpPrefab;
	public Transform bumperPrefab;
	public Transform dynamicCubePrefab;

	private List<WorldChunk> _chunks = new List<WorldChunk>();
	private Transform _player;
	private VehicleEntity _vehicle;
	private float _ext;
	private Vector2 _chunkSize;
	private int _cellX;
	private int _cellZ = int.MinValue;
	private int _startRow;
	private int _beat;

	private float _density = 0.2f;
	private float _size = 0.4f;

	void Start()
	{
		WorldChunk.ResetHeightCounters();

		// The same pitch as WorldChunk.AddFace, so neighbouring chunks meet.
		_ext = buildInfo.tileSize + 0.005f;
		_chunkSize = new Vector2(buildInfo.chunkWidth * _ext, buildInfo.chunkHeight * _ext);

		_player = GameObject.FindGameObjectWithTag("Player").transform;
		_vehicle = _player.GetComponent<VehicleEntity>();
		_startRow = Mathf.FloorToInt(_player.position.z / _chunkSize.y);

		// Pickups are cloned from a copy of each kind that lies live under the world, so that what a ship
		// changes on every pickup at its start (the Hammer's wider reach) holds for those laid later too.
		orbPrefab = (Transform)Instantiate(orbPrefab);
		orbPrefab.position = Vector3.up * -1000;
		boosterPrefab = (Transform)Instantiate(boosterPrefab);
		boosterPrefab.position = Vector3.up * -1000;

		InternalStateManager manager = (InternalStateManager)GameObject.Find("InternalStateManager").GetComponent("InternalStateManager");
		foreach(InternalState state in manager.states)
		{
			GameInternalState game = state as GameInternalState;
			if(game != null)
			{
				game.SetWorldSpawner(this);
				game.SetPlayer(_player);
			}
		}
	}

	public void SetDifficulty(float density, float size)
	{
		_density = density;
		_size = size;
	}

	/// <summary>
	/// The value falls from 1 to -1 over a bar of four beats; each quarter is a beat.
	/// </summary>
	public void SetBeat(float value)
	{
		int beat = Mathf.FloorToInt((1 - value) * 2);
		if(beat != _beat)
		{
			_beat = beat;
			GameEventManager.Beat();
		}
	}

	void Update()
	{
		Vector3 p = _player.position;
		int x = Mathf.FloorToInt(p.x / _chunkSize.x + 0.5f);
		int z = Mathf.FloorToInt(p.z / _chunkSize.y);
		if(x != _cellX || z != _cellZ)
		{
			_cellX = x;
			_cellZ = z;
			UpdateChunks();
		}

		// The vehicle is shaded by the tile under it.
		foreach(WorldChunk chunk in _chunks)
		{
			Vector3 local = p - chunk.transform.position;
			int tx = Mathf.FloorToInt(local.x / _ext);
			int ty = Mathf.FloorToInt(local.z / _ext);
			if(chunk.isInWorld && tx >= 0 && tx < buildInfo.chunkWidth && ty >= 0 && ty < buildInfo.chunkHeight)
			{
				_vehicle.SetShadowValue(chunk.GetShadowValue(tx, ty));
				break;
			}
		}
	}

	private void UpdateChunks()
	{
		foreach(WorldChunk chunk in _chunks)
		{
			Vector3 cell = chunk.orgPosition;
			if(chunk.isInWorld && (Mathf.Abs(cell.x - _cellX) > sideColumns || cell.z < _cellZ - 1 || cell.z > _cellZ + rowsAhead))
			{
				chunk.Hide();
				chunk.isInWorld = false;
			}
		}

		for(int z = _cellZ - 1; z <= _cellZ + rowsAhead; z++)
		{
			for(int x = _cellX - sideColumns; x <= _cellX + sideColumns; x++)
			{
				if(!IsPlaced(x, z))
				{
					Place(x, z);
				}
			}
		}
	}

	private bool IsPlaced(int x, int z)
	{
		foreach(WorldChunk chunk in _chunks)
		{
			if(chunk.isInWorld && chunk.orgPosition == new Vector3(x, 0, z))
			{
				return true;
			}
		}
		return false;
	}

	private void Place(int x, int z)
	{
		// The rows where the player starts stay flat.
		int kind = z <= _startRow + 1 ? 0 : ChooseKind();

		WorldChunk chunk = null;
		foreach(WorldChunk c in _chunks)
		{
			if(!c.isInWorld && c.id == kind)
			{
				chunk = c;
				break;
			}
		}
		if(chunk == null)
		{
			chunk = Create(kind);
		}

		chunk.Reset();
		chunk.MoveTo(new Vector3((x - 0.5f) * _chunkSize.x, 0, z * _chunkSize.y));
		chunk.Show();
		chunk.LinkEntities();

		DynamicCubeEntity cube = chunk.GetComponentInChildren<DynamicCubeEntity>();
		if(cube != null)
		{
			cube.ResetMe();
		}

		chunk.isInWorld = true;
		chunk.orgPosition = new Vector3(x, 0, z);

		if(onChunkSpawned != null)
		{
			onChunkSpawned(chunk);
		}
	}

	/// <summary>
	/// density is the share of obstacle chunks among the plain ones, size raises their height
	/// from 1 towards 3.
	/// </summary>
	private int ChooseKind()
	{
		float r = Random.value;
		if(r < _jumpChance)
		{
			return 5 + 10 * JUMP;
		}
		if(r < _jumpChance + _orbChance)
		{
			return 4 + 10 * ORB;
		}
		if(Random.value < _density)
		{
			int height = 1 + Mathf.RoundToInt(Random.value * _size * 2);
			return height + (Random.value < _cubeChance ? 10 * CUBE : 0);
		}
		r = Random.value;
		if(r < _boosterChance && BoosterManager.Instance.enabledBoosterID != BoosterManager.BoosterID.None)
		{
			return 10 * BOOSTER;
		}
		if(r < _boosterChance + _bumperChance)
		{
			return 10 * BUMPER;
		}
		return 0;
	}

	private WorldChunk Create(int kind)
	{
		WorldChunk chunk = new GameObject("Chunk" + _chunks.Count).AddComponent<WorldChunk>();
		chunk.transform.parent = transform;
		chunk.id = kind;
		chunk.height = kind % 10;
		chunk.Build(buildInfo, chunk.height, ambientSmoke);

		int row = buildInfo.chunkHeight / 2;
		switch(kind / 10)
		{
			case ORB:
				chunk.worldObject = Add(orbPrefab, chunk, GetLane(chunk), row);
				chunk.worldObject.GetComponent<OrbEntity>().Setup();
				break;
			case JUMP:
				chunk.worldObject = Add(jumpPrefab, chunk, GetLane(chunk), row);
				break;
			case BOOSTER:
				BoosterEntity booster = Add(boosterPrefab, chunk, GetLane(chunk), row).GetComponent<BoosterEntity>();
				booster.id = BoosterManager.Instance.enabledBoosterID;
				booster.Setup();
				break;
			case BUMPER:
				Add(bumperPrefab, chunk, GetLane(chunk), row);
				break;
			case CUBE:
				DynamicCubeEntity cube = Add(dynamicCubePrefab, chunk, 0, 0).GetComponent<DynamicCubeEntity>();
				cube.transform.localPosition = Vector3.zero;
				cube.SetSize(buildInfo.tileSize);
				cube.SetChunk(chunk);
				break;
		}

		_chunks.Add(chunk);
		return chunk;
	}

	private Transform Add(Transform prefab, WorldChunk chunk, int x, int y)
	{
		Transform t = (Transform)Instantiate(prefab);
		t.parent = chunk.transform;
		t.localScale = Vector3.one * buildInfo.tileSize;
		t.localPosition = new Vector3(x + 0.5f, 0, y + 0.5f) * _ext;
		return t;
	}

	/// <summary>
	/// A random column with no raised tile (WorldChunk keeps at least one open).
	/// </summary>
	private int GetLane(WorldChunk chunk)
	{
		List<int> lanes = new List<int>();
		for(int x = 0; x < buildInfo.chunkWidth; x++)
		{
			bool open = true;
			for(int y = 0; y < buildInfo.chunkHeight; y++)
			{
				open &= chunk.GetHeight(x, y) == 0;
			}
			if(open)
			{
				lanes.Add(x);
			}
		}
		return lanes.Count > 0 ? lanes[Random.Range(0, lanes.Count)] : buildInfo.chunkWidth / 2;
	}
}
