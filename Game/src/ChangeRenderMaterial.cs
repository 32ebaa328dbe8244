/*
 * Offsets a material's render queue from ChangeRenderQueue.baseQueue, applying it in Awake and
 * again whenever change differs from the last applied value.
 */
using UnityEngine;

public class ChangeRenderMaterial : MonoBehaviour
{
  public Material materialToChange;
  public int change;
  private int _oldChange;

  private void Awake()
  {
    if (change != 0)
      UpdateRenderQueue();
  }

  private void UpdateRenderQueue()
  {
    if (materialToChange == null)
      return;
    // With baseQueue 3000 and change 5, the queue becomes 3005.
    materialToChange.renderQueue = ChangeRenderQueue.baseQueue + change;
    _oldChange = change;
  }

  private void Update()
  {
    if (change == _oldChange)
      return;
    UpdateRenderQueue();
  }
}
