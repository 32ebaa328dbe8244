using UnityEngine;

public class LowQualityRematerializer : MonoBehaviour
{
  public Material lowQualityMaterial;

  private void Awake()
  {
    OnQualityChanged();
    QualityManager.onQualityChanged += new QualityManager.QualityChangedHandler(OnQualityChanged);
  }

  private void OnDestroy()
  {
    QualityManager.onQualityChanged -= new QualityManager.QualityChangedHandler(OnQualityChanged);
  }

  private void OnQualityChanged()
  {
    // Swaps below quality 3. renderer.material gives this renderer its own copy, so the shared
    // material is untouched. Raising quality later keeps the low material.
    if (!((Object) lowQualityMaterial != (Object) null) || (int) QualityManager.GetQuality() >= 3)
      return;
    gameObject.renderer.material = lowQualityMaterial;
  }
}
