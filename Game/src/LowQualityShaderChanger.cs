/*
 * Switches a material between high and low quality shaders as quality crosses Good, putting the
 * high quality shader back on destroy and on quit.
 */
using UnityEngine;

public class LowQualityShaderChanger : MonoBehaviour
{
  public Material material;
  public Shader hqShader;
  public Shader lqShader;

  private void Start()
  {
    OnQualityChanged();
    QualityManager.onQualityChanged += OnQualityChanged;
  }

  private void OnDestroy()
  {
    QualityManager.onQualityChanged -= OnQualityChanged;
    material.shader = hqShader;
  }

  private void OnQualityChanged()
  {
    if (QualityManager.GetQuality() < QualityLevel.Good)
    {
      material.shader = lqShader;
      // The low shader keeps the render queue the high quality shader would give.
      material.renderQueue = hqShader.renderQueue;
    }
    else
      material.shader = hqShader;
  }

  private void OnApplicationQuit()
  {
    material.shader = hqShader;
  }
}
