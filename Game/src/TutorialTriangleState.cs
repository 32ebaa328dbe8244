/*
 * Runs a tutorial step that reveals a ship, a triangle and an arrow one after another with iTween,
 * then shows localized text, and hides them in reverse order on exit. TweenIn also starts a five
 * second timer that sends the state manager to the Tutorial state. Each piece starts side-on or
 * offset and eases back to rest, with each wait matching the 0.3 second tween.
 */
using System.Collections;
using Beltalix;
using UnityEngine;

public class TutorialTriangleState : InternalState
{
  public TutorialInterface tutorialInterface;
  public Transform triangle;
  public Transform arrow;
  public Transform ship;

  public override IEnumerator TweenIn(float time)
  {
    // The timer counts from the start of TweenIn, not from its completion.
    StartCoroutine("NextTimer");
    // Everything is hidden first, so each piece appears only when its own tween begins.
    ship.gameObject.SetActiveRecursively(false);
    triangle.gameObject.SetActiveRecursively(false);
    arrow.gameObject.SetActiveRecursively(false);
    yield return new WaitForSeconds(0.2f);
    ship.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
    ship.gameObject.SetActiveRecursively(true);
    iTween.RotateTo(ship.gameObject, iTween.Hash("y", 0, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
    yield return new WaitForSeconds(0.3f);
    triangle.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);
    triangle.gameObject.SetActiveRecursively(true);
    iTween.RotateTo(triangle.gameObject, iTween.Hash("y", 0, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
    yield return new WaitForSeconds(0.3f);
    arrow.gameObject.SetActiveRecursively(true);
    GetOriginalPositionFor(arrow.transform);
    // The arrow starts 1.5 units lower, then the next line tweens it back to the position
    // GetOriginalPositionFor returns.
    arrow.transform.localPosition = arrow.transform.localPosition + (Vector3.up * -1.5f);
    iTween.MoveTo(arrow.gameObject, iTween.Hash("position", GetOriginalPositionFor(arrow.transform).position, "time", 0.3f, "easeType", "easeOutBack", "isLocal", true));
    yield return new WaitForSeconds(0.3f);
    tutorialInterface.ShowText(LanguageManager.Instance.GetText("tutorialTriangle"));
    CompleteTweenedIn();
  }

  public override IEnumerator TweenOut(float time)
  {
    // Exit mirrors entry: the arrow rises 1.5 units above that position, then the triangle and the
    // ship turn side-on before each is hidden.
    iTween.MoveTo(arrow.gameObject, iTween.Hash("position", (GetOriginalPositionFor(arrow.transform).position + (Vector3.up * 1.5f)), "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
    yield return new WaitForSeconds(0.3f);
    arrow.gameObject.SetActiveRecursively(false);
    iTween.RotateTo(triangle.gameObject, iTween.Hash("y", -90, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
    yield return new WaitForSeconds(0.3f);
    triangle.gameObject.SetActiveRecursively(false);
    iTween.RotateTo(ship.gameObject, iTween.Hash("y", 90, "time", 0.3f, "easeType", "easeInBack", "isLocal", true));
    yield return new WaitForSeconds(0.3f);
    ship.gameObject.SetActiveRecursively(false);
    tutorialInterface.HideText();
    yield return new WaitForSeconds(0.3f);
    CompleteTweenedOut();
  }

  private IEnumerator NextTimer()
  {
    yield return new WaitForSeconds(5f);
    GotoNext();
  }

  private void GotoNext()
  {
    _manager.GotoInternalState("Tutorial");
  }
}
