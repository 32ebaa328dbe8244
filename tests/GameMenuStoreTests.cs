/*
 * Tests booster stock, the booster store popup and triangle progress against the shared managers
 * that Fresh.Start resets. Purchases go through PurchaseManager.Instance: the default store
 * refuses them, and UsePayingStore puts PayingStore in its place by setting the private static
 * _instance field, so only purchases made after that call are paid. Scene, Button and Tap build a
 * one-scene UI in code and press its buttons through UILanravexButton. Fresh.Restart keeps stored
 * state, and the stock and unlock tests rely on that.
 */
using System;
using System.Linq;
using System.Reflection;
using Beltalix;
using Beltalix.uFuga;
using UnityEngine;
using Xunit;

// Booster stock, the booster store popup and triangle progress.
public class GameMenuStoreTests
{
	public GameMenuStoreTests() => Fresh.Start();

	// The test's own store account: it pays for whatever is bought.
	class PayingStore : PurchaseManager
	{
		public override bool IsAvailable => true;
		/// <summary>
		/// Every purchase succeeds at once, inside the call, with transaction id t1, so its effects
		/// can be checked on the very next line.
		/// </summary>
		public override void Purchase(string id, int n, PurchaseSuccessHandler ok, PurchaseFailedHandler failed) => ok(id, "t1");
		public override void RestorePurchases(RestoreHandler done) => done(true);
		public override bool HasPurchased(string id) => false;
		public override PurchaseItem GetPurchaseItem(string id) => new PurchaseItem();
	}

	/// <summary>
	/// Writes the singleton field by reflection. A later Fresh.Start puts the default store back,
	/// as the cast in the infinite-boosters test shows.
	/// </summary>
	static void UsePayingStore() =>
		typeof(PurchaseManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new PayingStore());

	internal static void Scene(Action build)
	{
		Host.RegisterScene("Test", build);
		Application.LoadLevel("Test");
		// Runs one frame of the loaded scene before the test uses what it built.
		Host.Frame(0.02f);
	}

	internal static WindowButton Button(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.AddComponent<UILanravexButton>();
		// Returns the WindowButton; Tap presses it through its UILanravexButton sibling.
		return go.AddComponent<WindowButton>();
	}

	internal static void Tap(WindowButton button) => button.GetComponent<UILanravexButton>().Tap();

	static ProgressItem Item(string id, int triangles, BoosterManager.BoosterID booster = BoosterManager.BoosterID.None)
	{
		var item = new ProgressItem { id = id, triangles = triangles, booster = booster };
		// Adds the item to ProgressManager's list, which the lock and start-count checks read.
		ProgressManager.AddItem(item);
		return item;
	}

	[Fact]
	public void StockStartsAtTenGrowsByPaidPacksAndNeverGoesBelowZero()
	{
		var store = BoosterStoreManager.Instance;
		Assert.Equal(10, store.stock);
		string failed = null;
		store.onPurchaseFailed += (canceled, id, reason) => failed = id;
		store.TryPurchaseBoosterPack(); // the stand-in billing never pays
		Assert.Equal("boosterpack", failed);
		Assert.Equal(10, store.stock);
		Assert.False(BoosterStoreManager.HasUnlocked());

		UsePayingStore();
		store.TryPurchaseBoosterPack();
		Assert.Equal(10 + BoosterStoreManager.BOOSTERS_IN_PACK, store.stock);
		Assert.True(BoosterStoreManager.HasUnlocked());
		// The pack brought the stock to 60 (the popup test shows 10 + BOOSTERS_IN_PACK = 60). The
		// first 60 expends empty it, and the last 10 find it at 0 and leave it there.
		for (int i = 0; i < 70; i++) store.ExpendStock();
		Assert.Equal(0, store.stock);

		// Fresh.Restart keeps the stored stock, so an emptied stock stays at 0 instead of starting
		// at ten again.
		Fresh.Restart();
		Assert.Equal(0, BoosterStoreManager.Instance.stock);
	}

	[Fact]
	public void InfiniteBoostersAreNeverSpentAndComeBackWithTheOwnedPurchase()
	{
		UsePayingStore();
		var store = BoosterStoreManager.Instance;
		store.TryPurchaseInfiniteBoosters();
		// While infinite boosters are owned, neither expending nor adding changes the stock.
		store.ExpendStock();
		store.AddToStock(5);
		string finished = null;
		store.onPurchaseFinished += id => finished = id;
		store.TryPurchaseBoosterPack(); // nothing to buy: reported done at once
		Assert.Equal("boosterpack", finished);
		Assert.Equal(BoosterStoreManager.INFINITE, store.stock);

		// After a fresh start, marking the infinite purchase as paid on the default store brings
		// back infinite stock.
		Fresh.Start();
		((AndroidPurchaseManager)PurchaseManager.Instance).MarkPaid(BoosterStoreManager.PID_INFINITE);
		Assert.Equal(BoosterStoreManager.INFINITE, BoosterStoreManager.Instance.stock);
	}

	[Fact]
	public void BuyBoostersPopupReportsARefusedPurchaseAsCancelledAndAPaidPackAsFinished()
	{
		BuyBoostersPopup popup = null;
		Scene(() =>
		{
			var go = new GameObject("BuyBoosters");
			popup = go.AddComponent<BuyBoostersPopup>();
			popup.blackFade = new GameObject("Fade");
			// The fade gets a MeshRenderer with a material built from a null shader.
			popup.blackFade.AddComponent<MeshRenderer>().material = new Material((Shader)null);
			popup.blackFade.transform.parent = go.transform;
			popup.btnPack = Button(go, "Pack");
			popup.btnInfinite = Button(go, "Infinite");
			popup.btnCancel = Button(go, "Cancel");
		});
		int cancelled = 0;
		string bought = null;
		popup.onPurchaseCancelled += () => cancelled++;
		popup.onPurchaseFinished += id => bought = id;

		popup.Show();
		// With the default store the pack is refused: cancelled fires once, an Android popup says
		// the purchase is not available, and half a second later the popup has hidden itself.
		Tap(popup.btnPack);
		Assert.Equal(1, cancelled);
		Assert.Contains("not available", ((AndroidPopupManager)PopupManager.Instance).Current.message);
		Host.Run(0.5f);
		Assert.False(popup.gameObject.active);

		UsePayingStore();
		popup.Show();
		Tap(popup.btnPack);
		Assert.Equal("boosterpack", bought);
		Assert.Equal(1, cancelled);
		// The 10 at the start plus one paid pack give 60, and Cancel is enabled again once the
		// purchase has finished.
		Assert.Equal(60, BoosterStoreManager.Instance.stock);
		Assert.True(popup.btnCancel.GetComponent<UILanravexButton>().isEnabled);
	}

	[Fact]
	public void TrianglesUnlockItemsAtTheirCountAndTheUnlocksAreKept()
	{
		Item("vector", 50);
		var radar = Item("Radar", 100, BoosterManager.BoosterID.Radar);
		var gambit = Item("gambit", 150);
		// Each item starts one above the next lower target; the lowest starts at 0 and counts as reached.
		Assert.Equal(new[] { 0, 51, 101 }, ProgressManager.GetAllItems(true).Select(i => i.startTriangles));
		Assert.False(ProgressManager.IsLocked("vector"));
		Assert.True(ProgressManager.IsLocked("Radar"));
		// At 0 triangles vector counts as reached, so the item for progression 50 is the next one
		// being earned, Radar.
		Assert.Same(radar, ProgressManager.GetItemFromProgression(50, false));

		// 70 + 40 = 110 triangles. UpdateAllProgression unlocks Radar at 100 and leaves gambit at
		// 150 locked; the item for 110 is gambit, and at 150 there is none left.
		ProgressManager.Add(70);
		ProgressManager.Add(40);
		ProgressManager.UpdateAllProgression();
		Assert.False(ProgressManager.IsLocked("Radar"));
		Assert.True(ProgressManager.IsLocked("gambit"));
		Assert.Same(gambit, ProgressManager.GetItemFromProgression(ProgressManager.Get(), false));
		Assert.Null(ProgressManager.GetItemFromProgression(150, false));

		// After a restart the 110 triangles are still stored, and Radar stays unlocked even after
		// Clear and a rebuilt item list.
		Fresh.Restart();
		Item("vector", 50);
		Item("Radar", 100, BoosterManager.BoosterID.Radar);
		Item("gambit", 150);
		Assert.Equal(110f, ProgressManager.Get());
		ProgressManager.Clear();
		ProgressManager.GetAllItems(true);
		Assert.False(ProgressManager.IsLocked("Radar"));
		Assert.True(ProgressManager.IsLocked("gambit"));
	}
}
