/*
 * Builds a textured quad in screen space for the splash at Awake. A texture whose size equals the
 * screen resolution fills the whole screen. Otherwise, the first texture is scaled to the screen
 * height with its width capped at 768 pixels, and the quad is centred horizontally.
 */
using UnityEngine;

public class SplashPlane : MonoBehaviour {
	public Shader shader;
	public Texture2D[] textures;
	MeshRenderer _meshRenderer;
	Mesh _mesh;
	
	void Awake () {
		_meshRenderer = (MeshRenderer)gameObject.AddComponent ("MeshRenderer");
		MeshFilter meshFilter = (MeshFilter)gameObject.AddComponent ("MeshFilter");
		_meshRenderer.material = new Material (shader);

		float width = Screen.width;
		float height = Screen.height;
		float offset = 0;
		bool hasChosenHardcoded = false;
		// Every texture is checked, so when several match, the last one wins.
		foreach (Texture2D tex in textures) {
			if (tex.width == Screen.width && tex.height == Screen.height) {
				_meshRenderer.material.mainTexture = tex;
				hasChosenHardcoded = true;
			}
		}

		if (!hasChosenHardcoded) {
			_meshRenderer.material.mainTexture = textures[0];
			// Resize textures if they don't natcht aspect ratio (4:3) by showing more background
			float localScale = (float)Screen.height / (float)_meshRenderer.material.mainTexture.height;
			width = Mathf.Min ( (float)_meshRenderer.material.mainTexture.width, 768f) * localScale;
			offset = -(width - Screen.width) / 2f; // Moved the landscapes to left
		}
		
		Vector3 topLeft = Camera.main.ScreenToWorldPoint (new Vector3 (offset, 0, 0) );
		Vector3 topRight = Camera.main.ScreenToWorldPoint (new Vector3 (offset, height, 0) );
		Vector3 bottomRight = Camera.main.ScreenToWorldPoint (new Vector3 (offset + width, height, 0) );
		Vector3 bottomLeft = Camera.main.ScreenToWorldPoint (new Vector3 (offset + width, 0, 0) );

		Vector3[] vertices = new Vector3[4];
		vertices [0] = topLeft;
		vertices [1] = topRight;
		vertices [2] = bottomRight;
		vertices [3] = bottomLeft;
		
		// Triangles 0-1-2 and 0-2-3 cover the quad; the uv corners follow the same vertex order,
		// so the texture spans it once.
		int[] triangles = new int[6];                      
		triangles [0] = 0;
		triangles [1] = 1;
		triangles [2] = 2;
		triangles [3] = 0;
		triangles [4] = 2;
		triangles [5] = 3;
		
		Vector2[] uv = new Vector2[4];
		uv [0] = new Vector2 (0, 0);
		uv [1] = new Vector2 (0, 1);
		uv [2] = new Vector2 (1, 1);
		uv [3] = new Vector2 (1, 0);
		
		_mesh = new Mesh ();
		_mesh.name = "Splash";
		
		_mesh.vertices = vertices;
		_mesh.triangles = triangles;
		_mesh.uv = uv;
		
		meshFilter.mesh = _mesh;
	}
}
