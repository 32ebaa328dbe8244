/*
 * Builds one block of a tiled world as two meshes: a floor mesh of flat height-0 tiles and, when
 * the chunk has any height, a cube mesh of raised columns that also gets a collider. A chunk is
 * filled either from supplied height, texture and object grids, or from one target height that
 * BuildRandomized spreads out from a peak with random falloff before it carves a ramp, retextures
 * rows toward row 0 and may place one smoke object. Both paths run BuildBase first to create the
 * MeshData holders and end in BuildModel, which calls BuildTile for each tile; BuildTile stores
 * neighbour heights on the tile and AddFace appends quads whose corner colours darken where a
 * neighbour is taller. The _tiles grid, indexed [x, y], is the state every step shares, and a
 * static counter shared by all chunks decides when height-1 chunks grow a longer line of raised
 * tiles.
 */
using UnityEngine;
using System.Collections;

public class WorldChunk : MonoBehaviour {
	
	/// <summary>
	/// Collects vertices, triangle indices, uvs and colours in ArrayLists while faces are added,
	/// then copies them into one Unity mesh. Setup must run before anything is added, because it
	/// creates the lists.
	/// </summary>
	public class MeshData{
		public GameObject gameObject;
		public MeshRenderer meshRenderer;
		public Mesh mesh;
		
		public ArrayList vertices;
		public ArrayList triangles;
		public ArrayList uvs;
		public ArrayList colors;
		
		/// <summary>
		/// Creates a child GameObject under the parent with its own renderer, filter and a fresh
		/// Mesh that uses the given shared material.
		/// </summary>
		public void Setup(string id, Transform parent, Material material){
			
			this.gameObject = new GameObject(id);
			this.gameObject.transform.parent = parent; 
			this.meshRenderer = gameObject.AddComponent("MeshRenderer") as MeshRenderer;
			MeshFilter meshFilter = gameObject.AddComponent("MeshFilter") as MeshFilter;
			this.mesh = new Mesh();
			this.mesh.name = id;
			meshFilter.mesh = this.mesh;
			this.meshRenderer.sharedMaterial = material;
			
			this.vertices = new ArrayList();
			this.triangles = new ArrayList();
			this.uvs = new ArrayList();
			this.colors = new ArrayList();
		}
		
		public void Update(string layer, string tag, bool createCollision){
			
			// Each face adds four vertices, four colours, four uvs and six indices, so after these
			// loops the arrays keep matching lengths for the mesh.
			Vector3[] vertices = new Vector3[this.vertices.Count];
			for(var i = 0; i < this.vertices.Count; i++) {
				vertices[i] = (Vector3)this.vertices[i];
			}
			
			Vector2[] uvs = new Vector2[this.uvs.Count];
			for(var i = 0; i < this.uvs.Count;i++) {
				uvs[i] = (Vector2)this.uvs[i];
			}
			
			int[] triangles = new int[this.triangles.Count];
			for(var i = 0; i < this.triangles.Count; i++) {
				triangles[i] = (int)this.triangles[i];
			}
			
			Color[] colors = new Color[this.colors.Count];
			for(var i = 0; i < this.colors.Count; i++) {
				colors[i] = (Color)this.colors[i];
			}
			
			Debug.Log(string.Format("V {0}, C {1}, U {2}, T {3}", vertices.Length, colors.Length, uvs.Length, triangles.Length));
			
			// Vertices are assigned before triangles so that every index already points at an
			// existing vertex.
			this.mesh.vertices = vertices;
			this.mesh.colors = colors;
			this.mesh.uv = uvs;
			this.mesh.triangles = triangles;
			
			this.mesh.RecalculateBounds();
			
			this.mesh.Optimize();
			
			
			// Only the cube mesh asks for collision; it is placed on the named layer and tag, and
			// a MeshCollider is added that uses this same mesh.
			if(createCollision){
				gameObject.layer = LayerMask.NameToLayer(layer);
				gameObject.tag = tag;
				MeshCollider meshCollider = gameObject.AddComponent("MeshCollider") as MeshCollider;
				meshCollider.sharedMesh = this.mesh;	
			}
		}
		
	}
	
	/// <summary>
	/// One grid cell. height is counted in tile units, texture is a cell index in a 4x4 atlas, and
	/// shadowValue counts how many top-face corners were shaded (0 to 4). neighbours is filled by
	/// BuildTile.
	/// </summary>
	public class Tile {
		public int height;
		public int texture;
		public int x;
		public int y;
		public float shadowValue;
		public NeighboursHeights neighbours;
	}
	
	/// <summary>
	/// Heights of the eight cells around a tile. forward is y-1, backward is y+1, left is x-1 and
	/// right is x+1; cells outside the grid read as 0.
	/// </summary>
	public class NeighboursHeights {
		public float forward;
		public float backward;
		public float left;
		public float right;
		public float forwardLeft;
		public float forwardRight;
		public float backwardLeft;
		public float backwardRight;
	}
	
	public bool isInWorld = false;
	public int id = 0;
	public int height = 0;
	public Vector3 orgPosition = new Vector3(0,0,0);	
	
	/// <summary>
	/// Stays null when the chunk was built with height 0 or less, and BuildModel then skips the
	/// cube mesh.
	/// </summary>
	private MeshData _cubes;
	private MeshData _floors;
	/// <summary>
	/// Indexed [x, y] and filled by either Build overload before BuildModel reads it.
	/// </summary>
	private Tile[,] _tiles;
	private ChunkWorldSpawner.ChunkBuildInfo _info;
	private Entity entity;
	private bool _isBuilt = false;
	
	/// <summary>
	/// Passes the reset on to the entity given to Report and to the dynamic cube, when each of them
	/// is set.
	/// </summary>
	public void Reset() {
		if(entity != null) {
			entity.Reset();
		}
		if(_dynamicCube != null) {
			_dynamicCube.ResetMe();
		}
	}
	
	public void Report(Entity pEntity) {
		entity = pEntity;
	}
	/// <summary>
	/// Static, so one count is shared by every chunk; it counts chunks built with height 1 until
	/// ResetHeightCounters sets it back to zero.
	/// </summary>
	private static int _oneHeightCounter = 0;
	public static void ResetHeightCounters() {
		_oneHeightCounter = 0;
	}
	
	/// <summary>
	/// Turns the chunk and all of its children off together.
	/// </summary>
	public void Hide(){
		this.gameObject.SetActiveRecursively(false);	
	}
	
	public void Show(){
		this.gameObject.SetActiveRecursively(true);	
	}
	
	public void MoveTo(Vector3 pos){
		this.transform.position = pos;	
	}
	
	/// <summary>
	/// Build the specified info, heights, textures and objects.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	/// <param name='heights'>
	/// Heights.
	/// </param>
	/// <param name='textures'>
	/// Textures.
	/// </param>
	/// <param name='objects'>
	/// Objects.
	/// </param>
	public void Build(ChunkWorldSpawner.ChunkBuildInfo info, int[,] heights, int[,] textures, int[,] objects, Transform[] customObjects){
		
		// With no height grid, every tile is 0, so maxHeight is 0 and no cube mesh is created.
		if(heights == null) {
			heights = new int[info.chunkHeight, info.chunkWidth];	
		}
		
		// Rows run along the first dimension of the input grids and columns along the second;
		// textures and objects are read with the same shape.
		var rows = heights.GetLength(0);
		var cols = heights.GetLength(1);
		
		// The tallest input value only decides whether BuildBase creates a cube mesh. An empty
		// grid leaves it at -999, which also skips the cube mesh.
		var maxHeight = -999;
		for(var i = 0; i < rows; i++){
			for(var n = 0; n < cols; n++){
				maxHeight = Mathf.Max(maxHeight, heights[i,n]);
			}
		}
		
		this.BuildBase(info, maxHeight);
		
		// The tile grid is transposed to [x, y], with width = cols and height = rows.
		_tiles = new Tile[cols, rows];
		for(var i = 0; i < rows; i++){
			for(var n = 0; n < cols; n++){
				
				// Flips the rows: the last input row becomes tile row y = 0. With 8 rows, tile row
				// 0 reads input row 7.
				var j = (rows-1) - i;
				
				
					
				Tile tile = new Tile();
				tile.height = heights[j,n];
				// -1 asks for a random floor texture; RoundToInt over 0 to 4.4 gives 0 to 4.
				if(textures[j,n] == -1) {
					tile.texture = Mathf.RoundToInt(Random.Range(0, 4.4f));	
				}
				else {
					tile.texture = textures[j,n];
				}
				
				tile.x = n;
				tile.y = i;
				
				_tiles[n,i] = tile;
				
				
				if(objects != null){
					// An object value v places customObjects[|v| - 1], and a negative v mirrors it
					// along x. For example, -3 places customObjects[2] with x scale -tileSize; 0
					// places nothing.
					var sign = (int)Mathf.Sign(objects[j,n]);
					var id = Mathf.Abs(objects[j,n]);
					if(id > 0){
						id--;
						Transform customObject = (Transform)Object.Instantiate(customObjects[id]);
						customObject.parent = this.transform;
						customObject.localScale = new Vector3(info.tileSize*sign, info.tileSize, info.tileSize);
						// Centres the object on its tile: column n, row i becomes ((n + 0.5) *
						// tileSize, 0, (i + 0.5) * tileSize).
						customObject.localPosition = new Vector3(n * info.tileSize, 0, i * info.tileSize) + new Vector3(0.5f, 0, 0.5f) * info.tileSize; 
					}
				}
				
			}
		}
		
		
		this.BuildModel();
	}
	
	
	
	/// <summary>
	/// Build the specified info and height.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	public void Build(ChunkWorldSpawner.ChunkBuildInfo info, int height, Transform ambientSmoke){
		
		// Only this overload sets _size, so GetSize returns zero for chunks built from grids.
		_size = new Vector2(info.chunkWidth, info.chunkHeight);
		
		this.BuildBase(info, height);
		this.BuildRandomized(height, ambientSmoke);
	}
	
	private void BuildBase(ChunkWorldSpawner.ChunkBuildInfo info, int height){
		
		_info = info;
		
		// The cube mesh exists only for a positive height; the floor mesh is always made.
		if(height > 0){
			_cubes = new MeshData();
			_cubes.Setup("Cubes", this.gameObject.transform, info.cubesMaterial);
		}
		
		_floors = new MeshData();
		_floors.Setup("Floors", this.gameObject.transform, info.floorsMaterial);
	}
	
	private void BuildRandomized(int height, Transform ambientSmoke){
		
		// Every tile starts at height 0 with a random texture from 0 to 3 (RoundToInt over 0 to
		// 3.4).
		_tiles = new Tile[_info.chunkWidth, _info.chunkHeight];
		
		for(var x = 0; x < _info.chunkWidth; x++){
			for(var y = 0; y < _info.chunkHeight; y++){
				
				Tile tile = new Tile();
				tile.texture = Mathf.RoundToInt(Random.Range(0, 3.4f));
				tile.x = x;
				tile.y = y;
				_tiles[x,y] = tile;
			}	
		}
		
		if(height > 1) {
			// Sets the peak at the middle column, about four fifths of the way up. For a 5x10
			// chunk this is x = 2, y = 8. The first line call below leaves the peak's own tile
			// alone; then rows spread outward on both sides.
			int startX = Mathf.RoundToInt(_info.chunkWidth / 2);
			int startY = Mathf.RoundToInt(_info.chunkHeight / 1.25f);
			
			_tiles[startX, startY].height = height;
			
			//adjust neighbours over the line
			
			AdjustNeighboursLine(startY, _info.chunkWidth, _info.chunkHeight, false);
			
			// Rows past the grid edge are clamped inside AdjustNeighbours, so the edge rows can be
			// reworked more than once and are lowered again from their new neighbours.
			for(var i = 1; i < Mathf.RoundToInt(_info.chunkHeight - 1); i++) {
				AdjustNeighboursLine(startY + i, _info.chunkWidth, _info.chunkHeight, true);
				AdjustNeighboursLine(startY - i, _info.chunkWidth, _info.chunkHeight, true);
			}
			
		}
		else if(height == 1) {
		// create the scythe
			int startX = Mathf.RoundToInt(_info.chunkWidth / 2);
			// A height-1 chunk raises only the tile in the middle of the last row.
			int startY = Mathf.RoundToInt(_info.chunkHeight - 1);
			
			_tiles[startX, startY].height = height;
			
			_oneHeightCounter ++;
			
			// From the fourth such chunk on, a line of raised tiles runs from the last row toward
			// row 0. Squaring the random value favours short lines: with chunkHeight 10 and value
			// 0.8, 0.64 * 6 + 3 = 6.84 rounds to 7 tiles, rows 9 down to 3. The longest is
			// chunkHeight - 1 tiles.
			if(_oneHeightCounter > 3) {
				var ranFactor = Random.value;
				var ranLength = ranFactor*ranFactor * (_info.chunkHeight - 4) + 3;
				for(var j = 0; j < Mathf.RoundToInt(ranLength); j++) {
					_tiles[startX, startY - j].height = height;
				}
			}
		}
		
		// If fewer than two columns are fully empty, one or two columns near the middle (width 2
		// in 80% of cases, shifted by -1, 0 or 1) are flattened to 0 to make a passable lane.
		if(this.GetNumLanes() < 2){
			//BUILD RAMP
			var position = Mathf.RoundToInt(_info.chunkWidth / 2) + Mathf.RoundToInt(Random.Range(-1.4f, 1.4f));
			var value = Random.value;
			var width = 1;
			if(value < 0.8f){
				width = 2; 	
			}
			for(var i = position; i < position+width; i++){
				for(var j = 0; j < _info.chunkHeight; j++){
					// Columns past the right edge are clamped onto the last column.
					var a = Mathf.Min(i, _tiles.GetLength(0) - 1);
					var b = Mathf.Min(j, _tiles.GetLength(1) - 1);
					_tiles[a,b].height = 0;
				}
			}
		}
		
		/** Create bridges**/
		
		for(var i = 0; i < _info.chunkWidth; i++){
			
			Tile max = null;
			var firstRaisedRow = 0;
			
			// max keeps the last tallest tile in the column. firstRaisedRow is the first raised row after
			// row 0, and stays 0 when nothing past row 0 is raised.
			for(var j = 0; j < _info.chunkHeight; j++){
				
				if(max == null){
					max = this.GetTile(i,j);
				}else{
					var tile = this.GetTile(i,j);
					if(tile.height >= max.height){
						max = tile;	
					}
					
					if(firstRaisedRow == 0 && tile.height > 0){
						firstRaisedRow = j;	
					}
				}
				
			}
			
			// max is the last tallest tile in column i, so max.x equals i.
			if(max.height >= 1){
			
				var side = max.height + 6;
				
				// Textures rows from firstRaisedRow toward row 0 for height+6 tiles. With side 7, factor 1
				// gives texture 7 and factor 1/7 gives 5, so values stay within 5 to 7. Rows below
				// 0 are skipped.
				for(var i_side = 0; i_side < side; i_side++){
					var tile = GetTile(max.x, firstRaisedRow - i_side);
					if(tile != null){
						var factor = 1 - (float)i_side / (float)side;
						tile.texture = 4 + Mathf.CeilToInt(3 * factor);
					}
					
				}
				
			}
		}
		
		this.BuildModel();
		
		//BUILD SMALL SMOKE CLOUD IF THERE IS WHITE SPACE
		var ranValue = Random.value;
		// 40% of chunks with height 2 or 3 try up to 20 random tiles. The first tile of height 1
		// with an empty tile behind it (y + 1) gets one smoke object, and the loop stops there.
		// This runs after BuildModel because tile.neighbours is only set by BuildTile.
		if(ranValue < 0.4f && height > 1 && height <= 3){
			
			for(var p = 0; p < 20; p++){
				var a = Mathf.FloorToInt(Random.Range(0, (_info.chunkWidth - 1) + 0.4f));
				var b = Mathf.FloorToInt(Random.Range(0, (_info.chunkHeight - 1) + 0.4f));
				var tile = GetTile(a, b);
				if(tile.height == 1 && tile.neighbours.backward == 0){
					
					Transform smoke = (Transform)Object.Instantiate(ambientSmoke);
					smoke.parent = this.gameObject.transform;
					smoke.localScale = Vector3.one * _info.tileSize;
					smoke.localPosition = new Vector3(a * _info.tileSize, 0, b * _info.tileSize);
					var mirrorSmoke = 0;
					
					// The smoke is mirrored toward the open side: -1 when the left and back-left
					// cells are empty, otherwise 1 when the right and back-right cells are empty,
					// and otherwise a random side.
					if(tile.neighbours.left == 0 && tile.neighbours.backwardLeft == 0){
						mirrorSmoke = -1;		
					}
					else if(tile.neighbours.right == 0 && tile.neighbours.backwardRight == 0){
						mirrorSmoke = 1;			
					}else{
						var v = Random.value;
						if(v < 0.5f){
							mirrorSmoke = 1;
						}else{
							mirrorSmoke = -1;	
						}
						
					}
					
					smoke.localScale = new Vector3(smoke.localScale.x * mirrorSmoke, smoke.localScale.y, smoke.localScale.z);
					
					break;
				}	
			}
			
		}
	}
	
	/// <summary>
	/// Every tile is offered to both meshes; BuildTile decides which faces each mesh gets. The
	/// meshes are uploaded only after all tiles are added, and _isBuilt is set last.
	/// </summary>
	private void BuildModel(){
		
		var startX = 0;
		var endX = _tiles.GetLength(0);
		var startY = 0;
		var endY = _tiles.GetLength(1);
		
		
		for(var x = startX; x < endX; x++){
			for(var y = startY; y < endY; y++){
				
				var tile = _tiles[x,y];
				
				if(_floors != null){
					this.BuildTile(_floors, tile, true);
				}
				
				if(_cubes != null){
					this.BuildTile(_cubes, tile, false);
				}
			}
		}
		
		
		if(_floors != null){
			_floors.Update("Floor", "Untagged", false);
		}
		
		if(_cubes != null){
			 _cubes.Update("Obstacle", "World", true);
		}
		
		_isBuilt = true;
	}
	
	/// <summary>
	/// Sends this chunk to every component on the chunk and its descendants that has a ReportEntity
	/// method; components without one are skipped without an error.
	/// </summary>
	public void LinkEntities() {
		this.gameObject.transform.BroadcastMessage("ReportEntity", this, SendMessageOptions.DontRequireReceiver);
	}
	
	
	
	/// <summary>
	/// Gets the number lanes.
	/// </summary>
	/// <returns>
	/// The number lanes.
	/// </returns>
	private int GetNumLanes() {
		// Counts columns in which every tile has height 0.
		int count = 0;
		for(var i = 0; i < _info.chunkWidth; i++) {
			var emptyCount = 0;
			for(var j = 0; j < _info.chunkHeight; j++) {
				if(_tiles[i,j].height == 0) {
					emptyCount ++;
				}
			}
			if(emptyCount == _info.chunkHeight) {
				count ++;	
			}
			
		}
		
		return count;
	}
	
	/// <summary>
	/// Adjusts the neighbours line.
	/// </summary>
	/// <param name='yPos'>
	/// Y position.
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	/// <param name='adjustCenter'>
	/// Adjust center.
	/// </param>
	private void AdjustNeighboursLine(int yPos, int width, int height, bool adjustCenter) {
		// Works along row yPos from the middle outward: centerX ± 1, ± 2 and so on up to ± (width
		// - 2). Indices past the edge are clamped. For width 5, the pairs are (3,1), (4,0) and
		// (4,0) again.
		int centerX = Mathf.RoundToInt(width / 2);
		if(adjustCenter) {
			AdjustNeighbours(centerX, yPos, width, height);
		}
		
		for(var i = 1; i < Mathf.RoundToInt(width - 1); i++) {
			AdjustNeighbours(centerX + i, yPos, width, height);
			AdjustNeighbours(centerX - i, yPos, width, height);
		}
	}
	
	/// <summary>
	/// Adjusts the neighbours.
	/// </summary>
	/// <param name='px'>
	/// Px.
	/// </param>
	/// <param name='py'>
	/// Py.
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	private void AdjustNeighbours(int px, int py, int width, int height) {
		
		// Clamping folds out-of-range calls onto the edge cells, so they are not skipped.
		px = Mathf.Clamp(px, 0, width-1);
		py = Mathf.Clamp(py, 0, height-1);
		
		// Neighbours outside the grid count as height 0.
		var h1 = 0;
		if(px-1 >= 0) {
			h1 = _tiles[px-1, py].height;	
		}
		
		var h2 = 0;
		if(px+1 < width) {
			h2 = _tiles[px+1, py].height;	
		}
		
		var h3 = 0;
		if(py-1 >= 0) {
			h3 = _tiles[px, py-1].height;	
		}
		
		var h4 = 0;
		if(py+1 < height) {
			h4 = _tiles[px, py+1].height;
		}

		// The new height comes from the tallest of the four direct neighbours: one less in 80% of
		// cases, the same in 10% and two less in 10%, never below 0. Neighbours 3, 1, 0 and 2 give
		// 2, 3 or 1.
		var max = Mathf.Max(new int[4]{h1, h2, h3, h4});
	
		var h = 0;
		var p = Random.value;
		if(p < 0.8) {
			h = Mathf.Max(0, max - 1);
		}		
		else if(p < 0.9) {
			h = max;
		}
		else {
			h = Mathf.Max(0, max - 2);
		}
		
		
		_tiles[px,py].height = h;
	}
	
	/// <summary>
	/// Builds the tile.
	/// </summary>
	/// <param name='tile'>
	/// Tile.
	/// </param>
	/// <param name='floor'>
	/// Floor.
	/// </param>
	public void BuildTile(MeshData data, Tile tile, bool floor){
		
		// The sampled heights are stored on the tile, where AddFace and the smoke placement read
		// them.
		var n = new NeighboursHeights();
		
		n.forward = this.GetHeight(tile.x, tile.y - 1);
		n.backward = this.GetHeight(tile.x, tile.y + 1);
		n.left = this.GetHeight(tile.x - 1, tile.y);
		n.right = this.GetHeight(tile.x + 1, tile.y);
		n.forwardLeft = this.GetHeight(tile.x - 1, tile.y - 1);
		n.forwardRight = this.GetHeight(tile.x + 1, tile.y - 1);
		n.backwardLeft = this.GetHeight(tile.x - 1, tile.y + 1);
		n.backwardRight = this.GetHeight(tile.x + 1, tile.y + 1);
		
		tile.neighbours = n;
		
		// The floor mesh gets only the top of height-0 tiles. The cube mesh gets top, forward,
		// left and right faces of raised tiles; backward (+y) faces are not built.
		if(floor && tile.height == 0){
			
			this.AddFace(data, "up", tile, n);
			
		}
		
		if(!floor && tile.height > 0){
			
			this.AddFace(data, "up", tile, n);
			this.AddFace(data, "forward", tile, n);
			this.AddFace(data, "left", tile, n);
			this.AddFace(data, "right", tile, n);
			
		}
		
	}
	
	/// <summary>
	/// Adds the face.
	/// </summary>
	/// <param name='data'>
	/// Data.
	/// </param>
	/// <param name='dir'>
	/// Dir.
	/// </param>
	/// <param name='tile'>
	/// Tile.
	/// </param>
	public void AddFace (MeshData data, string dir, Tile tile, NeighboursHeights n){
			
		// ext sets the world size of one tile unit for positions and heights alike, so
		// neighbouring quads share edges exactly.
		var ext = this._info.tileSize + 0.005f;
		var pos = new Vector3(tile.x * ext, 0, tile.y * ext);
		var height = 0;
		var startVertices = data.vertices.Count;
		var texture = tile.texture;
		var subHeight = 0;
		
		var noConcave = false;
		
		
		if(dir == "up"){
			
			// Tops of raised tiles use atlas cells 12 to 15, and floor tops keep the tile's own
			// texture.
			if(tile.height > 0) {
				texture = RanFaceTexture();
				texture += 12;
			}
			
			// vertices (1, 3, 2)
			data.vertices.Add(pos + new Vector3(0,tile.height,0) * ext);
			data.vertices.Add(pos + new Vector3(0,tile.height,1) * ext);
			data.vertices.Add(pos + new Vector3(1,tile.height,1) * ext);
			data.vertices.Add(pos + new Vector3(1,tile.height,0) * ext);
			
			
			// Floor tops get no light term, so unshaded floor corners show the floor ambient
			// colour alone.
			var ambientColor = this._info.colors.topAmbient;
			var lightValue = this._info.colors.light;
			if(tile.height == 0) {
				ambientColor = this._info.colors.floorAmbient;
				lightValue = new Color(0,0,0,1);
			}
			
			// The corners are checked in vertex order: (0,0) against forward, forwardLeft and
			// left, then (0,1), (1,1) and (1,0) against the cells around each. A corner is shaded
			// when any of its three cells is taller, and each shaded corner adds one to
			// shadowValue.
			if(GetColorValue(tile.height, n.forward, n.forwardLeft, n.left) > 0) {
				data.colors.Add(ambientColor - this._info.colors.invertedShadow);
				tile.shadowValue ++;
			}
			else {
				data.colors.Add(ambientColor + lightValue);
			}
			
			if(GetColorValue(tile.height, n.left, n.backwardLeft, n.backward) > 0) {
				data.colors.Add(ambientColor - this._info.colors.invertedShadow);
				tile.shadowValue ++;
			}
			else {
				data.colors.Add(ambientColor + lightValue);
			}
			
			if(GetColorValue(tile.height, n.backward, n.backwardRight, n.right) > 0) {
				data.colors.Add(ambientColor - this._info.colors.invertedShadow);
				tile.shadowValue ++;
			}
			else {
				data.colors.Add(ambientColor + lightValue);
			}	
			
			if(GetColorValue(tile.height, n.right, n.forwardRight, n.forward) > 0) {
				data.colors.Add(ambientColor - this._info.colors.invertedShadow);
				tile.shadowValue ++;
			}
			else {
				data.colors.Add(ambientColor + lightValue);
			}	
				
			
			// A taller diagonal at corner 0 or corner 2 switches the quad to the other diagonal
			// split.
			if(n.forwardLeft > tile.height || n.backwardRight > tile.height) {
				noConcave = true;	
			}
		}
		
		
		if(dir == "forward"){
			
			texture = RanFaceTexture();
			texture += 8;
			
			// The forward face fills only the part above the cell at y - 1, from its height up to
			// this tile's height. In row 0 it reaches the ground. If that cell is as tall or
			// taller, height is 0 or less and no face is added.
			var previous = this.GetTile(tile.x, tile.y - 1);
			if(previous != null){
				height = tile.height - previous.height;
				subHeight = previous.height;
			}else{
				height = tile.height;
			}
			
			if(height > 0){
				
				
				// vertices (1 3 4)
				
				data.vertices.Add(pos + new Vector3(0,subHeight,0) * ext); //1
				data.vertices.Add(pos + new Vector3(0,tile.height,0) * ext); //2
				data.vertices.Add(pos + new Vector3(1,tile.height,0) * ext); //3
				data.vertices.Add(pos + new Vector3(1,subHeight,0) * ext); //4
				
				
				
				// Bottom corners are always shaded. A top corner is lit unless the diagonal cell
				// beside it is at least as tall as this tile.
				data.colors.Add(_info.colors.forwardAmbient - _info.colors.invertedShadow);
				
				if(n.forwardLeft >= tile.height) {
					data.colors.Add(_info.colors.forwardAmbient - _info.colors.invertedShadow);
				}
				else {
					data.colors.Add(_info.colors.forwardAmbient + _info.colors.light);
				}
				
				if(n.forwardRight >= tile.height) {
					data.colors.Add(_info.colors.forwardAmbient - _info.colors.invertedShadow);
				}
				else {
					data.colors.Add(_info.colors.forwardAmbient + _info.colors.light);
				}
				
				data.colors.Add(_info.colors.forwardAmbient - _info.colors.invertedShadow);	
				
				
				if(n.forwardLeft > tile.height) {
					noConcave = true;	
				}
				
				
			}
		}
		
		
		if(dir == "left"){
			
			texture = RanFaceTexture();
			texture += 8;
			
			// Works like the forward face, but against the cell at x - 1.
			var previous = this.GetTile(tile.x - 1, tile.y);
			if(previous != null){
				height = tile.height - previous.height;
				subHeight = previous.height;
			}else{
				height = tile.height;
			}
			
			if(height > 0){
				
				// vertices 
				data.vertices.Add(pos + new Vector3(0,subHeight,1) * ext); //1
				data.vertices.Add(pos + new Vector3(0,tile.height,1) * ext); //2
				data.vertices.Add(pos + new Vector3(0,tile.height,0) * ext); //3
				data.vertices.Add(pos + new Vector3(0,subHeight,0) * ext); //4
				
				
				data.colors.Add(_info.colors.leftAmbient - _info.colors.invertedShadow);
				
				// If both diagonal checks shade the face, the second one sets noConcave back to
				// false, so the default split is used.
				if(n.backwardLeft >= tile.height || (n.backward > tile.height && n.backwardLeft >= tile.height)) {
					data.colors.Add(_info.colors.leftAmbient - _info.colors.invertedShadow);
					noConcave = true;	
				}
				else {
					data.colors.Add(_info.colors.leftAmbient + _info.colors.light);
				}
				
				if(n.forwardLeft >= tile.height || (n.forward > tile.height && n.forwardLeft >= tile.height)) {
					data.colors.Add(_info.colors.leftAmbient - _info.colors.invertedShadow);
					noConcave = false;	
				}
				else {
					data.colors.Add(_info.colors.leftAmbient + _info.colors.light);
				}
				
				data.colors.Add(_info.colors.leftAmbient - _info.colors.invertedShadow);
				
				
			}
		}
		
		if(dir == "right"){
			
			texture = RanFaceTexture();
			texture += 8;
			
			// Works like the forward face, against the cell at x + 1, and uses the same ambient
			// colour as the left face.
			var previous = this.GetTile(tile.x + 1, tile.y);
			if(previous != null){
				height = tile.height - previous.height;
				subHeight = previous.height;
			}else{
				height = tile.height;
			}
			
			if(height > 0){
				
				// vertices 
				data.vertices.Add(pos + new Vector3(1,subHeight,0) * ext);
				data.vertices.Add(pos + new Vector3(1,tile.height,0) * ext);
				data.vertices.Add(pos + new Vector3(1,tile.height,1) * ext);
				data.vertices.Add(pos + new Vector3(1,subHeight,1) * ext);
				
				
				data.colors.Add(_info.colors.leftAmbient - _info.colors.invertedShadow);
				
				if(n.forwardRight >= tile.height) {
					data.colors.Add(_info.colors.leftAmbient - _info.colors.invertedShadow);
					noConcave = true;	
				}
				else {
					data.colors.Add(_info.colors.leftAmbient + _info.colors.light);
				}
				
				if(n.backwardRight >= tile.height) {
					data.colors.Add(_info.colors.leftAmbient - _info.colors.invertedShadow);
					noConcave = false;	
				}
				else {
					data.colors.Add(_info.colors.leftAmbient + _info.colors.light);
				}
				
				data.colors.Add(_info.colors.leftAmbient - _info.colors.invertedShadow);
				
			}
		}
			
		
		
		// Faces that added no vertices get no triangles or uvs, which keeps every list in step.
		if(startVertices != data.vertices.Count){
			
			// The default split uses the 0–2 diagonal; noConcave uses the 1–3 diagonal, which
			// changes how the corner colours blend across the quad.
			if(!noConcave) {
				// triangles
				data.triangles.Add(startVertices);
				data.triangles.Add(startVertices + 1);
				data.triangles.Add(startVertices + 2);
			
				data.triangles.Add(startVertices);
				data.triangles.Add(startVertices + 2);
				data.triangles.Add(startVertices + 3);
			}
			else {
				// triangles
				data.triangles.Add(startVertices);
				data.triangles.Add(startVertices + 1);
				data.triangles.Add(startVertices + 3);
			
				data.triangles.Add(startVertices + 3);
				data.triangles.Add(startVertices + 1);
				data.triangles.Add(startVertices + 2);
			}
		
		
			// Picks a cell in a 4x4 atlas: column = texture % 4, row = texture / 4, each cell 0.25
			// wide. Texture 13 gives column 1, row 3, starting at (0.25, 0.75).
			var tileMod = texture % 4;
			var tileRow = Mathf.FloorToInt(texture / 4);
			float sizeTile =0.25f;
			
			float uvTX = tileMod * sizeTile;
			float uvTY = tileRow * sizeTile;
			
			
			// Side faces taller than one unit stretch their bottom uv edge down by 0.25 per extra
			// unit. With height 3 and texture 9, v runs from 0.01 up to 0.74. Top faces keep
			// height 0, so they get no stretch.
			float offsetSub = Mathf.Max(0, (height-1)) * sizeTile;
			
			float offsetGap = 0.01f;
			
			// The 0.01 inset keeps samples away from the neighbouring atlas cells.
			data.uvs.Add(new Vector2(uvTX + offsetGap, uvTY + offsetGap - offsetSub));
			data.uvs.Add(new Vector2(uvTX + offsetGap, uvTY + sizeTile - offsetGap));
			data.uvs.Add(new Vector2(uvTX + sizeTile - offsetGap, uvTY + sizeTile - offsetGap));
			data.uvs.Add(new Vector2(uvTX + sizeTile - offsetGap, uvTY + offsetGap - offsetSub));
			
		}
	}
	
	/// <summary>
	/// Returns 0 with probability 0.55, 1 with 0.2, 2 with 0.15 and 3 with 0.1.
	/// </summary>
	private int RanFaceTexture(){
		var value = Random.value;
		if(value < 0.55f) {
			return 0;
		}
		if(value < 0.75f) {
			return 1;
		}
		if(value < 0.9f) {
			return 2;
		}
		return 3;
	}
	
	/// <summary>
	/// Gets the tile.
	/// </summary>
	/// <returns>
	/// The tile.
	/// </returns>
	/// <param name='px'>
	/// Px.
	/// </param>
	/// <param name='py'>
	/// Py.
	/// </param>
	public Tile GetTile(int px, int py) {
		// Returns null for any coordinate outside the grid; callers use this to skip cells or to
		// treat them as ground.
		var w = _tiles.GetLength(0);
		
		var h = _tiles.GetLength(1);
		
		if(px < 0 || px > (w - 1)){
			return null;
		}
		
		if(py < 0 || py > (h - 1)) {
			return null;
		}
		
		return _tiles[px,py];
	}
	
	/// <summary>
	/// Gets the height.
	/// </summary>
	/// <returns>
	/// The height.
	/// </returns>
	/// <param name='px'>
	/// Px.
	/// </param>
	/// <param name='py'>
	/// Py.
	/// </param>
	public float GetHeight(int px, int py) {
		// Cells outside the grid give height 0, so the chunk's border acts as open ground.
		Tile tile = this.GetTile(px, py);
		if(tile == null){
			return 0;	
		}
		return tile.height;
	}
	
	private DynamicCubeEntity _dynamicCube;
	
	private Vector2 _size;
	/// <summary>
	/// Zero unless the height-based Build overload ran.
	/// </summary>
	public Vector2 GetSize() {
		return _size;
	}
	
	/// <summary>
	/// Determines whether is built.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is built; otherwise, <c>false</c>.
	/// </returns>
	public bool isBuilt() {
		return _isBuilt;
	}
	
	public Transform worldObject;
	
	
	/// <summary>
	/// The fraction of the tile's top corners that were shaded, from 0 to 1; 3 shaded corners give
	/// 0.75. The coordinates are not bounds-checked.
	/// </summary>
	public float GetShadowValue(int x, int y) {
		return _tiles[x,y].shadowValue / 4f;
	}
	
	/// <summary>
	/// Adds up how far each of the three neighbours rises above h1 and caps the sum at 1. With h1 =
	/// 1 and neighbours 2, 0 and 3, the sum is 1 + 0 + 2 = 3, so the result is 1. It is 0 only when
	/// no neighbour is taller.
	/// </summary>
	private float GetColorValue(float h1, float h2, float h3, float h4) {
		
		float ext = 1f;
		
		float value = h1;
		
		float sum2 = Mathf.Max(h2,h1);
		float sum3 = Mathf.Max(h3,h1);
		float sum4 = Mathf.Max(h4,h1);
		float sum = sum2-value + sum3-value + sum4-value;
		
		return Mathf.Min(ext, sum / ext);
		
	}
}
