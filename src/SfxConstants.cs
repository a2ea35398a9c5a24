/*
 * Holds the game's sound ids as public static strings, string arrays of ids for random picks, and
 * a map from intro clip sounds to ids, and redirects them all once the sound settings are loaded.
 * remapSounds walks every public static string and string[] field by reflection and passes each id
 * through remapSound. remapSound looks the id up in GameSoundManager.instance.globalSoundSettings
 * and returns that entry's sfxUri when it has one, or else the id unchanged. The intro map is
 * rewritten in a separate pass after the fields. Code that reads an id before remapSounds runs
 * gets the default id; reads after it get the redirected one.
 */
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Sound ids. Each names an entry of soundSettings.json (its volume) and the clip that plays,
/// Resources/sounds/&lt;id&gt;. An entry whose sfxUri names another sound redirects the id to that
/// sound, see remapSounds.
/// </summary>
public class SfxConstants
{
	// music
	public static string MUSIC_CREDITS = "music_credits";
	/// <summary>
	/// None of these fields is const or readonly, which is what lets remapSounds overwrite them
	/// through FieldInfo.SetValue.
	/// </summary>
	public static string MUSIC_INTRO = "music_intro";
	public static string MUSIC_MAP = "music_map";

	// confirm
	public static string SFX_CONFIRM_COMBO_X_2 = "confirm_combo_x_2";
	public static string SFX_CONFIRM_COMBO_X_3 = "confirm_combo_x_3";
	public static string SFX_CONFIRM_COMBO_X_4 = "confirm_combo_x_4";
	public static string SFX_CONFIRM_PURCHASE_THANKS = "confirm_purchase_thanks";

	// endlevel
	public static string SFX_ENDLEVEL_CASHIN_BTN_CLICK1 = "endlevel_cashin_btn_click1";
	public static string SFX_ENDLEVEL_COUNT_COLLECTION1 = "endlevel_count_collection1";
	public static string SFX_ENDLEVEL_COUNT_COLLECTION_DONE1 = "endlevel_count_collection_done1";
	public static string SFX_ENDLEVEL_COUNT_ZOMBIES1 = "endlevel_count_zombies1";
	public static string SFX_ENDLEVEL_COUNT_ZOMBIES_DONE1 = "endlevel_count_zombies_done1";
	public static string SFX_ENDLEVEL_GAMBLE_BTN_CLICK1 = "endlevel_gamble_btn_click1";
	public static string SFX_ENDLEVEL_MISSION_DONE1 = "endlevel_mission_done1";
	public static string SFX_ENDLEVEL_PANEL_SLIDE1 = "endlevel_panel_slide1";
	public static string SFX_ENDLEVEL_SLIDE_IN_NEGATIVE1 = "endlevel_slide_in_negative1";
	public static string SFX_ENDLEVEL_SLIDE_IN_POSITIVE1 = "endlevel_slide_in_positive1";

	// general
	public static string SFX_GENERAL_BTN_CONTINUE_CLICK1 = "general_btn_continue_click1";
	public static string SFX_GENERAL_SETTINGS_CLICK1 = "general_settings_click1";

	// getmore
	public static string SFX_GETMORE_COINS_OPEN = "getmore_coins_open";

	// hud
	public static string SFX_HUD_PAUSE_BTN_CLICK1 = "hud_pause_btn_click1";

	// human
	public static string SFX_HUMAN_APPEAR_1 = "human_appear_1";
	/// <summary>
	/// The same id is also the last entry of SFX_HUMAN_PANIC_MALE_ALL. Each copy is redirected on
	/// its own by the same settings entry, so the two stay equal after remapping.
	/// </summary>
	public static string SFX_HUMAN_PANIC_MALE_10 = "human_panic_male_10";

	// intro
	public static string SFX_INTRO_FADE_IN = "intro_fade_in";
	public static string SFX_INTRO_FADE_OUT = "intro_fade_out";
	public static string SFX_INTRO_PLAY_CLICK = "intro_play_click";

	// level
	public static string SFX_LEVEL_UNLOCKED1 = "level_unlocked1";

	// levelinfo
	public static string SFX_LEVELINFO_SLIDE_IN1 = "levelinfo_slide_in1";
	public static string SFX_LEVELINFO_SLIDE_OUT1 = "levelinfo_slide_out1";

	// levelprogress
	public static string SFX_LEVELPRGORESS_SLIDE_IN = "levelprogress_slide_in";
	public static string SFX_LEVELPRGORESS_SLIDE_OUT = "levelprogress_slide_out";
	public static string SFX_LEVELPROGRESS_STAR_DROP = "levelprogress_star_drop";

	// levelup
	public static string SFX_LEVELUP_COUNT_COINS1 = "levelup_count_coins1";
	public static string SFX_LEVELUP_COUNT_COINS_DONE1 = "levelup_count_coins_done1";
	public static string SFX_LEVELUP_DROP_LEVELNAME1 = "levelup_drop_levelname1";
	public static string SFX_LEVELUP_DROP_LEVELNUM1 = "levelup_drop_levelnum1";
	public static string SFX_LEVELUP_DROP_STARS1 = "levelup_drop_stars1";
	public static string SFX_LEVELUP_EXPLODEFX1 = "levelup_explodefx1";
	public static string SFX_LEVELUP_POPOFF_CURRENT_LEVELNAME1 = "levelup_popoff_current_levelname1";
	public static string SFX_LEVELUP_POPOFF_CURRENT_LEVELNUM1 = "levelup_popoff_current_levelnum1";
	public static string SFX_LEVELUP_POPOFF_CURRENT_STARS1 = "levelup_popoff_current_stars1";
	public static string SFX_LEVELUP_SLIDE_IN1 = "levelup_slide_in1";
	public static string SFX_LEVELUP_SLIDE_IN2 = "levelup_slide_in2";
	public static string SFX_LEVELUP_SLIDE_OUT1 = "levelup_slide_out1";

	// map
	public static string SFX_MAP_BACK_TO_MENU = "map_back_to_menu";
	public static string SFX_MAP_CLICK_LEVEL_ICON = "map_click_level_icon";
	public static string SFX_MAP_DRAG_MOVE1 = "map_drag_move1";
	public static string SFX_MAP_FADE_IN = "map_fade_in";
	public static string SFX_MAP_FADE_OUT = "map_fade_out";
	public static string SFX_MAP_PROGRESS_BRAIN_EXPLODE = "map_progress_brain_explode";
	public static string SFX_MAP_PROGRESS_BUILDING_EXPLODE = "map_progress_building_explode";
	public static string SFX_MAP_PROGRESS_DROP_BRAIN = "map_progress_drop_brain";
	public static string SFX_MAP_PROGRESS_DROP_GRAVE = "map_progress_drop_grave";
	public static string SFX_MAP_PROGRESS_SMOKE_POP = "map_progress_smoke_pop";
	public static string SFX_MAP_PROGRESS_ZOMBIE_SPAWN = "map_progress_zombie_spawn";
	public static string SFX_MAP_ZOOM_IN1 = "map_zoom_in1";
	public static string SFX_MAP_ZOOM_OUT1 = "map_zoom_out1";

	// mine
	public static string SFX_MINE_EXPLODE = "mine_explode";
	public static string SFX_MINE_LAND = "mine_land";

	// mission
	public static string SFX_MISSION_STAR_AWARD1 = "mission_star_award1";
	public static string SFX_MISSION_STRIKE_OUT1 = "mission_strike_out1";

	// objective
	public static string SFX_OBJECTIVE_EXPLODE_1 = "objective_explode_1";
	public static string SFX_OBJECTIVE_NEW_1 = "objective_new_1";
	public static string SFX_OBJECTIVE_NOT_READY_1 = "objective_not_ready_1";

	// obstacle
	public static string SFX_OBSTACLE_HAY_DESTORY = "obstacle_hay_destory";

	// panel
	public static string SFX_PANEL_SLIDE_IN = "panel_slide_in";
	public static string SFX_PANEL_SLIDE_OUT = "panel_slide_out";

	// play
	public static string SFX_PLAY_LEVEL_CLICK = "play_level_click";

	// roulette
	public static string SFX_ROULETTE_BET_BLACK = "roulette_bet_black";
	public static string SFX_ROULETTE_BET_RED = "roulette_bet_red";
	public static string SFX_ROULETTE_CONTINUE_CLICK = "roulette_continue_click";
	public static string SFX_ROULETTE_DEC_BET = "roulette_dec_bet";
	public static string SFX_ROULETTE_INC_BET = "roulette_inc_bet";
	public static string SFX_ROULETTE_MUSIC = "roulette_music";

	// social
	public static string SFX_SOCIAL_FB_BTN_CLICK1 = "social_fb_btn_click1";
	public static string SFX_SOCIAL_FB_BTN_SLIDE1 = "social_fb_btn_slide1";
	public static string SFX_SOCIAL_TW_BTN_CLICK1 = "social_tw_btn_click1";
	public static string SFX_SOCIAL_TW_BTN_SLIDE1 = "social_tw_btn_slide1";

	// speech
	public static string SFX_SPEECH_BUBBLE1 = "speech_bubble1";

	// steve
	public static string SFX_STEVE_CHECKOUT_MUNCH = "steve_checkout_munch";

	// store
	public static string SFX_STORE_BTN_CLICK1 = "store_btn_click1";
	public static string SFX_STORE_BUY_BTN_CLICK = "store_buy_btn_click";
	public static string SFX_STORE_EQUIP_BTN_CLICK = "store_equip_btn_click";
	public static string SFX_STORE_ITEM_ROW_CLOSE = "store_item_row_close";
	public static string SFX_STORE_ITEM_ROW_OPEN = "store_item_row_open";

	// supermarket
	public static string SFX_SUPERMARKET_CHECKOUT_BEEP = "supermarket_checkout_beep";

	// town
	public static string SFX_TOWN_UNLOCKED1 = "town_unlocked1";

	// tut
	public static string SFX_TUT_CORRECT_ACTION = "tut_correct_action";
	public static string SFX_TUT_WRONG_ACTION = "tut_wrong_action";

	// zombie
	public static string SFX_ZOMBIE_GROAN_1 = "zombie_groan_1";

	// random picks
	public static string[] SFX_CONGA_DEATH_ALL = new string[] { "conga_death_1", "conga_death_2", "conga_death_3" };
	public static string[] SFX_HUMAN_PANIC_FEMALE_ALL = new string[] { "human_panic_female_1", "human_panic_female_2", "human_panic_female_3", "human_panic_female_4" };
	public static string[] SFX_HUMAN_PANIC_FEMALE_SCREAM = new string[] { "human_panic_female_scream_1", "human_panic_female_scream_2" };
	public static string[] SFX_HUMAN_PANIC_MALE_ALL = new string[] { "human_panic_male_1", "human_panic_male_2", "human_panic_male_3", "human_panic_male_4", "human_panic_male_5", "human_panic_male_6", "human_panic_male_7", "human_panic_male_8", "human_panic_male_9", "human_panic_male_10" };
	public static string[] SFX_HUMAN_PANIC_MALE_SCREAM = new string[] { "human_panic_male_scream_1", "human_panic_male_scream_2" };
	public static string[] SFX_ITEM_PICKUP_GUZZLE_LIST = new string[] { "item_pickup_guzzle_1", "item_pickup_guzzle_2", "item_pickup_guzzle_3" };
	public static string[] SFX_MINE_DROP_LIST = new string[] { "mine_drop_1", "mine_drop_2" };
	public static string[] SFX_ZOMBIE_GROAN_HUMANS_ALL = new string[] { "zombie_groan_1", "zombie_groan_2", "zombie_groan_3", "zombie_groan_4" };
	/// <summary>
	/// The first four ids repeat SFX_ZOMBIE_GROAN_HUMANS_ALL and SFX_ZOMBIE_GROAN_1. Every slot is
	/// looked up separately, so a redirect of zombie_groan_1 reaches the single field, both lists
	/// and the intro map value alike.
	/// </summary>
	public static string[] SFX_ZOMBIE_GROAN_HUMANS_AND_CHICKENS_ALL = new string[] { "zombie_groan_1", "zombie_groan_2", "zombie_groan_3", "zombie_groan_4", "zombie_groan_chicken_1", "zombie_groan_chicken_2" };

	/// <summary>
	/// Sounds of the intro movie clip (by the uri its timeline plays) to the sound ids played for
	/// them; MenuScreen plays only the mapped ones.
	/// </summary>
	public static Dictionary<string, string> SFX_INTRO_SFX_MAP = new Dictionary<string, string>() {
		{ "intro_fade_in", SFX_INTRO_FADE_IN },
		{ "intro_fade_out", SFX_INTRO_FADE_OUT },
		{ "intro_play_click", SFX_INTRO_PLAY_CLICK },
		{ "zombie_groan_1", SFX_ZOMBIE_GROAN_1 },
	};

	/// <summary>
	/// Redirects every sound id whose entry in the loaded sound settings names another sound
	/// (sfxUri) to that sound: the single ids, the random pick lists and the intro map. Run once
	/// the settings are loaded.
	/// </summary>
	public static void remapSounds()
	{
		GameSoundManager soundManager = GameSoundManager.instance;
		// Without a sound manager there are no settings to read, so every id keeps its default
		// value and nothing is rewritten.
		if (!soundManager)
		{
			return;
		}

		// Only public static fields come back. SFX_INTRO_SFX_MAP is a dictionary, matches neither
		// type test below and is rewritten after the loop.
		FieldInfo[] fields = typeof(SfxConstants).GetFields(BindingFlags.Public | BindingFlags.Static);
		foreach (FieldInfo field in fields)
		{
			if (field.FieldType == typeof(string))
			{
				// The field is given a new string object. The intro map's values were copied from
				// these fields when the class was initialised, so this assignment does not reach
				// the map; that is why the map gets its own pass.
				field.SetValue(null, remapSound(soundManager, (string)field.GetValue(null)));
			}
			else if (field.FieldType == typeof(string[]))
			{
				// Arrays are changed in place rather than replaced, so a caller already holding
				// one of these arrays sees the redirected ids too.
				string[] list = (string[])field.GetValue(null);
				for (int i = 0; i < list.Length; i++)
				{
					// Each slot is resolved on its own; an id with no redirect keeps its slot and
					// position in the list.
					list[i] = remapSound(soundManager, list[i]);
				}
			}
		}

		// The keys are copied first because writing values through the indexer while enumerating
		// the dictionary itself would invalidate the enumerator.
		List<string> keys = new List<string>(SFX_INTRO_SFX_MAP.Keys);
		foreach (string key in keys)
		{
			// Only the values are redirected; the keys stay the uris the intro timeline plays, so
			// lookups by those uris still hit.
			SFX_INTRO_SFX_MAP[key] = remapSound(soundManager, SFX_INTRO_SFX_MAP[key]);
		}
	}

	/// <summary>
	/// Resolves one step only. Example: with settings where a has sfxUri b and b has sfxUri c, id a
	/// becomes b; a second remapSounds call would look up b and turn it into c.
	/// </summary>
	static string remapSound(GameSoundManager soundManager, string sndUri)
	{
		// A null id, or one with no settings entry, is returned as it is, so unknown ids pass
		// through untouched.
		if (sndUri == null || !soundManager.globalSoundSettings.ContainsKey(sndUri))
		{
			return sndUri;
		}
		GameSoundManager.SoundSettingInfo info = soundManager.globalSoundSettings[sndUri];
		// An entry with a missing or empty sfxUri does not redirect; the id keeps naming its own
		// clip.
		if (info == null || string.IsNullOrEmpty(info.sfxUri))
		{
			return sndUri;
		}
		// The target is returned without checking that it has a settings entry of its own.
		return info.sfxUri;
	}
}
