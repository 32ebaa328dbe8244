/*
 * Deactivates gfx recursively when quality is at or below disableInOrLowerThen, checked at Start
 * and on every quality change event.
 */
using UnityEngine;

public class DisableInLowQuality : MonoBehaviour
{
  public GameObject gfx;
  public QualityLevel disableInOrLowerThen = QualityLevel.Good;

  private void Start()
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
    if (gfx == null || QualityManager.GetQuality() > disableInOrLowerThen)
      return;
    // Raising quality later never reactivates it.
    gfx.SetActiveRecursively(false);
  }
}
