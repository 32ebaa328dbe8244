using UnityEngine;
using System.Collections;
using Beltalix;
using Beltalix.uFuga;

/// <summary>
/// After a game with triangles: shows how many it added, fills the bar toward the next unlock from
/// where the player last saw it, unlocks what was reached and gives numBoostersEvery boosters for
/// every moreBoostersEvery triangles passed, then goes on to "Gameover".
/// </summary>
public class ProgressInternalState : InternalState {
	
	public SpriteText addedText;
	public SpriteText nextText;
	public SpriteText boostersText;
	public Transform progressBar;
	public float showTime = 3f;
	
	private ProgressItem _next;
	
	public override IEnumerator TweenIn(float time) {
		float last = ProgressManager.GetLast();
		float now = ProgressManager.Get();
		ProgressManager.UpdateAllProgression();
		
		addedText.Text = LanguageManager.Instance.GetText("progressAdded", Storage.temporary.GetInt("LastAddedProgress")).ToUpper();
		
		int every = ProgressManager.GetMoreBoostersEvery();
		int boosters = ((int)now / every - (int)last / every) * ProgressManager.GetNumBoostersEvery();
		boostersText.gameObject.SetActiveRecursively(boosters > 0);
		if(boosters > 0) {
			BoosterStoreManager.Instance.AddToStock(boosters);
			boostersText.Text = LanguageManager.Instance.GetText("progressBoosters", boosters).ToUpper();
		}
		
		_next = ProgressManager.GetItemFromProgression(now, false);
		if(_next == null) {
			nextText.Text = LanguageManager.Instance.GetText("progressAllUnlocked").ToUpper();
			progressBar.localScale = Vector3.one;
		} else {
			nextText.Text = LanguageManager.Instance.GetText("progressNext", _next.triangles - Mathf.FloorToInt(now)).ToUpper();
			SetBar(last);
			iTween.ValueTo(gameObject, iTween.Hash("from", last, "to", now, "time", 1f, "onupdate", "SetBar"));
		}
		
		CompleteTweenedIn();
		yield return new WaitForSeconds(showTime);
		_manager.GotoInternalState("Gameover");
	}
	
	private void SetBar(float triangles) {
		float fill = (triangles - _next.startTriangles) / (_next.triangles - _next.startTriangles);
		progressBar.localScale = new Vector3(Mathf.Clamp01(fill), 1, 1);
	}
	
	/// <summary>
	/// Completes a frame later: the manager picks the next state only after starting this.
	/// </summary>
	public override IEnumerator TweenOut(float time) {
		yield return 0;
		CompleteTweenedOut();
	}
}
