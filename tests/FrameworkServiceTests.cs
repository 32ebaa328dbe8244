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

		popups.Answer(0);
		Assert.Contains("Error: Failed to log in to Facebook", Host.Log);
		Assert.Null(popups.Current);
		FacebookManager.Instance.PostMessage("third");
		Assert.NotNull(popups.Current);
		Assert.Single(Host.Log.FindAll(l => l.Contains("already pending")));
		Assert.Empty(responses);
	}

	[Fact]
	public void APurchaseFailsUnpaidAndARestoreRestoresNothing()
	{
		var pm = PurchaseManager.Instance;
		string failed = null, posted = null;
		pm.OnPostPurchaseFailure += (id, reason) => posted = id;
		pm.Purchase("eagle", 1, (id, transaction) => Assert.Fail("paid"), (canceled, id, reason) =>
		{
			Assert.False(canceled);
			failed = id + ": " + reason;
		});
		Assert.Equal("eagle: Google Play billing is not available", failed);
		Assert.Equal("eagle", posted);

		bool? restored = null;
		pm.RestorePurchases(ok => restored = ok);
		Assert.False(restored);
		Assert.False(pm.HasPurchased("eagle"));
	}

	[Fact]
	public void MutingSoundOrMusicMutesPlayingAndNewSourcesOfThatType()
	{
		var am = AudioManager.Instance;
		var clip = new AudioClip("clip", 10);
		am.PlayMusic("music", clip);
		am.Play("click", clip);
		am.MuteSound();
		Assert.True(am.IsSoundMuted());
		Assert.False(am.IsMusicMuted());
		Assert.True(am.GetAudioSource("click").mute);
		Assert.False(am.GetAudioSource("music").mute);
		am.Play("jump", new[] { clip }, new GameObject("ship").transform);
		Assert.True(am.GetAudioSource("jump").mute);

		am.MuteMusic();
		am.UnmuteSound();
		Assert.True(am.GetAudioSource("music").mute);
		Assert.False(am.GetAudioSource("click").mute);
		Assert.False(am.GetAudioSource("jump").mute);

		// Music is kept through a scene load, a sound on a scene object goes with it.
		Host.RegisterScene("Game", () => { });
		Application.LoadLevel("Game");
		Host.Frame(0.1f);
		Assert.True(am.IsSoundPlaying("music"));
		Assert.Null(am.GetAudioSource("jump"));
		am.Stop("music");
		Assert.False(am.IsSoundPlaying("music"));
	}
}
