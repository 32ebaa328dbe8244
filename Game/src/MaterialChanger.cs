/*
 * On Awake, sets the material's color and, when a texture is assigned, its main texture.
 */
using UnityEngine;

public class MaterialChanger : MonoBehaviour 
{
	public Material material;
	public Color mainColor;
	public Texture texture;
	
	void Awake() 
	{
		material.color = mainColor;
		if(texture != null)
		{
			material.mainTexture = texture;
		}
	}
}
