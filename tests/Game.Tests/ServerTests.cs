/*
 * Runs the game's network jobs against a local GameServer: analytics tracking, manifest sync, the
 * console's manifest code, promo codes, the beta build check and a raw rpc call. Each test
 * instance starts its own server on a free port and stops it in Dispose. startMenu points the
 * build's URLs at that server before the menu scene loads. Replies come on the server's own
 * thread, so runUntil pumps frames with short sleeps until a condition holds or 20 seconds pass.
 * manifestFolder writes a changed copy of the built-in store table for the server to serve as a
 * newer manifest.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using pumpkin.core.events;
using pumpkin.core.net;
using pumpkin.core.serialization.json;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using StandInServer;
using Xunit;

/// The jobs that talk to the game server, run from the start's menu scene against the server stand-in.
public class ServerTests : GameTest
{
	/// <summary>
	/// xUnit makes one instance per test, so every test has its own server on its own port.
	/// </summary>
	readonly GameServer server = new GameServer(GameServer.freePort());

	public ServerTests() { server.Start(); }

	public override void Dispose()
	{
		// Stopped before the base cleanup runs.
		server.Stop();
		base.Dispose();
	}

	/// The start's menu scene, with the build pointing at this test's server.
	void startMenu()
	{
		// Set before the scene loads, so the menu's jobs use this server's URLs.
		BuildInfoBehaviour.setString("baseServerUrl", server.baseUrl);
		BuildInfoBehaviour.setString("versionQueryUrl", server.baseUrl + "/api/version");
		// Scenes are registered before the menu scene is loaded by name.
		Scenes.register();
		EngineHost.LoadScene(GameConstants.LEVEL_MENU);
	}

	/// Frames at about 1 ms each (the server answers on its own thread) until done holds.
	static void runUntil(Func<bool> done)
	{
		// A wall-clock deadline: done is checked before each frame, so a condition already true
		// runs no frame, and the 20 s limit fails the test with "timed out".
		DateTime end = DateTime.UtcNow.AddSeconds(20);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			EngineHost.RunFrame();
			Thread.Sleep(1);
		}
	}

	/// A manifest folder holding the store table with extra_life_1 at cost.
	string manifestFolder(string name, int cost)
	{
		// The folder is dataPath/server/name/levelData.
		string dir = Path.Combine(dataPath, "server", name, "levelData");
		Directory.CreateDirectory(dir);
		string table = File.ReadAllText(Path.Combine(EngineHost.resourcesPath, "levelData", "StoreItemEntry_all.json"));
		// String.Replace changes every entry written exactly as "purchaseCost": 100, ;
		// extra_life_1 costs 100 in the built-in data, so it is one of them. The file gets a
		// .bytes suffix.
		File.WriteAllText(Path.Combine(dir, "StoreItemEntry_all.json.bytes"), table.Replace("\"purchaseCost\": 100,", "\"purchaseCost\": " + cost + ","));
		// Returns the parent of levelData, the folder loadManifest is given.
		return Path.GetDirectoryName(dir);
	}

	/// <summary>
	/// Read from the store service's cached items; an extra_life_1 missing from them throws
	/// KeyNotFoundException.
	/// </summary>
	static int extraLifeCost() { return GameConfigComponent.instance.storeService.cachedStoreItemsDict["extra_life_1"].purchaseCost; }

	[Fact]
	public void EventsTrackedInTheMenuReachTheServer()
	{
		startMenu();
		// the menu screen's view, pushed after the 30 s interval
		runUntil(() => server.trackedEvents().Any(e => (string)e["id"] == GameConstants.TRACK_SCREEN && (string)e["d"]["name"] == "MenuScreen"));
		// The first tracked event carries the device's UUID.
		Assert.Equal(UUID.uuid, (string)server.trackedEvents()[0]["uid"]);
	}

	[Fact]
	public void TheConsolesManifestCodeGoesWithTheNextManifestCheck()
	{
		// The server logs each request from its own thread, so a concurrent queue collects them.
		System.Collections.Concurrent.ConcurrentQueue<string> requests = new System.Collections.Concurrent.ConcurrentQueue<string>();
		server.log = requests.Enqueue;
		// Saved before the menu loads, so the console is enabled there.
		new GameConfigVO { enableConsole = true }.saveToPrefs();
		startMenu();
		// The console commands: let 200 frames run, open the console with Tab, type
		// dev.manifest_code 7 and submit it.
		Program.run("frames 200");
		Program.run("key Tab");
		Program.run("type dev.manifest_code 7");
		Program.run("gui Submit");
		ManifestDownloaderComponent.instance.syncManifest(false);
		// The next manifest request is expected to carry dc=7.
		runUntil(() => requests.Any(r => r.Contains("&dc=7")));
	}

	[Fact]
	public void ANewerManifestIsInstalledAndItsDataUsed()
	{
		// The server holds a newer manifest whose extra_life_1 costs 42 before the game first
		// starts.
		server.loadManifest(manifestFolder("v2", 42));
		startMenu();
		runUntil(() => GameConfigComponent.instance && GameConfigComponent.instance.storeService != null && CongaUIController.instance && CongaUIController.instance.menu);
		Assert.Equal(server.manifestVersion, ManifestDownloaderComponent.instance.currentManifestVersion);
		Assert.Equal(42, extraLifeCost());

		// a later one is found on resume, and CongaRootMenu's sync installs it when the menu loads again
		server.loadManifest(manifestFolder("v3", 43));
		ManifestDownloaderComponent.instance.syncManifest(false);
		runUntil(() => ManifestDownloaderComponent.instance.newManifestSummary != null);
		CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU);
		runUntil(() => extraLifeCost() == 43);
		Assert.Equal(server.manifestVersion, ManifestDownloaderComponent.instance.currentManifestVersion);
	}

	/// The settings row opens the promo code box; the code typed there is redeemed and the reply shown.
	string redeem(string code)
	{
		MessageBoxScreen box = CongaUIController.instance.messageBoxInstance;
		MovieClip shown = box ? box.screen : null;
		// A box still on screen is dismissed first; shown is kept so the wait below can tell the
		// reply box from it.
		if (shown != null && shown.visible)
		{
			box.inner.getChildByName<MovieClip>("ok_btn").dispatchEvent(new MouseEvent(MouseEvent.CLICK));
			EngineHost.RunFrames(30);
		}
		CongaUIController.instance.showSettingScreen();
		EngineHost.RunFrame();
		// The settings button is found by its label text.
		find<BtnSingle>(b => b.getChildByName<MovieClip>("btn").getChildByName<TextField>("txt").text == "PROMO CODE").dispatchEvent(new MouseEvent(MouseEvent.CLICK));
		PromoCodeScreen promo = CongaUIController.instance.GetComponent<PromoCodeScreen>();
		// The code goes into the promo screen's message_txt field before OK is pressed.
		promo.inner.getChildByName<TextField>("message_txt").text = code;
		promo.inner.getChildByName<MovieClip>("ok_btn").dispatchEvent(new MouseEvent(MouseEvent.CLICK));
		// The lambda assigns box on each check; it waits for a visible box whose screen is not the
		// one dismissed above.
		runUntil(() => (box = CongaUIController.instance.messageBoxInstance) && box.screen != shown && box.screen.visible);
		// Given as "title: message", for example "DONE: Code redeemed".
		return box.inner.getChildByName<TextField>("title_txt").text + ": " + box.inner.getChildByName<TextField>("message_txt").text;
	}

	[Fact]
	public void APromoCodeFromTheSettingsGivesItsRewardOnce()
	{
		startMenu();
		runUntil(() => CongaUIController.instance && CongaUIController.instance.menu);
		int coins = GameConfigComponent.instance.playerProgress.coins;
		StoreItemPurchasStateVO owned;
		// The extra_life_1 count before redeeming, 0 if none is owned.
		int perks = GameConfigComponent.instance.playerProgress.purchasedItems.TryGetValue("extra_life_1", out owned) ? owned.count : 0;
		Assert.Equal("DONE: Code redeemed", redeem("coins500"));
		Assert.Equal(coins + 500, GameConfigComponent.instance.playerProgress.coins);
		// The new coin total is expected in the saved progress as well.
		Assert.Contains("\"coins\":" + (coins + 500), PlayerPrefs.GetString("PlayerProgressVO_local"));

		Assert.Equal("DONE: Code redeemed", redeem("FREEPERK"));
		Assert.Equal(perks + 1, GameConfigComponent.instance.playerProgress.purchasedItems["extra_life_1"].count);

		// Upper-case COINS500 and an unknown code both fail, and the coins stay at the single
		// +500.
		Assert.Equal("ERROR: Promocode failed", redeem("COINS500"));
		Assert.Equal("ERROR: Promocode failed", redeem("NO SUCH CODE"));
		Assert.Equal(coins + 500, GameConfigComponent.instance.playerProgress.coins);
	}

	[Fact]
	public void TheBetaCheckOffersANewerBuild()
	{
		startMenu();
		// Waits for the new-version offer among the GUI lines.
		runUntil(() => EngineHost.guiLines.Any(l => l.Contains("A new version is available")));
		EngineHost.PressGuiButton("Ignore this version");
		EngineHost.RunFrame();
		// Ignoring stores build id 2; the -1 default makes a missing value fail the assert.
		Assert.Equal(2, PlayerPrefs.GetInt("BetaUserCheckVersion.m_IgnoreBuildId", -1));
	}

	/// An rpc call as the framework's users write one: a URLLoader request to the call's endpoint.
	class LoaderCall : ServiceCall
	{
		public string url;

		public override void run()
		{
			URLLoader loader = new URLLoader();
			// With retryInterval 0, the loader is given no delay between retries.
			loader.retryInterval = 0;
			// A completed load decodes the reply as JSON and passes it on as the call's result; an
			// IO error passes its error and event on instead.
			loader.addEventListener(CoreEvent.COMPLETE, e => handleResultSuccess(JSON.decode(loader.text, true)));
			loader.addEventListener(IOErrorEvent.IO_ERROR, e => handleResultError(((IOErrorEvent)e).error, (IOErrorEvent)e));
			URLRequest request = new URLRequest();
			// Only methodName goes into the query string; the call's parameters are not sent.
			request.url = url + "?m=" + methodName;
			loader.load(request);
		}
	}

	class LoaderServiceManager : ServiceManager
	{
		public LoaderServiceManager(string baseUrl) : base(baseUrl) { }

		public override IServiceCall createServiceCallInstance(string endPoint, string methodName, IList callParams)
		{
			// methodName and callParams are not passed here; LoaderCall reads methodName from the
			// ServiceCall base.
			LoaderCall call = new LoaderCall();
			call.url = endPoint;
			return call;
		}
	}

	/// The manifest summary through NetworkService -> ServiceManager -> ServiceCall -> URLLoader.
	ServiceCall summaryCall(out ManifestSummaryVO summary, out string error)
	{
		ServiceManager manager = new LoaderServiceManager(server.baseUrl);
		manager.connect();
		// The out parameters cannot be used inside the lambda, so locals take the result and are
		// copied out once the call is complete.
		ManifestSummaryVO got = null;
		string err = null;
		ServiceCall call = (ServiceCall)new NetworkService(manager, GameConstants.URL_ENDPOINT_API_MANIFESTSUMMARY).rpc("getManifest");
		// A null event means success; otherwise its error, if it is a string, becomes the message.
		call.onResult<ManifestSummaryVO>((e, vo) => { got = vo; err = e == null ? null : e.error as string; });
		runUntil(() => call.isComplete);
		summary = got;
		error = err;
		return call;
	}

	[Fact]
	public void AnRpcCallGetsTheServersAnswer()
	{
		server.loadManifest(manifestFolder("v2", 42));
		ServiceCall call = summaryCall(out ManifestSummaryVO summary, out string error);
		Assert.True(call.isSuccess);
		Assert.Equal(server.manifestVersion, summary.version);
		Assert.Null(error);
	}

	[Fact]
	public void WithTheServerDownTheJobsFailSafely()
	{
		// The server is stopped before anything connects to it.
		server.Stop();
		ServiceCall call = summaryCall(out ManifestSummaryVO summary, out string error);
		Assert.False(call.isSuccess);
		Assert.Null(summary);
		// The failed call's error is expected to name the server's address.
		Assert.Contains(server.baseUrl, error);

		startMenu();
		runUntil(() => CongaUIController.instance && CongaUIController.instance.menu);
		// the built-in data is used
		Assert.Null(ManifestDownloaderComponent.instance.currentManifest);
		Assert.Equal(100, extraLifeCost());
		Assert.Equal("ERROR: Promocode failed", redeem("COINS500"));
		// Analytics is expected to record a failed push.
		runUntil(() => AnalyticsComponent.instance.lastPushError != null);
	}
}
