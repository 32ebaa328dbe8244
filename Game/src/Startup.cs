/*
 * Runs the app's boot sequence. Awake copies inspector flags into temporary storage and starts a
 * coroutine that sets platform, purchase and service options, restores saved audio and quality
 * choices, logs install and upgrade metrics, and asks once for purchase restoration. The work is
 * spread over frames with end-of-frame yields. After a fixed splash delay it loads the Loader
 * scene additively, then the quality test or the menu scene, and finally destroys its own object.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Collections.Generic;
using Beltalix;
using Beltalix.uFuga;

public class Startup: MonoBehaviour
{
	public bool DEBUG;
	public bool useDebugMenu;
	public bool unlockAll;
	public ProgramEdition.PLATFORMS platform;
	public bool alwaysQualityTest;
	
	public string version = String.Empty;
	public string iTunesURL = string.Empty;
	
	public Transform[] ships;
	
	public AudioClip[] achievementSounds;
	
	public bool enableChartboost = true;
	public bool enableInterstitials = true;
	public bool enableAds = true;
	public bool enablePurchase = true;
	public bool enableAchievements = true;
	
	public AchievementCreator achievementsCreator;
	public LeaderboardCreator leaderboardsCreator;
	
	void Awake()
	{
		// Written before the coroutine starts so that code run during startup can read these
		// switches.
		Storage.temporary.Set("Debug", DEBUG);
		Storage.temporary.Set("UseDebugMenu", useDebugMenu);
		Storage.temporary.Set("Version", version);
		Storage.temporary.Set("UnlockAll", unlockAll);
		Storage.temporary.Set("EnableChartboost", enableChartboost);
		Storage.temporary.Set("EnableAds", enableAds);
		Storage.temporary.Set("EnablePurchase", enablePurchase);
		Storage.temporary.Set("EnableAchievements", enableAchievements);
		Storage.temporary.Set("EnableInterstitials", enableInterstitials);
		StartCoroutine("StartSequence");
	}
	
	IEnumerator StartSequence()
	{
		// Set first because the purchase option on the next lines reads it.
		ProgramEdition.platform = platform;
		
		uDebug.Log(uDebug.Level.INFO, "Starting up Warp Dash!");
		uDebug.Log(uDebug.Level.INFO, "Setting Android purchase manager details");
		PurchaseManager.Options.Set("Android.UseAmazonAppstore", (ProgramEdition.platform == ProgramEdition.PLATFORMS.ANDROID_AMAZON_LANVANIA));
		
		// Debug builds register a separate game name and separate keys for the online service and
		// the purchase licence.
		if(DEBUG)
		{
			Storage.platform.Set("OpenFeint.GameName", "Warp Dash Dev");
			Storage.platform.Set("OpenFeint.GameID", "YOUR_OPENFEINT_DEV_GAME_ID");
			Storage.platform.Set("OpenFeint.GameKey", "YOUR_OPENFEINT_DEV_GAME_KEY");
			Storage.platform.Set("OpenFeint.GameSecret", "YOUR_OPENFEINT_DEV_GAME_SECRET");
			
			PurchaseManager.Options.Set("Android.PublicKey", "YOUR_ANDROID_LICENSE_PUBLIC_KEY");
		}
		else
		{
			Storage.platform.Set("OpenFeint.GameName", "Warp Dash");
			Storage.platform.Set("OpenFeint.GameID", "YOUR_OPENFEINT_GAME_ID");
			Storage.platform.Set("OpenFeint.GameKey", "YOUR_OPENFEINT_GAME_KEY");
			Storage.platform.Set("OpenFeint.GameSecret", "YOUR_OPENFEINT_GAME_SECRET");
			
			PurchaseManager.Options.Set("Android.PublicKey", "GET ME FROM LANVANIA");
		}
		
		yield return new WaitForEndOfFrame();
		
		if(enablePurchase == false)
		{
			BoosterStoreManager.Instance.RestoreInfinite(false);
		}
		
		QualityManager.LoadQuality();
		
		yield return new WaitForEndOfFrame();
		ShipList.Instance.Create(ships);

		if(unlockAll)
		{
		}
		
		SettingsManager.Instance.AddSetting("iTunesUrl", iTunesURL);
		
		ScreenDimController.Allow();
		
		FacebookManager.Instance.Initialize("YOUR_FACEBOOK_APP_ID");
		
		if(platform == ProgramEdition.PLATFORMS.ANDROID_AMAZON_LANVANIA)
		  LanguageManager.Instance.SetPlatform("[amazon]");
		else
		  LanguageManager.Instance.SetPlatform("[android]");
		
		if(achievementsCreator != null)
		{
			achievementsCreator.CreateAchievements();
		}
		if(leaderboardsCreator != null)
		{
			leaderboardsCreator.CreateLeaderboards();
		}
		
		// Adds one to the welcome-back achievement counter on every launch.
		AchievementManager.Instance.AddTo("wdwelcomeback", 1);
			
		if(Storage.settings.GetBool("SoundMuted") == true)
		{
			AudioManager.Instance.MuteSound();
		}
		
		if(Storage.settings.GetBool("MusicMuted") == true)
		{
			AudioManager.Instance.MuteMusic();
		}
		
		RenderSettings.fog = false;
		
		uDebug.Log(uDebug.Level.INFO, "Sending startup metrics");
		
		// The flag is stored after logging, so install events are sent only while the setting is
		// absent.
		if(!Storage.settings.GetBool("HasGameBeenStartedBefore"))
		{
			uDebug.Log(uDebug.Level.INFO, "First time!");
			Metrics.LogEvent(Metrics.CATEGORY.MISC, "totalinstalled");
			Metrics.LogEvent(Metrics.CATEGORY.MISC, "installed_android_device_" + SystemInfo.deviceModel);
			
			Storage.settings.Set("HasGameBeenStartedBefore", true);
		}
		
		uDebug.Log(uDebug.Level.INFO, "Checking if game has been upgraded");
		
		string lastVersion = Storage.settings.GetString("LastPlayedVersion");
		
		// An empty last version means a first run, which is not counted as an upgrade; a new
		// version string after a different stored one logs upgradedto_ plus the new one.
		if(version != lastVersion && lastVersion != string.Empty)
		{
			Metrics.LogEvent(Metrics.CATEGORY.MISC, ("upgradedto_" + version));
		}
		
		Storage.settings.Set("LastPlayedVersion", version);
		
		yield return new WaitForEndOfFrame();
		
		// Asked for only until the callback has run once, because the callback sets the flag
		// whether or not the restore succeeded.
		if(enablePurchase && !Storage.settings.GetBool("HasRestoredPurchases"))
		{
			PurchaseManager.Instance.RestorePurchases(OnRestorePurchasesComplete);
		}
		
		yield return new WaitForEndOfFrame();

		StartCoroutine("WaitForSplash");
	}
	
	void OnRestorePurchasesComplete(bool succsess)
	{
		uDebug.Info("OnRestorePurchasesComplete");
		// Saves purchase storage before marking the restore as done.
		Storage.purchases.Save();
		Storage.settings.Set("HasRestoredPurchases", true);
	}
	
	void SendLANVANIAMetrics()
	{
		
		// Known model names map to codes 1 to 5, and any other model maps to 0.
		int device = 0;
		switch (SystemInfo.deviceModel)
		{
		    case "iPhone" :
		        device = 1;
		        break;
		    case "iPod touch" :
		        device = 2;
		        break;
		    case "iPhone Simulator" :
		        device = 3;
		        break;
		    case "iPad" :
		        device = 4;
		        break;
		    case "iPad Simulator" :
		        device = 5;
		        break;
		    default:
		        device = 0;
		        break;
		} 
		
		string osver = SystemInfo.operatingSystem;
		// Keeps only the text after the last space, e.g. a string ending " 4.2" gives "4.2"; with
		// no space the whole string stays.
		for(int i = (osver.Length - 1); i >= 0; i--)
		{
			if(osver[i] == ' ')
			{
				osver = osver.Substring(i + 1);
				break;
			}
		}
		
		WWWForm form = new WWWForm();
		form.AddField("app_id", "YOUR_METRICS_APP_ID");
		form.AddField("iphone_id", SystemInfo.deviceUniqueIdentifier);
		form.AddField("device", device);
		form.AddField("firmware", osver);
		form.AddField("app_ver", version);
		form.AddField("app_release", "pablo");
		// Whole seconds since the Unix epoch, in UTC.
		form.AddField("timestamp", (int)((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds));
		
		Debug.Log(Encoding.UTF8.GetString(form.data));
		
		// The URL-encoded form body is sent as the query string of a GET request, which starts
		// when the WWW object is constructed.
		WWW barinstall = new WWW("http://bar.iphone.lanvania.example/lanvania_bar/getapps.php?" + Encoding.UTF8.GetString(form.data));
	}
	
	void OnRegisteredForPushNotifications(string pToken)
	{
		
	}
	
	IEnumerator WaitForSplash()
	{
		// A fixed splash delay before the loader scene.
		yield return new WaitForSeconds(3.13f);
		
		AsyncOperation async = Application.LoadLevelAdditiveAsync("Loader");
		yield return async;
		
		// The main camera is removed only after the Loader scene has finished loading additively.
		Destroy(Camera.main.gameObject);
		
		StartCoroutine(GotoMenu());
	}
	
	IEnumerator GotoMenu()
	{
		yield return new WaitForSeconds(0.1f);
		
		// The quality test runs until persistent storage records it as done, or on every launch
		// when alwaysQualityTest is set.
		if(Storage.persistent.GetBool("hasTestedQuality") == false || alwaysQualityTest == true)
		{
			uDebug.Log(uDebug.Level.INFO, "Loading AutoQuality");
			AsyncOperation async = Application.LoadLevelAdditiveAsync("AutoQuality");
			yield return async;
		}
		else
		{
			uDebug.Log(uDebug.Level.INFO, "Loading Menu3D");
			AsyncOperation async = Application.LoadLevelAdditiveAsync("Menu3D");
			yield return async;
		}
		
		// Destroyed only after the next scene has finished loading; the coroutines on this object
		// end with it.
		Destroy(this.gameObject);
	}
	
	[Serializable]
	public class Language
	{
		public string id;
		public TextAsset textAsset;
	}
}
