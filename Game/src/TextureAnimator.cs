/*
 * Scrolls the texture property named by id at speed units per second. The offset accumulates each
 * frame and is never wrapped.
 */
using UnityEngine;
 
public class TextureAnimator : MonoBehaviour 
{
	public Material thematerial;
	public Vector2 speed;
	public string id = "_MainTex";

	private Vector2 _offset;
 
	void	Update () 
	{
		_offset = new Vector2(_offset.x + speed.x  * Time.deltaTime, _offset.y+ speed.y  * Time.deltaTime);
		thematerial.SetTextureOffset(id, _offset);
	}
}
