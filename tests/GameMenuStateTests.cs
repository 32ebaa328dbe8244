/*
 * Checks the menu and game screens on a fresh engine for each test. A test builds its objects
 * through Scene, advances time with Host.Run or Host.Frame, and reads the result from positions,
 * active flags, the loaded level, a saved setting or the visible text. BuildMenu and Places share
 * _menu, so Places only works after a scene built by BuildMenu. Swipe supplies finger drags, and
 * Quick supplies states that switch without delay.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameMenuStoreTests;

// Screens one at a time: internal states, the 3D menu and its back key, the dragger, text messages.
public class GameMenuStateTests
{
	// A state that is in at once and out a frame later (the manager picks the next state after starting the tween out).
	public class QuickState : InternalState
	{
		public override System.Collections.IEnumerator TweenIn(float time) { CompleteTweenedIn(); yield break; }
		public override System.Collections.IEnumerator TweenOut(float time) { yield return 0; CompleteTweenedOut(); }
	}

	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts from Fresh.Start.
	/// </summary>
	public GameMenuStateTests() => Fresh.Start();

	// A menu state whose return button is the back button.
	public class BackState : Menu3DState
	{
		public WindowButton back;
		protected override void Init() { back.Setup(this, "OnBack"); back.isBackButton = true; }
		public override void Enabled() => back.Enable();
		public override void Disabled() => back.Disable();
		void OnBack() => _manager.LeaveState();
	}

	static Menu3DManager _menu;

	static void BuildMenu()
	{
		_menu = new GameObject("Menu3D").AddComponent<Menu3DManager>();
		// The order hangar, extras, stats is the index order that Places reports.
		_menu.states = new[] { "hangar", "extras", "stats" }.Select(id =>
		{
			var state = new GameObject(id).AddComponent<BackState>();
			state.id = id;
			state.back = Button(state.gameObject, "Return");
			return (Menu3DState)state;
		}).ToArray();
	}

	// 0 where a state is shown, 20 (its path start) where it is hidden.
	static float[] Places() => _menu.states.Select(s => s.transform.localPosition.x).ToArray();

	static InternalState Quick(string id)
	{
		var state = new GameObject(id).AddComponent<QuickState>();
		state.id = id;
		return state;
	}

	[Fact]
	public void MenuGoesToAStateAndTheBackKeyReturnsTheWayItCame()
	{
		Scene(BuildMenu);
		Host.Run(1f);
		Assert.Equal(new[] { 0f, 20f, 20f }, Places());

		_menu.GotoState("extras", false);
		_menu.GotoState("stats", false); // dropped while extras comes in
		Host.Run(0.2f);
		// After 0.2 s extras is partway along its path, neither hidden nor fully in.
		Assert.InRange(Places()[1], 0.01f, 19.99f);
		Host.Run(1f);
		Assert.Equal(new[] { 20f, 0f, 20f }, Places());

		// The true argument shows stats at once, which is why the assert needs no frame run.
		_menu.GotoState("stats", true);
		Assert.Equal(new[] { 20f, 20f, 0f }, Places());

		// Each Escape steps back one state along the way the menu came: stats to extras, then
		// extras to hangar.
		Input.PressKey(KeyCode.Escape);
		Host.Run(1f);
		Assert.Equal(new[] { 20f, 0f, 20f }, Places());
		Input.PressKey(KeyCode.Escape);
		Host.Run(1f);
		Assert.Equal(new[] { 0f, 20f, 20f }, Places());
	}

	[Fact]
	public void GameStatesGoAndComeBackThenQuitToTheAskedMenuStateWhoseBackLeadsToTheFirst()
	{
		Host.RegisterScene("Loader", () => new GameObject("Loader"));
		Host.RegisterScene("Menu3D", BuildMenu);
		Host.RegisterScene("Tutorial", () => new GameObject("Tutorial"));
		InternalStateManager game = null;
		InternalState play = null, pause = null;
		Scene(() =>
		{
			game = new GameObject("InternalStateManager").AddComponent<InternalStateManager>();
			// Game comes first, so it is the state shown when the scene starts.
			game.states = new[] { play = Quick("Game"), pause = Quick("Pause") };
		});
		Host.Run(0.1f);
		Assert.True(play.gameObject.active);
		Assert.False(pause.gameObject.active);

		game.GotoInternalState("Pause");
		Host.Run(0.1f);
		Assert.Equal(new[] { false, true }, new[] { play.gameObject.active, pause.gameObject.active });
		game.GotoInternalState("Game");
		Host.Run(0.1f);
		Assert.Equal(new[] { true, false }, new[] { play.gameObject.active, pause.gameObject.active });

		// Leaving for Menu3D with extras asked makes the menu open on extras instead of its first
		// state.
		game.GotoExternalState("Menu3D", "extras");
		Host.Run(1.5f);
		Assert.Equal("Menu3D", Application.loadedLevelName);
		Assert.Equal(new[] { 20f, 0f, 20f }, Places());
		Assert.Null(GameObject.Find("Loader")); // removed once the first state is in

		// Going back from the asked state leads to hangar, the menu's first state.
		Input.PressKey(KeyCode.Escape);
		Host.Run(1f);
		Assert.Equal(new[] { 0f, 20f, 20f }, Places());

		_menu.GotoExternalState("Tutorial");
		Host.Run(1f);
		Assert.Equal("Tutorial", Application.loadedLevelName);
		// The assert expects NextInternalState to be empty after a move that asked for no state.
		Assert.Equal("", SettingsManager.Instance.GetString("NextInternalState"));
	}

	static void Swipe(float fromX, float toX)
	{
		// Eleven points over ten frames of 1/30 s run along y 480, the middle of the 960-high
		// screen. The 3 s after the release give the dragger time to settle on a page.
		for (int i = 0; i <= 10; i++)
		{
			Input.SetMouse(new Vector3(fromX + (toX - fromX) * i / 10f, 480, 0), true);
			Host.Frame(1f / 30f);
		}
		Input.SetMouse(new Vector3(toX, 480, 0), false);
		Host.Run(3f);
	}

	[Fact]
	public void DraggerSnapsOnePageASwipeWithinItsBounds()
	{
		IOSDragger dragger = null;
		Scene(() =>
		{
			var cam = new GameObject("Camera").AddComponent<Camera>();
			cam.orthographic = true; // 96 pixels a unit on the 960 pixel high screen
			cam.transform.position = new Vector3(0, 0, -10);
			new GameObject("DragPlane").AddComponent<BoxCollider>().size = new Vector3(100, 100, 0.1f);
			dragger = new GameObject("Dragger").AddComponent<IOSDragger>();
			dragger.rayCam = cam;
			dragger.layerMask = -1;
			dragger.dragContainer = new GameObject("Container").transform;
			dragger.snapSpacing = new Vector2(2, 0);
			// The asserts treat xBounds as pages: -2 pages at a snapSpacing of 2 gives -4 as the
			// furthest x.
			dragger.xBounds = new Vector2(-2, 0);
			dragger.lockY = true;
		});
		float X() => dragger.dragContainer.localPosition.x;

		// Going from 320 to 224 is 96 pixels, which is one unit at this camera.
		Swipe(320, 224); // one unit left: the next page
		Assert.Equal(-2f, X(), 2);
		Swipe(320, 0); // however far, one page a swipe
		Assert.Equal(-4f, X(), 2);
		Swipe(320, 0); // the last page is -2
		Assert.Equal(-4f, X(), 2);
		// Three rightward swipes start from -4: two reach 0, and the third checks that 0 holds.
		Swipe(100, 600);
		Swipe(100, 600);
		Swipe(100, 600); // page 0 is the first
		Assert.Equal(0f, X(), 2);

		// The x of -9 is clamped to the furthest page at -4, and y becomes 0 because lockY is set.
		dragger.JumpToPosition(new Vector2(-9, 5), false);
		Assert.Equal(new Vector3(-4, 0, 0), dragger.dragContainer.localPosition);

		// Idle, it sweeps on a page a second from the page it is on.
		dragger.autoScroll = 1;
		Host.Run(1f);
		// Starting from -4, the range asks for a move of 0.5 to 2.5 toward 0 within one second.
		Assert.InRange(X(), -3.5f, -1.5f);
	}

	[Fact]
	public void TextMessagesShowOneAtATimeAndOneOutOfTurnGoesNext()
	{
		var prefab = Host.Prefab("TextMessage");
		foreach (var part in new[] { "Message", "LeftLines", "RightLines" })
			new GameObject(part).transform.parent = prefab.transform;
		// The prefab gets the three child objects and a SpriteText on Message, which is where
		// Shown reads the message text.
		prefab.transform.Find("Message").gameObject.AddComponent<SpriteText>();
		Host.RegisterResource("Messages/TextMessage", prefab);
		// Lists the text of each active SpriteText found under each child of MessageManager, one
		// per message object.
		string[] Shown() => GameObject.Find("MessageManager").transform.Cast<Transform>()
			.Select(m => m.GetComponentInChildren<SpriteText>()).Where(t => t != null && t.gameObject.active).Select(t => t.Text).ToArray();

		MessageManager.Instance.AddMessage("FIRST", 2f, null, TextMessage.MODE.NORMAL, true);
		MessageManager.Instance.AddMessage("SECOND", 2f, null, TextMessage.MODE.NORMAL, true);
		// URGENT is added last with the final flag false, and the asserts expect it to show before
		// SECOND.
		MessageManager.Instance.AddMessage("URGENT", 2f, null, TextMessage.MODE.NORMAL, false);
		// The checks fall at 1, 4, 7.5 and 11 s in total: FIRST, then URGENT, then SECOND, then
		// nothing once all three are done.
		Host.Run(1f);
		Assert.Equal(new[] { "FIRST" }, Shown());
		Host.Run(3f);
		Assert.Equal(new[] { "URGENT" }, Shown());
		Host.Run(3.5f);
		Assert.Equal(new[] { "SECOND" }, Shown());
		Host.Run(3.5f);
		Assert.Empty(Shown());
	}
}
