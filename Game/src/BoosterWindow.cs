/*
 * Plays a short booster animation. Startup runs a coroutine that reads the booster stock before
 * and after ExpendStock and shows the first count. It then swaps to the second count, scales
 * everything out, fades the dark backdrop and deactivates the window.
 */
using UnityEngine;
using System.Collections;

using Beltalix;

public class BoosterWindow : MonoBehaviour
{
	public Transform blackFade;
	public SpriteText header;
	public BoosterNumber boosterNumber;

	void Awake()
	{
		// Alpha 0.85 leaves the scene dimly visible; the closing ColorTo fades from this to alpha
		// 0.
		blackFade.renderer.material.color = new Color(0.0f, 0, 0, 0.85f);
	}

	public void Startup()
	{
		StartCoroutine("BoosterStart");
	}

	IEnumerator BoosterStart()
	{
		int boostersBeforeGame = BoosterStoreManager.Instance.stock;

		BoosterStoreManager.Instance.ExpendStock();

		int boostersAfterGame = BoosterStoreManager.Instance.stock;

		boosterNumber.Show(boostersBeforeGame);
		header.Text = LanguageManager.Instance.GetText("deployingBoosters").ToUpper();

		// Both start at zero scale so the easeOutBack tweens pop them in; the number overshoots to
		// 1.5 rather than 1.
		header.transform.localScale = Vector3.zero;
		boosterNumber.transform.localScale = Vector3.zero;

		iTween.ScaleTo(header.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.2f,
			"easetype", "easeOutBack",
			"islocal", true));

		iTween.ScaleTo(boosterNumber.gameObject, iTween.Hash(
			"scale", Vector3.one* 1.5f,
			"time", 0.2f,
			"easetype", "easeOutBack",
			"islocal", true));

		yield return new WaitForSeconds(1.1f);

		boosterNumber.Show(boostersAfterGame);

		yield return new WaitForSeconds(1.1f);

		iTween.ScaleTo(header.gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", 0.2f,
			"easetype", "easeInBack",
			"islocal", true));

		iTween.ScaleTo(boosterNumber.gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", 0.2f,
			"easetype", "easeInBack",
			"islocal", true));

		iTween.ColorTo(blackFade.gameObject, iTween.Hash(
			"color", new Color(0, 0, 0, 0),
			"time", 0.3f));

		// The 0.4 s wait outlasts the 0.2 s scale-out and 0.3 s fade, so both finish before the
		// window goes inactive.
		yield return new WaitForSeconds(0.4f);

		gameObject.SetActiveRecursively(false);
	}
}
