/*
 * Checks the ad and Facebook services on their own, without scenes. Ads need the EnableAds flag
 * and no disable by the player, and Facebook keeps only one action pending.
 */
using System.Collections.Generic;
using Beltalix;
using Beltalix.uFuga;
using UnityEngine;
using Xunit;

public class FrameworkServiceTests
{
	public FrameworkServiceTests() => Fresh.Start();

	[Fact]
	public void AdsAreAvailableOnlyWhenEnabledAndNotDisabledByThePlayer()
	{
		var ads = AdManager.Instance;
		Assert.False(ads.IsAvailable);
		Storage.temporary.Set("EnableAds", true);
		Assert.True(ads.IsAvailable);
		int disabled = 0;
		ads.OnDisabled += () => disabled++;
		ads.Disable();
		Assert.False(ads.IsAvailable);
		ads.Enable();
		Assert.True(ads.IsAvailable);
		// Only Disable raises OnDisabled; Enable does not.
		Assert.Equal(1, disabled);
	}

	[Fact]
	public void OneFacebookPostWaitsAtATimeAndARefusedLoginDropsIt()
	{
		var popups = (AndroidPopupManager)PopupManager.Instance;
		var responses = new List<FacebookManager.ShareResponse>();
		FacebookManager.Instance.PostImage("m", "link", "name", "image", "caption", responses.Add);
		FacebookManager.Instance.PostMessage("second");
		Assert.Contains("Error: A Facebook action is already pending", Host.Log);

		// Answer 0 refuses the login popup, which closes it and drops the waiting post without
		// calling its response handler.
		popups.Answer(0);
		Assert.Contains("Error: Failed to log in to Facebook", Host.Log);
		Assert.Null(popups.Current);
		// With nothing pending, a new post opens a popup again and logs no second error.
		FacebookManager.Instance.PostMessage("third");
		Assert.NotNull(popups.Current);
		Assert.Single(Host.Log.FindAll(l => l.Contains("already pending")));
		Assert.Empty(responses);
	}
}
