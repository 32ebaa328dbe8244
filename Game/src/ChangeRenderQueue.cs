/*
 * In Awake, sets the target object's shared material render queue to baseQueue plus change; the
 * target defaults to this object.
 */
using UnityEngine;

public class ChangeRenderQueue : MonoBehaviour
{
  public static int baseQueue = 3000;
  public GameObject objectToChange;
  public int change;

  private void Awake()
  {
    if (objectToChange == null)
      objectToChange = gameObject;
    if (change == 0 || objectToChange == null)
      return;
    objectToChange.renderer.sharedMaterial.renderQueue = baseQueue + change;
  }
}
