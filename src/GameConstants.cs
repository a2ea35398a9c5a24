/*
 * Holds the game's shared tuning numbers and lookup strings as public static fields on one class:
 * Flash movie symbol paths (a .swf file path, a colon, then a symbol name), prefab resource paths,
 * event and tracking codes, store item classes, server endpoint paths, promo action codes and
 * achievement identifiers with their target counts. Several fields are built from fields declared
 * above them, so their values are fixed once, when the static initializers run top to bottom. No
 * field is const or readonly, so any code can reassign them, and any caller can change the arrays'
 * contents in place.
 */
using UnityEngine;

/// <summary>
/// The class is not static, so it can be instantiated, but every member is static and is reached
/// through the type name, as ITEMCLASS_PERKS does with GameConstants.USABLE_PERK.
/// </summary>
public class GameConstants
{
	/// <summary>
	/// Starts one below MAX_LOADOUT_SLOTS, declared further down (3 against 4).
	/// </summary>
	public static int DEFAULT_LOADOUT_SLOTS = 3;
	public static int DEFAULT_COINS = 1000;
	/// <summary>
	/// Upper bounds used as plain integers; nothing in this class checks other values against them.
	/// </summary>
	public static int MAX_LEVELS = 99;
	public static int MAX_COLLECTABLES = 512;
	public static int MAX_ACTIVE_MISSIONS = 3;

	// New Game Types
	public static string GAMETYPE_CHECKPOINT	= "gt_cp";

	/// <summary>
	/// World codes; each must stay distinct from the other two for the codes to tell the worlds
	/// apart.
	/// </summary>
	public static string WORLD_W1 			= "w1";
	public static string WORLD_W2 			= "w2";
	public static string WORLD_W3 			= "w3";

	/// <summary>
	/// USABLE_PERK is copied into ITEMCLASS_PERKS during static initialization, so a runtime
	/// reassignment of USABLE_PERK leaves ITEMCLASS_PERKS holding the old value.
	/// </summary>
	public static string USABLE_PERK		= "USABLE_PERK";
	public static string PLAYERENHANCE_PERK	= "PLAYERENHANCE_PERK";

	/// <summary>
	/// Item identifiers for the starting head, body and first slot item.
	/// </summary>
	public static string PLAYERDEFAULT_BODY_ITEM		= "clothing_default_body";
	public static string PLAYERDEFAULT_HEAD_ITEM		= "clothing_default_head";
	public static string PLAYERDEFAULT_SLOT_ITEM_1		= "extra_life_1";
	
	/// <summary>
	/// Symbol paths in this class follow the pattern file path, colon, symbol name; the part before
	/// the colon is the .swf file, as the concatenated fields below show.
	/// </summary>
	public static string SHARED_FONTS_SWF					= "swf/ui/fonts_1.swf";
	public static string SHARED_UI_SWF						= "swf/ui/ui_shared_1.swf";
	
	/// <summary>
	/// MENU_MC repeats the MENU_SWF text instead of concatenating it, so editing one does not
	/// update the other.
	/// </summary>
	public static string MENU_SWF							= "swf/cutscenes/start_screen_afx.swf";
	public static string MENU_MC							= "swf/cutscenes/start_screen_afx.swf:Screen_Widescreen";
	
	public static string UNISWFSPLASH_SWF					= "swf/ui/uniswfsplash.swf";
	public static string UNISWFSPLASH_MC					= "swf/ui/uniswfsplash.swf:LogoSlpash";
	
	
	public static string ZNAKE_MENU_MC						= "swf/znake/znakeMenu.swf:MenuScreen";
	
	public static string HUD_SWF							= "swf/ui/game_hud.swf";
	/// <summary>
	/// HUD_SWF must stay declared above this line: C# runs static initializers in textual order,
	/// and a field declared later would still be null here, leaving just ":HUD".
	/// </summary>
	public static string HUD_MC								= HUD_SWF + ":HUD";
	
	public static string LEVELINFO_SWF						= "swf/ui/levelinfo_screen.swf";
	/// <summary>
	/// Built from LEVELINFO_SWF, which is declared just above it, as the ordering rule for HUD_MC
	/// requires.
	/// </summary>
	public static string LEVELINFO_MC						= LEVELINFO_SWF + ":LevelInfoScreen";
	public static string PLAYER_LEVEL_MC					= "swf/ui/levelup_screen.swf:PlayerLevelScreen";
	public static string LEVEL_UP_MC						= "swf/ui/levelup_screen.swf:LevelUpScreen";
	public static string NEW_BEST_SCORE_MC					= "swf/ui/levelup_screen.swf:NewBestScoreScreen";
	public static string LEVEL_UP_ZOMBIECOINSCOUNTER_MC		= "swf/ui/levelup_screen.swf:IncZombieCoinsCountContainer";
	public static string STORE_MC							= "swf/ui/store_screen.swf:StoreScreen";
	public static string STORE_HINT_OVERLAY_MC				= "swf/ui/store_screen.swf:StoreHintPromtMessage1Screen";
	
	public static string STORE_ITEM_MC						= "swf/ui/store_screen.swf:StoreItemRow";
	
	public static string STORE_ITEM_HEADER_PERKS_MC			= "swf/ui/store_screen.swf:SectionHeaderPerks";
	public static string STORE_ITEM_HEADER_COINS_MC			= "swf/ui/store_screen.swf:SectionHeaderCoins";
	public static string STORE_ITEM_HEADER_CLOTHING_MC		= "swf/ui/store_screen.swf:SectionHeaderClothing";
	
	public static string LEVEL_END_SWF						= "swf/ui/levelend_screen.swf";
	/// <summary>
	/// Both symbols take the file from LEVEL_END_SWF, so renaming that file needs only one edit.
	/// </summary>
	public static string LEVEL_END_MC						= LEVEL_END_SWF + ":LevelEndScreen";
	public static string LEVEL_END_ZOMBIECOINSCOUNTER_MC	= LEVEL_END_SWF + ":ZombieCoinsCountContainer";
	
	public static string PAUSESCREEN_MC						= "swf/ui/pause_screen.swf:GamePauseScreen";
	/// <summary>
	/// All three message boxes are symbols inside SHARED_UI_SWF, which is declared near the top and
	/// so is already set when these run.
	/// </summary>
	public static string MESSAGEBOX1_MC						= SHARED_UI_SWF + ":MessageBox1";
	public static string MESSAGEBOX2_MC						= SHARED_UI_SWF + ":MessageBox2"; // popup with option for user to go to a webpage
	public static string PROMOCODEBOX_MC					= SHARED_UI_SWF + ":PromoCodeMessageBox1"; // PromoCode message box
	
	
	
	public static string MAP_SCREEN_MC						= "swf/ui/conga_map.swf:MapScreen";
	public static string MAP_HUD_SCREEN_MC					= "swf/ui/map_hud.swf:MapHud";
	
	public static string SPEECH_BUBBLE						= "swf/cutscenes/speech_bubble.swf:SpeechBubble";
	
	/// <summary>
	/// Holds a colon-joined file and symbol path like the _MC fields, built from HUD_SWF.
	/// </summary>
	public static string START_MESSAGE_SWF					= HUD_SWF + ":StartMessage";
	
	/// <summary>
	/// Three kill message symbols in the HUD file, one each for the X2, X3 and X4 cases.
	/// </summary>
	public static string KILL_MSG_X2						= HUD_SWF + ":DoubleKill";
	public static string KILL_MSG_X3						= HUD_SWF + ":MegaKill";
	public static string KILL_MSG_X4						= HUD_SWF + ":GoresomeAnim";
	
	public static string PROGRESS_ICON_BRAIN				= "swf/ui/mission_icons.swf:BrainIcon";
	public static string PROGRESS_ICON_PORTAL				= "swf/ui/mission_icons.swf:PortalIcon";

	
	public static string LEVEL_UNLOCKED_MC					= "swf/ui/unlocks.swf:LevelUnlockScreen";
	public static string LEVELSURVIVAL_UNLOCKED_MC			= "swf/ui/unlocks.swf:LevelSkirmishUnlockScreen";
	public static string TOWN_UNLOCKED_MC					= "swf/ui/unlocks.swf:TownUnlockScreen";
	
	public static string MAP_HAND_MARKER_MC					= "swf/ui/conga_map.swf:HandMarker";
	
	/// <summary>
	/// Writes the HUD file path out in full instead of using HUD_SWF, so the two must be kept in
	/// step by hand.
	/// </summary>
	public static string HUD_PROGRESS_BAR_MC				= "swf/ui/game_hud.swf:ObjectiveProgressBar";
	
	/// <summary>
	/// These four repeat the LEVELINFO_SWF text in full; changing that field does not move them.
	/// </summary>
	public static string LEVELSKIRMISH_SCREEN_MC			= "swf/ui/levelinfo_screen.swf:LevelSkirmishScreen";
	public static string STATS_SCREEN_MC					= "swf/ui/levelinfo_screen.swf:LevelStatsScreen";
	public static string STATS_LEVEL_HEADER_MC				= "swf/ui/levelinfo_screen.swf:StatLevelHeaderRow";
	public static string STATS_STAT_ROW1_MC					= "swf/ui/levelinfo_screen.swf:StatRow1";
	
	public static string LOADING_SCREEN_ANIMATED1_MC		= "swf/ui/ui_shared_1.swf:LoadingAnimated1";

	public static string CREDITS_SCREEN_MC					= "swf/ui/credits_shared.swf:CreditsScreen";
	
	public static string SETTINGS_MC						= "swf/ui/settings_screen.swf:SettingScreen";
	public static string SETTINGS_SLIDER_MC					= "swf/ui/settings_screen.swf:BtnSlider";
	public static string SETTINGS_HEADER_MC					= "swf/ui/settings_screen.swf:Header1";
	public static string SETTINGS_TOGGLE_MC					= "swf/ui/settings_screen.swf:BtnToggle";
	public static string SETTINGS_SOUND_MC					= "swf/ui/settings_screen.swf:SoundOptionsRow";

	/// <summary>
	/// A factor of 1.0 leaves the size unchanged.
	/// </summary>
	public static float LEVELEND_ITEM_ICON_SCALE			= 1.0f;

	/// <summary>
	/// All gamble symbols come from one file; the folder and file name must match the asset path
	/// exactly as written.
	/// </summary>
	public static string GAMBLE_CONTAINER					= "swf/routlette/routlette_ui.swf:GambleContainer";
	public static string GAMBLE_PLACEBET					= "swf/routlette/routlette_ui.swf:PlaceBet";
	public static string GAMBLE_WINNER						= "swf/routlette/routlette_ui.swf:WinInner";
	public static string GAMBLE_LOSE						= "swf/routlette/routlette_ui.swf:LoseInner";
	public static string GAMBLE_ZOMBIECOINSCOUNTER_MC		= "swf/routlette/routlette_ui.swf:ZombieCoinsCountContainer";
	
	/// <summary>
	/// Resource paths without a file extension.
	/// </summary>
	public static string MISSION_EXIT_PORTAL				= "Prefabs/ExitPortal";
	public static string DEFAULT_PICKUP_SELECTOR			= "default";
	public static string DEFAULT_PICKUP_CIV_DESTORY_SELECTOR = "civ_destroy";
	public static string PICKUP_TEMPLATE					= "prefabs/pickupTemplate";
	
	/// <summary>
	/// The same effect is listed twice, once as a symbol path and once as a prefab path.
	/// </summary>
	public static string FX_SMOKE_POP_MC					= "swf/game_shared1.swf:smoke_pop";
	public static string FX_SMOKE_POP_PREFAB				= "prefabs/fx/smokePop";
	
	/// <summary>
	/// Unlike most symbol fields, the file and the symbol are kept in two fields instead of one
	/// colon-joined string.
	/// </summary>
	public static string FX_ALERT_ICON_SWF  = "swf/game_shared1.swf";
	public static string FX_ALERT_ICON_SYMBOL = "civilian_alert";
	
	/// <summary>
	/// Three prefab paths, so valid indices run from 0 to 2.
	/// </summary>
	public static string[] FX_BLOOD_STAIN_PREFABS = new string[] {	"prefabs/fx/blood_stain_1",
																	"prefabs/fx/blood_stain_2",
																	"prefabs/fx/blood_stain_3" };
	
	public static string LEVEL_MENU							= "menu";
	public static string LEVEL_GAMBLE						= "routlette_1";
	
	
	public static int TOTAL_CIVILIAN_PREFABS				= 10;
	
	/// <summary>
	/// A minimum and maximum pair; the minimum stays below the maximum (10 against 30).
	/// </summary>
	public static float CIV_RAND_BARK_MIN_TIME				= 10.0f;
	public static float CIV_RAND_BARK_MAX_TIME				= 30.0f;
	
	public static float CIV_RAND_MIN_SINCE_LAST_SPEECH		= 5.0f;
	
	/// <summary>
	/// Six bark lines, so valid indices run from 0 to 5.
	/// </summary>
	public static string[] CIV_RAND_BARK_STRINGS			= new string[] {
																				"AAAAAAAGH!",
																				"ZOMBIES!!",
																				"HELP!",
																				"WTF",
																				"OMG",
																				"JOHN!"
																			};
	
	public static int MAX_LOADOUT_SLOTS						= 4;
	/// <summary>
	/// Both limits are 256 and are stored separately, so either can change without the other.
	/// </summary>
	public static int MAX_ACTIVE_PREFABS						= 256;
	public static int MAX_ALLOC_PREFABS						= 256;
	
	
	public static string ZOMBIE_TEMPLATE_PREFAB				= "prefabs/ZombieTemplate";
	
	
	public static int DEFAULT_START_ZOMBIE_COUNT			= 10;
	
	/// <summary>
	/// Each event string equals its own field name.
	/// </summary>
	public static string EVT_LIFELOST						= "EVT_LIFELOST";
	public static string EVT_CIVILIAN_COLLECTED				= "EVT_CIVILIAN_COLLECTED";
	
	/// <summary>
	/// Eleven entries, so valid indices run from 0 to 10.
	/// </summary>
	public static string[] NPC_CIVILIAN_NAMES_MALE			= new string[]	{
																"Joe",
																"Charlie",
																"James",
																"Flappers",
																"John",
																"Mike",
																"Kevin",
																"Dan",
																"Henry",
																"Duke",
																"Fat Steve"
																
															};
	/// <summary>
	/// Two entries each here and in the next array, so valid indices are 0 and 1.
	/// </summary>
	public static string[] NPC_CIVILIAN_NAMES_FEMALE		= new string[]	{
																"Stephanie",
																"Jude"
																
															};
	public static string[] NPC_CIVILIAN_NAMES_CHICKEN		= new string[]	{
																"Sparky",
																"Geoff"
																
															};
	
	/// <summary>
	/// Three values that step down by 0.05 from zero: 0, -0.05, -0.10.
	/// </summary>
	public static float[] NPC_CIVILIAN_RADIUS				= new float[] { 
																0.0f,
																-0.05f,
																-0.10f
															};

	/// <summary>
	/// Name of a scene object, held as a string.
	/// </summary>
	public static string OBJECT_LEVEL_BOUNDS_NAME			= "LevelRestriction";

	/// <summary>
	/// The slow speed is 60 percent of the normal speed (45 / 75 = 0.6).
	/// </summary>
	public static float PLAYERSPEED_SLOW 					= 45.0f;
	public static float PLAYERSPEED_NORMAL 					= 75.0f;

	public static string PRELOAD_PICKUPS_MC					= "swf/items/pickups_1.swf:CollectionItems";

	/// <summary>
	/// Named in lower camel case, unlike its neighbours, but it is an ordinary static int like the
	/// rest.
	/// </summary>
	public static int completeZombieCoinsPerZombie 			= 10;
	
	// tutorial props
	public static string TUT_START_CIV_DRONE_PREFAB			= "prefabs/tutorial/TutCivZombieDrone5"; // drone
	public static string TUT_START_TURN_CIV_PREFAB			= "prefabs/civi_1";
	public static string TUT_PICKUP1						= "prefabs/tutorial/TutPickup1";
	public static string TUT_ZOMBIE_DRONE1					= "prefabs/ZombieDrone4";
	/// <summary>
	/// Two civilian prefab paths, at indices 0 and 1.
	/// </summary>
	public static string[]	TUT_KILL_CIV_PREFABS	= {	"prefabs/civi_2", 
														"prefabs/civi_3", 
													};
	public static string TUT_SWIPEBACK1						= "prefabs/tutorial/TutorialSwipeBack";
	
	// skins
	
	public static string SKIN_HEAD_1						= "swf/skins_heads.swf:head_smiley";
	/// <summary>
	/// All thirteen head symbols live in a single file, so each path differs only after the colon.
	/// </summary>
	public static string SKIN_HEAD_2						= "swf/skins_heads.swf:head_screamer";
	public static string SKIN_HEAD_3						= "swf/skins_heads.swf:head_gambler";
	public static string SKIN_HEAD_4						= "swf/skins_heads.swf:head_fireproof";
	public static string SKIN_HEAD_5						= "swf/skins_heads.swf:head_bombkit";
	public static string SKIN_HEAD_6						= "swf/skins_heads.swf:head_american_footballer";
	public static string SKIN_HEAD_7						= "swf/skins_heads.swf:head_Jimmy";
	public static string SKIN_HEAD_8						= "swf/skins_heads.swf:head_afro";
	public static string SKIN_HEAD_9						= "swf/skins_heads.swf:head_cap";
	public static string SKIN_HEAD_10						= "swf/skins_heads.swf:head_farmer";
	public static string SKIN_HEAD_11						= "swf/skins_heads.swf:head_gangsta";
	public static string SKIN_HEAD_12						= "swf/skins_heads.swf:head_box";
	public static string SKIN_HEAD_13						= "swf/skins_heads.swf:head_troll";
	
	/// <summary>
	/// Filled once from the thirteen head fields when the class initializes; reassigning a
	/// SKIN_HEAD_n field later does not change this array, and a new head needs both its own field
	/// and an entry here.
	/// </summary>
	public static string[] SKIN_HEAD_ALL					= new string[] {SKIN_HEAD_1, SKIN_HEAD_2, SKIN_HEAD_3, SKIN_HEAD_4, 
		SKIN_HEAD_5, SKIN_HEAD_6, SKIN_HEAD_7, SKIN_HEAD_8, SKIN_HEAD_9, SKIN_HEAD_10, SKIN_HEAD_11, SKIN_HEAD_12, SKIN_HEAD_13};
	
	/// <summary>
	/// Body symbols are spread across three files, so the file part changes from entry to entry.
	/// </summary>
	public static string SKIN_BODY_1						= "swf/zom_outfits_1.swf:body_yellow";
	public static string SKIN_BODY_2						= "swf/zom_outfits_1.swf:body_screamer";
	public static string SKIN_BODY_3						= "swf/skins_bodies_1.swf:body_gambler";
	public static string SKIN_BODY_4						= "swf/skins_bodies_1.swf:body_fireproof";
	public static string SKIN_BODY_5						= "swf/skins_bodies_1.swf:body_bombkit";
	public static string SKIN_BODY_6						= "swf/skins_bodies_1.swf:body_american_footballer";
	public static string SKIN_BODY_7						= "swf/skins_bodies_1.swf:body_tracksuit";
	public static string SKIN_BODY_8						= "swf/skins_bodies_2.swf:body_elvis";
	public static string SKIN_BODY_9						= "swf/skins_bodies_2.swf:body_tshirt";
	public static string SKIN_BODY_10						= "swf/skins_bodies_2.swf:body_farmer";
	public static string SKIN_BODY_11						= "swf/skins_bodies_2.swf:body_gangsta";
	
	/// <summary>
	/// Eleven entries copied from the body fields at initialization, so it has the same snapshot
	/// behaviour as SKIN_HEAD_ALL.
	/// </summary>
	public static string[] SKIN_BODY_ALL					= new string[] {SKIN_BODY_1, SKIN_BODY_2, SKIN_BODY_3, SKIN_BODY_4, SKIN_BODY_5, 
		SKIN_BODY_6, SKIN_BODY_7, SKIN_BODY_8, SKIN_BODY_9, SKIN_BODY_10, SKIN_BODY_11};

	// store item classes
	
	public static string ITEMCLASS_PERKS						= GameConstants.USABLE_PERK;
	/// <summary>
	/// Store class tags; the perks class just above reuses the perk tag, while these two have their
	/// own strings.
	/// </summary>
	public static string ITEMCLASS_CLOTHING					= "CLOTHING";
	public static string ITEMCLASS_COINS_PREMIUM_PURCHASE	= "COINS_PREMIUM_PURCHASE";
	
	// server endpoints
	public static string URL_ENDPOINT_API_TRACK				= "/api/track"; // append extra js dict data as /?data={....}
	public static string URL_ENDPOINT_API_MANIFESTSUMMARY	= "/api/manifestSummary"; // append /?sign={ios/android/osx}
	
	public static string URL_ENDPOINT_API_REDEEMPROMO		= "/api/redeemPromo"; // append extra js dict data as /?data={..., "promocode":"my-promo-code-123"}
	
	public static string URL_ENDPOINT_API_NOTIFYPURCHASE	= "/api/notifyPurchase"; // append extra js dict data as /?data={..., }
	
	// tracking strings
	public static string TRACK_SCREEN				= "scr";
	/// <summary>
	/// Every tracking code in this block differs from all the others; the stored value, not the
	/// field name, is the code, so the field TRACK_PURCHAES_ITEM_SUCCESS holds
	/// "purchasitem_success".
	/// </summary>
	public static string TRACK_LEVEL_PLAY			= "lplay";
	public static string TRACK_INIT					= "init";
	public static string TRACK_LEVEL_COMPLETE		= "lcomplete";
	public static string TRACK_LEVEL_FAIL			= "lfail";
	public static string TRACK_ZOMBIE_DEATH			= "zdeath";
	public static string TRACK_PAUSE_EXIT			= "pauseexit";
	public static string TRACK_PURCHAESMANAGER_ORDER_BEGIN			= "purchasemgr_begin";
	public static string TRACK_PURCHAESMANAGER_ORDER_COMPLETE		= "purchasemgr_complete";
	public static string TRACK_PURCHAESMANAGER_ORDER_FAIL			= "purchasemgr_fail";
	public static string TRACK_PURCHAES_ITEM_INSUFFICIENT_COINS		= "purchasitem_insufficient_coins";
	public static string TRACK_ROULETTE_INSUFFICIENT_COINS			= "roulette_insufficient_coins";
	public static string TRACK_PURCHAES_ITEM_SUCCESS		= "purchasitem_success";
	public static string TRACK_STORE_EQUIP_ITEM				= "store_equip_item";
	public static string TRACK_GAMEPERF						= "gameperf";
	public static string TRACK_DEV_IDENT					= "dev_ident";
	public static string TRACK_TUT_RESTART					= "tut_restart";
	public static string TRACK_PERK_USE						= "perk_use";
	public static string TRACK_PERK_USE_AND_EXPIRE			= "perk_use_expire";
	public static string TRACK_PERK_ASSIGN					= "perk_assign";
	public static string TRACK_MISSION_START				= "mission_start";
	public static string TRACK_MISSION_COMPLETE				= "mission_complete";
	public static string TRACK_CAM_ORTHO_SET				= "cam_ortho";
	public static string TRACK_DAMAGEINFO					= "dmg_info";
	public static string TRACK_ROULETTE_WIN					= "roulette_win";
	public static string TRACK_ROULETTE_LOSE				= "roulette_lose";
	public static string TRACK_COINS_UPDATE					= "coins_upd";
	public static string TRACK_OPEN_EXT_URL					= "ext_url";
	public static string TRACK_OPEN_INT_URL					= "int_url";
	public static string TRACK_SOUND_MUTE					= "sndmute";
	public static string TRACK_LEVEL_UP						= "level_up";
	public static string TRACK_UNLOCK_LEVEL					= "unlock_level";
	public static string TRACK_UNLOCK_TOWN					= "unlock_town";
	public static string TRACK_BANNER_PRESENT				= "banner_present";
	public static string TRACK_BANNER_CLICK					= "banner_click";
	public static string TRACK_BANNER_CLOSE					= "banner_close";
	public static string TRACK_APP_MINIMISE_TIME			= "app_minimise_time";
	public static string TRACK_APP_PROMOREDEEM_TRY			= "promo_redeem_try";
	public static string TRACK_APP_PROMOREDEEM_FAIL			= "promo_redeem_fail";
	public static string TRACK_APP_PROMOREDEEM_OK			= "promo_redeem_ok";
	
	public static string TRACK_iADDBANNERCLICK				= "iAd_clk";
	public static string TRACK_iADDBANNERCREATE				= "iAd_create";
	
	/// <summary>
	/// Short codes for manifest and score events, in the same style as the tracking block above.
	/// </summary>
	public static string TRACK_MANIFEST_INSTALL				= "mf_install";
	public static string TRACK_MANIFEST_DEFAULTOFFLINE		= "mf_offline";
	public static string TRACK_GAMECENTERSUBMITRESULT		= "gc_submitres";
	public static string TRACK_GAMECENTERSHOWLEADERBOARD	= "gc_showleaderboard";
	public static string TRACK_GAMECENTER_ACHIEVEMENT		= "gc_ach";
	
	/// <summary>
	/// Behaviour names as strings, one for the standard skirmish and one for the other variant.
	/// </summary>
	public static string DEFAULT_SKIRMISH_BEHAVIOUR			= "Skirmish1Mission";
	public static string DEFAULT_ZNAKE_SKIRMISH_BEHAVIOUR	= "ZnakeSkirmish1Mission";
	
	// new social (unitysocial)
	public static string SOCIAL_UNITYSOCIAL_PREF_STATE		= "unitysocial_disable_state";
	/// <summary>
	/// Three distinct values, 0, 1 and 2, so a stored int maps to exactly one state; the key string
	/// above is kept separate from these values.
	/// </summary>
	public static int SOCIAL_UNITYSOCIAL_UNDEFINED			= 0;
	public static int SOCIAL_UNITYSOCIAL_LASTSUCCESS		= 1;
	public static int SOCIAL_UNITYSOCIAL_LASTFAIL			= 2;
	// UnitySocial leaderboards
	public static string SOCIAL_LEADERBOARD_TOWN_LEADBOARD_FMT = GameProductConstants.BUNDLE_ID + ".town_{0:D}_topscores";
	
	// speech / barks
	public static int SPEECH_PRIORITY_CIVBARK				= 0;
	/// <summary>
	/// Numeric priorities, with the civilian bark at 0 below the objective at 3; the values leave
	/// room for levels in between.
	/// </summary>
	public static int SPEECH_PRIORITY_OBJECTIVE				= 3;
	
	// Credits level
	public static string CREDITS_LEVEL						= "credits";
	
	/// <summary>
	/// Credits symbols sit in the same file as the map screen and map hand marker.
	/// </summary>
	public static string CREDITS_MC							= "swf/ui/conga_map.swf:Town_credits";
	public static string CREDITS_VTILE_MC 					= "swf/ui/conga_map.swf:Town_credits_VTile1";
	public static string CREDITS_CREDITTHANKS_RIGHT			= "swf/ui/conga_map.swf:CreditThanksNameRight";
	
	// character ids
	public static int CIV_CHARID_1							= 1;
	/// <summary>
	/// Each ID equals its numeric suffix, from 1 to 12.
	/// </summary>
	public static int CIV_CHARID_2							= 2;
	public static int CIV_CHARID_3							= 3;
	public static int CIV_CHARID_4							= 4;
	public static int CIV_CHARID_5							= 5;
	public static int CIV_CHARID_6							= 6;
	public static int CIV_CHARID_7							= 7;
	public static int CIV_CHARID_8							= 8;
	public static int CIV_CHARID_9							= 9;
	public static int CIV_CHARID_10							= 10;
	public static int CIV_CHARID_11							= 11;
	public static int CIV_CHARID_12							= 12;

	/// <summary>
	/// Promo action codes must stay distinct; the last two are far from the 1 to 3 run, so these
	/// are codes and not a dense range.
	/// </summary>
	public static int PROMO_ACTION_GIVECOINS				= 1;
	public static int PROMO_ACTION_GIVEITEM					= 2;
	public static int PROMO_ACTION_UNLOCK_LEVEL				= 3;
	public static int PROMO_ACTION_UNLOCK_ALL				= 666;
	public static int PROMO_ACTION_ENABLE_CONSOLE			= 86815;
	
	// achievements
	public static string ACHIEVEMENT_HIT_X_WALLS_1			= GameProductConstants.BUNDLE_ID + ".hit_x_walls_1";
	/// <summary>
	/// Each single-element array holds the one target count for the identifier above it; the
	/// identifier is built from GameProductConstants.BUNDLE_ID and the suffix.
	/// </summary>
	public static int[] ACHIEVEMENT_HIT_X_WALLS_TOTALS		= new int[] { 20 };
	public static string ACHIEVEMENT_HIT_X_HAY_1			= GameProductConstants.BUNDLE_ID + ".hit_x_hay_1";
	public static int[] ACHIEVEMENT_HIT_X_HAY_TOTALS		= new int[] { 30 };
	public static string ACHIEVEMENT_HIT_X_SELF_1			= GameProductConstants.BUNDLE_ID + ".hit_x_self_1";
	public static int[] ACHIEVEMENT_HIT_X_SELF_TOTALS		= new int[] { 50 };
	public static string ACHIEVEMENT_HIT_X_HEDGE_1			= GameProductConstants.BUNDLE_ID + ".hit_x_hedge_1";
	public static int[] ACHIEVEMENT_HIT_X_HEDGE_TOTALS		= new int[] { 20 };
	public static string ACHIEVEMENT_MINE_DISARM_1			= GameProductConstants.BUNDLE_ID + ".mine_disarm_1";
	public static int[] ACHIEVEMENT_MINE_DISARM_TOTALS		= new int[] { 50 };
	public static string ACHIEVEMENT_MINE_DEATH_1			= GameProductConstants.BUNDLE_ID + ".mine_death_1";
	public static int[] ACHIEVEMENT_MINE_DEATH_TOTALS		= new int[] { 50 };
	public static string ACHIEVEMENT_LEVEL_COIN_MAX_1		= GameProductConstants.BUNDLE_ID + ".level_coin_max_1";
	public static string ACHIEVEMENT_LEVEL_COIN_MAX_2		= GameProductConstants.BUNDLE_ID + ".level_coin_max_2";
	/// <summary>
	/// Two counts, 50 and 100, one for each of the two coin identifiers above, in the same order.
	/// </summary>
	public static int[] ACHIEVEMENT_LEVEL_COIN_MAX_CNTS		= new int[] { 50, 100 };
	public static string ACHIEVEMENT_LEVEL_ZOMBIE_MAX_1		= GameProductConstants.BUNDLE_ID + ".level_zombie_max_1";
	public static string ACHIEVEMENT_LEVEL_ZOMBIE_MAX_2		= GameProductConstants.BUNDLE_ID + ".level_zombie_max_2";
	public static string ACHIEVEMENT_LEVEL_ZOMBIE_MAX_3		= GameProductConstants.BUNDLE_ID + ".level_zombie_max_3";
	public static string ACHIEVEMENT_LEVEL_ZOMBIE_MAX_4		= GameProductConstants.BUNDLE_ID + ".level_zombie_max_4";
	public static string ACHIEVEMENT_LEVEL_ZOMBIE_MAX_5		= GameProductConstants.BUNDLE_ID + ".level_zombie_max_5";
	/// <summary>
	/// Five counts rising by 50 (50, 100, 150, 200, 250), one for each identifier from _1 to _5, in
	/// order.
	/// </summary>
	public static int[] ACHIEVEMENT_LEVEL_ZOMBIE_MAX_CNTS	= new int[] { 50, 100, 150, 200, 250 };

}
