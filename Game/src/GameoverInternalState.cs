/*
 * Runs the gameover screen. Init localizes the header and builds four stacked buttons, each bound
 * to a handler in this class by a method-name string. TweenIn fades in the backdrop, centers the
 * final score, stores and plays a high score when one is set, submits the score, lays out one row
 * per session stat, sets the drag bounds and logs a rounded score metric. Update blinks the record
 * tag and resizes the drag target while the player drags. Restart first checks booster stock and
 * may route through the purchase popup, whose handlers unsubscribe themselves before restarting.
 */
using UnityEngine;
using Beltalix.uFuga;
using System.Collections;
using System.Collections.Generic;
using Beltalix;


//Popup that is displayed on gameover screen.
public class GameoverInternalState : InternalState
{

	public GameObject blackFade;
	public Transform window;
	public Transform score;
	public Transform statsContainer;
	public Transform statsPostPrefab;
	public Transform dragTarget;
	public Popup waitPopup;
	public SpriteText gameoverHeader;
	public UIButton btnRestart;
	public UIButton btnQuit;
	public UIButton btnFacebookShare;
	public UIButton btnLeaderboard;
	public SpriteText prevScore;
	public SpriteText scoreRecord;
	public SpriteText scoreText;
	public SpriteText scoreValue;
	public BuyBoostersPopup buyBoostersPopup;
	public AudioClip[] highscoreSounds;

	private float _recordBlinkTimer;
	private bool _isScoreRecord;
	private bool _blink;
	private IOSDragger _dragger;

	// Use this for initialization
	public override void Init()
	{
		gameoverHeader.Text = LanguageManager.Instance.GetText("gameoverSubtitle").ToUpper();
		scoreRecord.Text = LanguageManager.Instance.GetText("scoreRecord").ToUpper();

		// The first argument is stored on the button as a string, so it must match a handler name
		// below exactly; renaming a handler means updating its string here.
		AddButton("OnRestart", LanguageManager.Instance.GetText("btnRestart").ToUpper());
		AddButton("OnQuit", LanguageManager.Instance.GetText("btnQuit").ToUpper());
		AddButton("OnFacebookShare", LanguageManager.Instance.GetText("btnShare").ToUpper());
		AddButton("OnLeaderboard", LanguageManager.Instance.GetText("btnLeaderboard").ToUpper());

		base.Init();
	}

	#region Add Button

	public Transform buttonPrefab;
	public Transform buttonContainer;
	/// <summary>
	/// Local y position for the next button: 0 at start and 2.1 lower after each AddButton, so the
	/// four buttons sit at 0, -2.1, -4.2 and -6.3.
	/// </summary>
	private float _buttonOffset = 0f;

	void AddButton(string method, string txt)
	{
		//Instantiate button.
		Transform _buttonTransform = (Transform)Instantiate(buttonPrefab);
		_buttonTransform.parent = buttonContainer;
		_buttonTransform.localPosition = new Vector3(0, _buttonOffset, 0);
		_buttonTransform.localRotation = Quaternion.identity;

		//Setup button.
		UIButton _button = (UIButton)_buttonTransform.GetComponent(typeof(UIButton));
		_button.methodToInvoke = method;
		_button.Text = txt;
		_button.scriptWithMethodToInvoke = this;

		//Add offset.
		_buttonOffset -= 2.1f;
	}

	#endregion

	public override IEnumerator TweenIn(float time)
	{
		string currentShipID = Storage.persistent.GetString("currentShipID");

		//Fade in black fade.
		blackFade.renderer.material.color = new Color(blackFade.renderer.material.color.r, blackFade.renderer.material.color.g, blackFade.renderer.material.color.b, 0);
		// Alpha was just forced to 0, so the fade always runs from transparent up to half opacity
		// over 0.3 s.
		iTween.ColorTo(blackFade, iTween.Hash("a", 0.5F, "time", 0.3f, "delay", 0f));

		int scoreVal = SettingsManager.Instance.GetInt("CurrentScore");

		//Set score text
		scoreText.Text = LanguageManager.Instance.GetText("scoreText").ToUpper();
		scoreValue.Text = "" + scoreVal;
		// Midpoint of the span from the label's left edge to the value's right edge; moving the
		// group to its negative centers the pair, e.g. edges -3 and 5 give a midpoint of 1 and a
		// position of -1.
		float scoreX = (scoreText.TopLeft.x + scoreValue.BottomRight.x) / 2;
		score.transform.localPosition = new Vector3(-scoreX, score.transform.localPosition.y, score.transform.localPosition.z);

		//If this score is a record, then use a record..
		if (StatsManager.Instance.IsRecord(currentShipID))
		{
			//Record stats.
			StatsManager.Instance.Set(currentShipID, scoreVal, StatsManager.TYPE.ABSOLUTE, StatsManager.SORT.HIGH);

			scoreRecord.gameObject.SetActiveRecursively(true); //Tag..
			// Makes Update toggle the tag shown above on and off; when this stays false the tag
			// stays hidden.
			_isScoreRecord = true;
			AudioManager.Instance.Play("highscore", highscoreSounds);

			Metrics.LogEvent(Metrics.CATEGORY.MISC, "gotHighscore");
		}
		else
		{
			scoreRecord.gameObject.SetActiveRecursively(false);
		}

		// Send scores to Leaderboard Manager to track top scores
		LeaderboardManager.Instance.SubmitScore(currentShipID, scoreVal);


		string topString = LanguageManager.Instance.GetText("gameoverTopScore");
		// GetBest is read after the Set call above, so on a record run it is read after this score
		// was stored.
		topString = topString.Replace("%score%", StatsManager.Instance.GetBest(currentShipID));
		prevScore.Text = topString.ToUpper();


		//Create stats
		float statsHeight = 0.75f;
		// Row index; row y is 0.25 - 0.75 * index, so the six rows sit at 0.25, -0.5, -1.25, -2,
		// -2.75 and -3.5.
		int statCounter = 0;
		string[] _stats = new string[] {
			"sessionTime",
			"sessionPickups",
			"sessionJumps",
			"sessionTrianglesInJump",
			"sessionPickupsAtCrash",
			"topSpeed"
		};
		foreach (string id in _stats)
		{
			Transform statsPost = (Transform)Instantiate(statsPostPrefab);
			statsPost.parent = statsContainer;
			statsPost.localPosition = new Vector3(0, 0.25f + (-statsHeight * statCounter), 0);

			foreach (Transform child in statsPost)
			{
				child.gameObject.layer = LayerMask.NameToLayer("Stats");
			}

			// SendMessage calls these by name on the row's components, so the receiving methods
			// must be named SetName, SetValue and SetRecord.
			statsPost.SendMessage("SetName", LanguageManager.Instance.GetText("statsGO_" + id).ToUpper());
			statsPost.SendMessage("SetValue", StatsManager.Instance.GetLast(id));

			if (StatsManager.Instance.IsRecord(id))
			{
				statsPost.SendMessage("SetRecord");
			}

			statCounter += 1;
		}

		_dragger = (IOSDragger)base.gameObject.GetComponent("IOSDragger");
		// Second bound is rows * 0.75 - 3.2, so six rows give 4.5 - 3.2 = 1.3; Max keeps it at 0
		// or above when there are fewer rows.
		_dragger.yBounds = new Vector2(1.5f, Mathf.Max(0, statsHeight * statCounter - 3.2f));


		string scoreComboString = "";
		// Buckets the score to the nearest 10000, e.g. 23456 / 10000 = 2.3456 rounds to 2 and
		// gives "20000_<ship>_<booster>"; Mathf.RoundToInt returns the even neighbour on exact
		// halves, so 25000 also becomes 20000.
		scoreComboString += Mathf.RoundToInt(scoreVal / 10000f) * 10000;
		scoreComboString += "_";
		scoreComboString += currentShipID;
		scoreComboString += "_";
		scoreComboString += BoosterManager.Instance.enabledBoosterID.ToString();

		Metrics.LogEvent(Metrics.CATEGORY.Score, scoreComboString);

		// The state is reported as shown at once; the five-second wait only delays
		// ScreenDimController.Allow.
		CompleteTweenedIn();

		yield return new WaitForSeconds(5.0f);
		ScreenDimController.Allow();
	}

	public override IEnumerator TweenOut(float time)
	{
		//Fade out black fade.
		iTween.ColorTo(blackFade, iTween.Hash("a", 0f, "time", 0.2f, "delay", 0f));

		// Matches the 0.2 s fade, so CompleteTweenedOut runs once the backdrop is clear.
		yield return new WaitForSeconds(0.2f);

		CompleteTweenedOut();
	}

	void Update()
	{
		// Every half second _blink flips; resetting to 0 rather than subtracting drops the
		// overshoot, so each phase lasts slightly longer than 0.5 s.
		_recordBlinkTimer += Time.deltaTime;
		if (_recordBlinkTimer > 0.5F)
		{
			_blink = !_blink;
			if (_isScoreRecord)
			{
				scoreRecord.gameObject.SetActiveRecursively(_blink);
			}

			_recordBlinkTimer = 0;
		}

		// _dragger is only assigned in TweenIn, so frames before that skip the drag-target
		// scaling.
		if (_dragger != null)
		{
			if (_dragger.IsDragging())
			{
				dragTarget.localScale = new Vector3(5, 5, 1);
			}
			else
			{
				dragTarget.localScale = new Vector3(1, 1, 1);
			}
		}
	}

	private void BoosterWindowCancelled()
	{
		// Both handlers are removed before OnRestart because it may show the out-of-boosters
		// prompt again and re-subscribe; leaving them attached would stack duplicate calls on each
		// retry.
		buyBoostersPopup.onPurchaseFinished -= BoosterWindowFinished;
		buyBoostersPopup.onPurchaseCancelled -= BoosterWindowCancelled;
		OnRestart();
	}

	private void BoosterWindowFinished(string id)
	{

		buyBoostersPopup.onPurchaseFinished -= BoosterWindowFinished;
		buyBoostersPopup.onPurchaseCancelled -= BoosterWindowCancelled;
		OnRestart();
	}

	//Replay current level.
	private void OnPressedRestartBoosterButton(int pButton)
	{
		// Index 0 opens the store with completion and cancel both leading back to OnRestart; any
		// other index clears the saved booster, disables the enabled one and restarts.
		if (pButton == 0)
		{
			buyBoostersPopup.onPurchaseFinished += BoosterWindowFinished;
			buyBoostersPopup.onPurchaseCancelled += BoosterWindowCancelled;
			buyBoostersPopup.Show();
		}
		else
		{
			Storage.persistent.Set("CurrentBoosterID", string.Empty, true);
			BoosterManager.Instance.Enable(BoosterManager.Instance.enabledBoosterID, false);

			OnRestart();
		}
	}

	void OnRestart()
	{
		// Prompts only when stock is 0 or below and a booster is selected; otherwise the level for
		// the current ship is loaded as "Level_<shipID>" under "Game".
		if (BoosterStoreManager.Instance.stock <= 0 && BoosterManager.Instance.enabledBoosterID != BoosterManager.BoosterID.None)
		{
			string _header = LanguageManager.Instance.GetText("outofboostersHeader");
			string _text = LanguageManager.Instance.GetText("outofboostersText");
			string _buttonBuyMore = LanguageManager.Instance.GetText("outofboostersButtonBuyMore");
			string _buttonPlayAnyway = LanguageManager.Instance.GetText("outofboostersButtonPlayAnyway");
			PopupManager.Instance.ShowMessageWithButtons(_header, _text, _buttonBuyMore, _buttonPlayAnyway, OnPressedRestartBoosterButton);
		}
		else
		{
			Metrics.LogEvent(Metrics.CATEGORY.Navigation, "restart");

			ArrayList _path = new ArrayList();
			_path.Add("Game");
			_path.Add("Level_" + Storage.persistent.GetString("currentShipID"));
			_manager.GotoExternalState(_path);
		}
	}

	//Go back to menu.
	void OnQuit()
	{
		Metrics.LogEvent(Metrics.CATEGORY.Navigation, "quit");

		_manager.GotoExternalState("Menu3D", "hangar");
	}

	//Facebook share
	void OnFacebookShare()
	{
		waitPopup.Show();

		string _message = LanguageManager.Instance.GetText("fbMessage");
		// The ship's display name is looked up with the key shipID + "Name" and substituted for
		// %ship%.
		_message = _message.Replace("%score%", "" + SettingsManager.Instance.GetInt("CurrentScore"));
		_message = _message.Replace("%ship%", LanguageManager.Instance.GetText(Storage.persistent.GetString("currentShipID") + "Name"));

		string _linkUrl = LanguageManager.Instance.GetText("fbLink");
		string _linkName = LanguageManager.Instance.GetText("fbLinkName");
		string _pictureUrl = LanguageManager.Instance.GetText("fbImage");
		string _caption = LanguageManager.Instance.GetText("fbCaption");

		FacebookManager.Instance.PostImage(_message, _linkUrl, _linkName, _pictureUrl, _caption, OnShareDone);
		// Started by name, so the string must match the coroutine below; the wait popup is hidden
		// after 3 s whether or not OnShareDone has run yet.
		StartCoroutine("HideWaitPopupIn", 3f);
	}

	void OnShareDone(FacebookManager.ShareResponse pResponse)
	{
		uDebug.Log(uDebug.Level.INFO, "OnShareDone: " + pResponse);
		string _header = LanguageManager.Instance.GetText("fbShareHeader");
		string _button = LanguageManager.Instance.GetText("fbShareButton");

		// Success and failure show a message whose button hides the wait popup through
		// OnSharePopup; any other response hides it directly.
		if (pResponse == FacebookManager.ShareResponse.SUCCESS)
		{
			string _text = LanguageManager.Instance.GetText("fbShareSuccess");
			
			PopupManager.Instance.ShowMessageWithButton(_header, _text, _button, OnSharePopup);
		}
		else if (pResponse == FacebookManager.ShareResponse.FAILED)
		{
			string _text = LanguageManager.Instance.GetText("fbShareFailed");

			PopupManager.Instance.ShowMessageWithButton(_header, _text, _button, OnSharePopup);
		}
		else //cancelled
		{
			waitPopup.Hide();
		}
	}

	void OnSharePopup(int btnNum)
	{
		waitPopup.Hide();
	}

	IEnumerator HideWaitPopupIn(float pTime)
	{
		yield return new WaitForSeconds(pTime);
		waitPopup.Hide();
	}

	//Go to leaderboard menu.
	void OnLeaderboard()
	{
		LeaderboardManager.Instance.OpenLeaderboardDialog(Storage.persistent.GetString("currentShipID"));
	}

	IEnumerator HideAdLater()
	{
		// Waits the number of seconds stored under ShowAdsForSeconds, then removes the ad.
		yield return new WaitForSeconds(Storage.temporary.GetInt("ShowAdsForSeconds"));
		AdManager.Instance.RemoveAd();
	}
}
