using UnityEngine;

public class LowQualityRematerializer : MonoBehaviour
{
  public Material lowQualityMaterial;

  private void Awake()
  {
    OnQualityChanged();
    QualityManager.onQualityChanged += OnQualityChanged;
  }

  private void OnDestroy()
  {
    QualityManager.onQualityChanged -= OnQualityChanged;
  }

  private void OnQualityChanged()
  {
    // Swaps below Good quality. renderer.material gives this renderer its own copy, so the shared
    // material is untouched. Raising quality later keeps the low material.
    if (lowQualityMaterial == null || QualityManager.GetQuality() >= QualityLevel.Good)
      return;
    gameObject.renderer.material = lowQualityMaterial;
  }
}
