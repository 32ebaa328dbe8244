/*
 * Plays a sprite-sheet animation by stepping a tile index through a numTiles grid and setting the
 * material's texture scale and offset each frame. The offset returns to zero on disable, on
 * destroy and on quit.
 */
using UnityEngine;

public class UvAnim : MonoBehaviour
{
    // Material referens
    public Material material;

    // Antal tiles i X och Y axlerna
    public Vector2 numTiles;
   
    public float speed = 1.0f;
    public bool loop = true;
    public string passID = "_MainTex";
    public float blend = 1.0f;

    private int _tile;
    private float _timer;

    void Update()
    {
        float total = numTiles.x * numTiles.y;

        _timer += Time.deltaTime;
        
        // Advances at most one tile per frame because the timer restarts at zero; a speed of zero
        // never advances.
        if (_timer > (1.0f / speed))
        {
            _tile++;
            _timer = 0;
        }

        if (_tile >= total)
        {
            if (loop)
            {
                _tile = 0;
            }
            else
            {
                _tile = (int) total - 1;
            }
        }

        int u = Mathf.RoundToInt(_tile % numTiles.x);
        int v = Mathf.FloorToInt(_tile / numTiles.x);
        // Rows are flipped because texture offsets count from the bottom; e.g. a 4 by 2 grid at
        // tile 5 gives u 1, v 0 and offset (0.255, 0).
        v = Mathf.RoundToInt(numTiles.y) - 1 - v;
		
        material.SetTextureScale(passID, new Vector2(1.0f / numTiles.x, 1.0f / numTiles.y));

        Vector2 texScale = material.GetTextureScale(passID);
        material.SetTextureOffset(passID, new Vector2((texScale.x * u) + 0.005f, texScale.y * v));
    }

    public void Rewind()
    {
        _tile = 0;
    }

    void OnDisable()
    {
        Reset();
    }

    void OnDestroy()
    {
        Reset();
    }

    void OnApplicationQuit()
    {
        Reset();
    }

    void Reset()
    {
		material.SetTextureOffset(passID, new Vector2(0, 0));
	}
}
