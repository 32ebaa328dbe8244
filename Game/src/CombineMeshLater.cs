/*
 * On the first LateUpdate, adds a CombineChildren component through a coroutine; the flag keeps
 * this to once.
 */
using System.Collections;
using UnityEngine;

public class CombineMeshLater : MonoBehaviour
{
  private bool _hasCombined;

  private void LateUpdate()
  {
    if (_hasCombined)
      return;
    StartCoroutine("Combine");
    _hasCombined = true;
  }

  private IEnumerator Combine()
  {
    gameObject.AddComponent("CombineChildren");
    yield return 0;
  }
}
