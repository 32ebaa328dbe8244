using System.Linq;
using UnityEngine;
using Xunit;

public class GamePlayTests
{
	public GamePlayTests() => Fresh.Start();

	static ChunkWorldSpawner.ChunkBuildInfo Info(int width, int height) => new ChunkWorldSpawner.ChunkBuildInfo
	{
		chunkWidth = width, chunkHeight = height, tileSize = 1,
		cubesMaterial = new Material((Shader)null), floorsMaterial = new Material((Shader)null),
	};

	static WorldChunk NewChunk() => new GameObject("Chunk").AddComponent<WorldChunk>();

	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.001f, $"{expected} != {actual}");

	static Mesh MeshOf(WorldChunk chunk, string part) => chunk.transform.Find(part).GetComponent<MeshFilter>().mesh;

	static int[,] Grid(int rows, int cols, int value = 0)
	{
		var grid = new int[rows, cols];
		for (int r = 0; r < rows; r++)
			for (int c = 0; c < cols; c++) grid[r, c] = value;
		return grid;
	}

	[Fact]
	public void ChunkFromHeightsBuildsTilesFacesShadowsAndObjects()
	{
		var heights = Grid(3, 3);
		heights[0, 0] = 2; // the first row of the arrays is the last tile row
		var objects = Grid(3, 3);
		objects[2, 2] = -1; // first custom object, mirrored, on tile (2, 0)
		var custom = Host.Prefab("Crate").transform;
		var chunk = NewChunk();

		chunk.Build(Info(3, 3), heights, Grid(3, 3, 1), objects, new[] { custom });

		Assert.Equal(2, chunk.GetHeight(0, 2));
		Assert.Equal(0, chunk.GetHeight(0, 0));
		Assert.Equal(0, chunk.GetHeight(-1, 0));
		Assert.Null(chunk.GetTile(3, 0));
		Assert.True(chunk.isBuilt());

		// The raised tile: top, front (toward row 0), left (the chunk edge) and right faces; no back face.
		var cubes = MeshOf(chunk, "Cubes");
		Assert.Equal(16, cubes.vertices.Length);
		Assert.Equal(24, cubes.triangles.Length);
		Assert.Equal(16, cubes.colors.Length);
		Assert.Equal(2 * 1.005f, cubes.vertices.Max(v => v.y), 4);
		var obstacle = chunk.transform.Find("Cubes").gameObject;
		Assert.Equal("World", obstacle.tag);
		Assert.NotNull(obstacle.GetComponent<MeshCollider>());

		// Every flat tile gets one floor face; only the raised mesh collides.
		Assert.Equal(8 * 4, MeshOf(chunk, "Floors").vertices.Length);
		Assert.Null(chunk.transform.Find("Floors").GetComponent<MeshCollider>());

		// Corners touching a taller tile are shaded: beside it two of four, diagonal one, apart none.
		Assert.Equal(0.5f, chunk.GetShadowValue(0, 1));
		Assert.Equal(0.5f, chunk.GetShadowValue(1, 2));
		Assert.Equal(0.25f, chunk.GetShadowValue(1, 1));
		Assert.Equal(0f, chunk.GetShadowValue(2, 0));
		Assert.Equal(0f, chunk.GetShadowValue(0, 2));

		var crate = chunk.transform.Cast<Transform>().Single(t => t.name.StartsWith("Crate"));
		Assert.Equal(new Vector3(2.5f, 0, 0.5f), crate.localPosition);
		Assert.Equal(new Vector3(-1, 1, 1), crate.localScale);
	}

	[Fact]
	public void RandomChunksRiseToTheirHeightAndKeepALaneOpen()
	{
		var smoke = Host.Prefab("Smoke").transform;
		for (int height = 1; height <= 5; height++)
			for (int n = 0; n < 10; n++)
			{
				var chunk = NewChunk();
				chunk.Build(Info(8, 10), height, smoke);
				Assert.Equal(new Vector2(8, 10), chunk.GetSize());

				var lanes = Enumerable.Range(0, 8).Where(x => Enumerable.Range(0, 10).All(y => chunk.GetHeight(x, y) == 0)).ToList();
				Assert.NotEmpty(lanes);
				Assert.All(Enumerable.Range(0, 80), i => Assert.InRange(chunk.GetHeight(i % 8, i / 8), 0, height));

				// The peak (the scythe's end for height 1) keeps its height unless a lane was cut through it.
				Assert.True(chunk.GetHeight(4, height == 1 ? 9 : 8) == height || lanes.Contains(4));
				if (height == 1) Assert.Equal(7, lanes.Count);
			}
	}

	// A moving cube on a chunk, set up as the spawner does.
	static (DynamicCubeEntity, Transform) CubeOn(WorldChunk chunk)
	{
		var root = new GameObject("DynamicCube");
		var cube = new GameObject("Cube");
		var pivot = new GameObject("Pivot");
		cube.transform.parent = root.transform;
		pivot.transform.parent = root.transform;
		var destroyer = new GameObject("Destroyer").AddComponent<DynamicCubeDestroyer>();
		destroyer.gfx = new GameObject("Gfx");
		var entity = root.AddComponent<DynamicCubeEntity>();
		entity.cube = cube.transform;
		entity.rotatePoint = pivot.transform;
		entity.destroyer = destroyer;
		entity.SetSize(1);
		entity.SetChunk(chunk);
		entity.ResetMe();
		return (entity, cube.transform);
	}

	[Fact]
	public void DynamicCubeRollsOneTileOverAnEdgeAndNeverUpTwo()
	{
		var heights = new[,] { { 0, 1, 3 }, { 0, 0, 0 } };
		var chunk = NewChunk();
		chunk.Build(Info(3, 2), heights, Grid(2, 3), null, null);
		var (entity, cube) = CubeOn(chunk);
		Near(new Vector3(0.5f, 0.5f, 0.5f), cube.localPosition);

		// Level ground: a quarter turn over the right edge, about 0.72 s at 125 degrees a second.
		entity.Move(DynamicCubeEntity.DIRECTION.RIGHT, 0);
		Host.Run(1);
		Near(new Vector3(1.5f, 0.5f, 0.5f), cube.localPosition);
		Near(Vector3.right, cube.rotation * Vector3.up);
		Assert.Equal(new Vector3(1, 0, 0), entity._position);

		// One tile up (forward onto height 1) is a half turn over the raised edge.
		entity.Move(DynamicCubeEntity.DIRECTION.FORWARD, (int)chunk.GetHeight(1, 1));
		Host.Run(2);
		Near(new Vector3(1.5f, 1.5f, 1.5f), cube.localPosition);

		// Two up is refused; one down rolls.
		entity.Move(DynamicCubeEntity.DIRECTION.RIGHT, (int)chunk.GetHeight(2, 1));
		Host.Run(2);
		Near(new Vector3(1.5f, 1.5f, 1.5f), cube.localPosition);
		entity.Move(DynamicCubeEntity.DIRECTION.LEFT, 0);
		Host.Run(2);
		Near(new Vector3(0.5f, 0.5f, 1.5f), cube.localPosition);

		// On a chunk the spawner lays, a reset puts the cube on one of its tiles, the last ones too.
		var laid = NewChunk();
		laid.Build(Info(4, 4), 1, null);
		(entity, cube) = CubeOn(laid);
		float[] xs = Enumerable.Range(0, 300).Select(_ => { entity.ResetMe(); return cube.localPosition.x; }).ToArray();
		Assert.Contains(3.5f, xs);
		Assert.All(xs, x => Assert.InRange(x, 0.5f, 3.5f));
	}

	[Fact]
	public void BeatsOfTheMusicRollTheCubeOneTileAtATime()
	{
		// A one-tile-wide strip: the only move from row 0 is forward, and back from row 1.
		var chunk = NewChunk();
		chunk.Build(Info(1, 2), Grid(2, 1), Grid(2, 1), null, null);
		var (entity, cube) = CubeOn(chunk);
		var spawner = new GameObject("Spawner").AddComponent<ChunkWorldSpawner>();
		spawner.gameObject.SetActiveRecursively(false);
		int beats = 0;
		GameEventManager.onBeat += () => beats++;

		// The value falls from 1 to -1 over a bar of four beats: four bars and the next one's start.
		for (int frame = 0; frame <= 40; frame++) spawner.SetBeat(1 - frame % 10 / 5f);
		Assert.Equal(16, beats);

		var forward = new Vector3(0.5f, 0.5f, 1.5f);
		for (int frame = 0; frame < 600 && Vector3.Distance(forward, cube.localPosition) > 0.001f; frame++)
		{
			spawner.SetBeat(1 - frame % 20 / 10f);
			Host.Frame(1 / 30f);
			Assert.Equal(0.5f, cube.localPosition.x, 3);
		}
		Near(forward, cube.localPosition);
	}
}
