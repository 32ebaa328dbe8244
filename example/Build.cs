// Helpers the scene builders share: objects, texts, buttons, cameras and blank placeholder art.
using UnityEngine;

public static partial class Scenes
{
	// Blank placeholders for the art the project does not hold.
	public static readonly Shader BlankShader = new Shader("Blank");
	public static Texture2D BlankTexture() => new Texture2D(4, 4);
	public static Material BlankMaterial() => new Material(BlankShader);
	public static AudioClip Clip(string name, float length = 1f) => new AudioClip(name, length);

	public static GameObject Obj(string name, Transform parent = null, Vector3 position = default)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.layer = parent.gameObject.layer;
		}
		go.transform.localPosition = position;
		return go;
	}

	public static T Obj<T>(string name, Transform parent = null, Vector3 position = default) where T : Component
	{
		return Obj(name, parent, position).AddComponent<T>();
	}

	// An object that is drawn: a renderer with its own blank material.
	public static GameObject Drawn(string name, Transform parent = null, Vector3 position = default)
	{
		GameObject go = Obj(name, parent, position);
		go.AddComponent<MeshRenderer>().material = BlankMaterial();
		go.AddComponent<MeshFilter>();
		return go;
	}

	public static SpriteText Text(string name, Transform parent, Vector3 position, string text = "")
	{
		SpriteText t = Obj<SpriteText>(name, parent, position);
		t.text = text;
		return t;
	}

	public static T Button<T>(string name, Transform parent, Vector3 position, string text = "") where T : UIButton
	{
		T b = Obj<T>(name, parent, position);
		b.text = text;
		return b;
	}

	// A menu window's button: a UILanravexButton with its WindowButton.
	public static WindowButton WindowButton(string name, Transform parent, Vector3 position)
	{
		UILanravexButton b = Button<UILanravexButton>(name, parent, position);
		return b.gameObject.AddComponent<WindowButton>();
	}

	public static Camera Cam(string name, Vector3 position, bool orthographic, float size, float depth, string tag = null)
	{
		Camera cam = Obj<Camera>(name, null, position);
		cam.orthographic = orthographic;
		cam.orthographicSize = size;
		cam.fieldOfView = orthographic ? cam.fieldOfView : size;
		cam.depth = depth;
		if (tag != null) cam.gameObject.tag = tag;
		return cam;
	}

	// A box the touch rays of a dragger or wheel hit, on the given layer.
	public static BoxCollider TouchArea(string name, Transform parent, Vector3 position, Vector3 size, string layer)
	{
		BoxCollider box = Obj<BoxCollider>(name, parent, position);
		box.size = size;
		box.gameObject.layer = LayerMask.NameToLayer(layer);
		return box;
	}

	public static LayerMask Mask(params string[] layers)
	{
		LayerMask mask = 0;
		foreach (string layer in layers) mask = mask | (1 << LayerMask.NameToLayer(layer));
		return mask;
	}
}
