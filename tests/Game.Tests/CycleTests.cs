/*
 * Tests screen flow, missions, perks, pooled effects and the store on a menu-like setup: the
 * overlay camera, CoreApplication with GameConfigComponent as a child, the sound manager and
 * CongaUIController, run for three frames so the data tables are loaded. Modal screens stack in
 * ui.modalStack, and the top one is the active one. Missions and perks are built from the class
 * name held in their data entry. A pooled smoke effect is handed out again after it finishes. A
 * purchase with too few coins opens the out-of-coins box, whose cancel button goes back to the
 * store. Clicks go through click, which sends a CLICK event and runs one frame so its handlers
 * take effect.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using Xunit;

public class CycleTests : GameTest
{
	/// The app object with its config component (it loads the data files), the overlay camera,
	/// sound and the UI controller, as the menu scene holds them.
	public CycleTests()
	{
		GameObject cam = new GameObject("OverlayCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<MovieClipOverlayCameraBehaviour>();
		GameObject app = new GameObject("CoreApplication");
		app.AddComponent<CoreApplication>();
		GameObject config = new GameObject("GameConfigComponent");
		config.transform.parent = app.transform;
		config.AddComponent<GameConfigComponent>();
		new GameObject("GameSoundManager").AddComponent<GameSoundManager>();
		new GameObject("UI").AddComponent<CongaUIController>();
		EngineHost.RunFrames(3);
	}

	static void click(DisplayObject button)
	{
		button.dispatchEvent(new MouseEvent(MouseEvent.CLICK));
		EngineHost.RunFrames(1);
	}

	[Fact]
	public void PopUpsStackAndCloseBackToTheOneBelow()
	{
		CongaUIController ui = CongaUIController.instance;
		StoreScreen store = ui.showStoreScreen();
		PlayerLevelScreen level = ui.showPlayerLevel();
		// The frames let both screens finish opening before the stack is checked.
		EngineHost.RunFrames(2);

		Assert.Equal(new CongaUIScreen[] { store, level }, ui.modalStack);
		Assert.True(ui.isTopModal(level));
		Assert.False(ui.isTopModal(store));

		// Closing the top modal makes the one below it the top again.
		click(level.inner.getChildByName<MovieClip>("back_btn"));

		Assert.False(level.screenActive);
		Assert.True(ui.isTopModal(store));

		// A message box replaces the whole stack rather than going on top of it, so the store also
		// goes inactive.
		MessageBoxScreen box = ui.showMessageBox("T", "M");

		Assert.Equal(new CongaUIScreen[] { box }, ui.modalStack);
		Assert.False(store.screenActive);
	}

	[Fact]
	public void AMissionIsAddedByTheClassNameOfItsEntry()
	{
		// The player and intro behaviours are created before the manager, because missions are
		// built inside a level scene that holds both.
		new GameObject("Player").AddComponent<SnakeController>();
		new GameObject("Intro").AddComponent<LevelIntroBehaviour>();
		MissionManagerBehaviour manager = new GameObject("Missions").AddComponent<MissionManagerBehaviour>();
		MissionService missions = MissionService.instance;

		MissionBehaviour primary = manager.instanceMission(missions.getMissionByName("tut_1_primary"), new MissionStateVO());
		MissionEntryVO byNameEntry = missions.getMissionByName("day_4_by_name");
		MissionBehaviour byName = manager.instanceMission(byNameEntry, new MissionStateVO());

		Assert.IsType<Tutorial1Mission>(primary);
		Assert.Same(primary, manager.activePrimaryMission);
		// The entry's property table fills the mission's fields, so targetName comes from the
		// data, not from code.
		Assert.Equal("Fat Steve", Assert.IsType<KillCivilianByNameMission>(byName).targetName);
		Assert.Same(byNameEntry, byName.missionEntry);
		// The test expects null here, and no entry added to activeMissions.
		Assert.Null(manager.instanceMission(missions.getMissionByName("day_2_primary"), new MissionStateVO()));
		Assert.Equal(new[] { primary, byName }, manager.activeMissions);
	}

	[Fact]
	public void APerkIsAddedByTheClassNameOfItsStoreItem()
	{
		SnakeController snake = new GameObject("Player").AddComponent<SnakeController>();
		PerkManagerBehaviour manager = new GameObject("Perks").AddComponent<PerkManagerBehaviour>();
		StoreItemPurchasStateVO lives = new StoreItemPurchasStateVO("extra_life_1");
		lives.count = 2;

		// The purchase state count of 2 is copied to the snake as two extra zombie lives.
		PerkBehaviour perk = manager.instancePerk(lives, null);

		Assert.IsType<ExtraZombiePerk>(perk);
		Assert.Same(lives, perk.itemState);
		Assert.Equal(2, snake.zombieLives);
		Assert.Equal(new[] { perk }, manager.perks);
		// An item name with no store entry gives null and leaves the perk list as it was.
		Assert.Null(manager.instancePerk(new StoreItemPurchasStateVO("no_such_item"), null));
	}

	[Fact]
	public void APooledObjectIsReusedOnceReleased()
	{
		// The prefab builder gives the pooled effect a renderer and a 0.5-second lifetime.
		EngineHost.RegisterPrefab(GameConstants.FX_SMOKE_POP_PREFAB, delegate
		{
			GameObject fx = new GameObject("smokePop");
			fx.AddComponent<MeshRenderer>();
			fx.AddComponent<ExplosionBehaivour>().maxTime = 0.5f;
			return fx;
		});

		GameObject first = ExplosionBehaivour.create(GameConstants.FX_SMOKE_POP_PREFAB, 1);
		// The pool size passed here is 1, so while the first effect is still live a second request
		// gets null.
		Assert.Null(ExplosionBehaivour.create(GameConstants.FX_SMOKE_POP_PREFAB, 1));

		// Thirty frames are more than the 0.5 s maxTime, so the effect finishes and disables
		// itself.
		EngineHost.RunFrames(30);
		Assert.False(first.GetComponent<ExplosionBehaivour>().enabled);

		GameObject again = ExplosionBehaivour.create(GameConstants.FX_SMOKE_POP_PREFAB, 1);

		// The released object is handed out again, with its behaviour and renderer enabled again.
		Assert.Same(first, again);
		Assert.True(again.GetComponent<ExplosionBehaivour>().enabled);
		Assert.True(again.GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void TheStoreRowRefusesAPurchaseWithTooFewCoinsAndTheOutOfCoinsBoxLeadsBackToTheStore()
	{
		CongaUIController ui = CongaUIController.instance;
		PlayerProgressVO progress = GameConfigComponent.instance.playerProgress;
		StoreItemEntryVO item = StoreService.instance.getItem("bomb_proof_1");
		StoreScreen store = ui.showStoreScreen();
		EngineHost.RunFrames(2);
		// One coin short of the price, so the purchase must be refused.
		progress.coins = item.purchaseCost - 1;

		click(store.itemRows.Find(r => r.item == item).buy_btn);

		// A refused purchase leaves both the coins and the item count unchanged.
		Assert.Equal(item.purchaseCost - 1, progress.coins);
		Assert.Equal(0, progress.getPurchaseItemCount(item.name));
		MessageBoxScreen box = ui.messageBoxInstance;
		Assert.Equal("swf/ui/store_screen.swf:OutOfCoinsScreen", box.messageBoxMc);
		Assert.Equal(new CongaUIScreen[] { box }, ui.modalStack);

		// Cancel on the out-of-coins box reopens the store as the only modal and makes it active
		// again.
		click(box.inner.getChildByName<MovieClip>("cancel_btn"));

		Assert.Equal(new CongaUIScreen[] { store }, ui.modalStack);
		Assert.True(store.screenActive);
	}
}
