/*
 * Describes one ship or booster that unlocks at a triangle threshold, and works out whether it is
 * locked. It checks purchase records, a persistent flag keyed "progress_" plus id, and the
 * progress between startTriangles and triangles. ProgressManager fills startTriangles from the
 * next lower threshold before GetProgress is read.
 */
using UnityEngine;
using Beltalix;
using Beltalix.uFuga;

[System.Serializable]
public class ProgressItem
{
	public string id;
	public BoosterManager.BoosterID booster;
	public int triangles;
	
	/// <summary>
	/// Not serialized, so it starts at 0 and is set only by ProgressManager.UpdateItems.
	/// </summary>
	[System.NonSerialized]
	public int startTriangles;
	
	public Texture2D image;
	
	private MeshRenderer _meshRenderer;
	
	public void Init()
	{
		if(booster != BoosterManager.BoosterID.None)
		{
		}
		else
		{
			// Ship progress flags start as false; a flag already stored is kept.
			Storage.persistent.Set("progress_" + id, false, false);
		}
	}
	
	private GameObject Build(GameObject container)
	{
		GameObject go = new GameObject(id);
		go.transform.parent = container.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = container.layer;
		
		_meshRenderer = (MeshRenderer)go.AddComponent(typeof(MeshRenderer));
		// Reading material back from the renderer gives this renderer its own material instance,
		// so assigning the image below does not change the shared template material.
		_meshRenderer.material = ProgressManager.GetItemMaterial();
		_meshRenderer.material.mainTexture = image;
		
		MeshFilter mf = (MeshFilter)go.AddComponent(typeof(MeshFilter));
		Mesh mesh = new Mesh();
		
		float scale = 0.01f;
		float x = 128 * scale;
		float y = 128 *scale;
		
		mesh.vertices = new Vector3[]{
			new Vector3(-x, -y),
			new Vector3(-x, y),
			new Vector3(x, y),
			new Vector3(x, -y)
		};
		
		// Two triangles, (top-right, bottom-right, bottom-left) and (top-left, top-right,
		// bottom-left), cover the 2.56-unit quad; the UVs below match each corner in the same
		// vertex order.
		mesh.triangles = new int[]{2,3,0,1,2,0};
		
		mesh.uv = new Vector2[]{
			new Vector2(0,0),
			new Vector2(0,1),
			new Vector2(1,1),
			new Vector2(1,0)
		};

		mf.mesh = mesh;
		
		
		
		return go;
	}
	
	public GameObject GetGameObject(GameObject container)
	{
		return Build(container);
	}
	
	public void Unlock()
	{
		if(booster != BoosterManager.BoosterID.None)
		{
			uDebug.Info("Unlocked booster: " + id);
		}
		else
		{
			uDebug.Info("Unlocked ship: " + id);
		}
		Storage.persistent.Set("progress_" + id, true);
	}
	
	public bool IsLocked()
	{
		// A purchase wins first, then full progress; otherwise the stored flag that Unlock sets
		// decides.
		if(HasBeenPurchased() == true)
		{
			return false;
		}
		
		if(GetProgress() == 1)
		{
			return false;
		}
		
		return !Storage.persistent.GetBool("progress_" + id);
	}
	
	public bool HasBeenPurchased()
	{
		if(PurchaseManager.Instance.HasPurchased(id) == true ||
			Storage.purchases.GetBool("own_" + id) == true ||
			Storage.settings.GetBool("own_" + id) == true)
		{
			return true;
		}
		
		if(booster != BoosterManager.BoosterID.None)
		{
			return BoosterStoreManager.HasUnlocked();
		}
		
		return false;
	}
	
	public string GetPrice()
	{
		if(PurchaseManager.Instance.IsAvailable)
		{
			return PurchaseManager.Instance.GetPurchaseItem(id).price;
		}
		return string.Empty;
	}
	
	public float GetProgress()
	{
		float startValue = this.startTriangles;
		float endValue = this.triangles;
		float value = Mathf.Min(endValue, ProgressManager.Get());
		// Example: with startTriangles 11, triangles 20 and progress 15, this gives 1 -
		// (20-15)/(20-11) = 0.44; progress at or past 20 gives 1.
		float progress = 1.0f - ((endValue - value) / (endValue - startValue));
		
		if(startValue == 0 || endValue == 0)
			return 1.0f;
		
		return Mathf.Clamp01(progress);
	}
}
