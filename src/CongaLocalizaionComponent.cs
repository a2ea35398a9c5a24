/*
 * Registers named formatting commands with the default localization when the component starts, so
 * that translated strings can call into game data as they are expanded. Each command gets an
 * ExpressionState: its args hold the command's parameters from index 1 onward, and its keyValues
 * hold the values the caller passed in. The command returns the text to insert. Mission commands
 * read the 'entry' and 'state' objects and level commands read 'levelInfo'. The length and XP
 * commands read player progress through GameConfigComponent.instance, so that component must
 * already have started when these strings are translated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using pumpkin.core.net;
using pumpkin.core.text;

public class CongaLocalizaionComponent : CoreComponentBehaviour
{
	public override System.Collections.IEnumerator OnComponentStart ()
	{
		// The as-cast gives null if the active localization is another type, and the first
		// registerCommand call would then throw.
		DefaulLocalization l = Localization.instance as DefaulLocalization;
		
		l.registerCommand("pluralMissionObjectType", cmd_pluralMissionObjectType);
		l.registerCommand("missionRemain", cmd_missionRemain);
		l.registerCommand("formattime", cmd_formattime);
		l.registerCommand("num", cmd_num);
		l.registerCommand("dayNumber", cmd_dayNumber);
		l.registerCommand("leveName", cmd_leveName);
		l.registerCommand("townName", cmd_townName);
		l.registerCommand("levelTopLength", cmd_levelTopLength);
		l.registerCommand("worldTopLength", cmd_worldTopLength);
		l.registerCommand("globalTopLength", cmd_globalTopLength);
		l.registerCommand("playerXpLevel", cmd_playerXpLevel);
		l.registerCommand("playerXpLevelName", cmd_playerXpLevelName);
		
		
		yield break;
	}

   /// <summary>
   /// Builds the plural item name for a mission objective. args[1] names a key in the entry's
   /// properties, and the value under that key is appended to ID_ITEM_NAME_ to form a string id.
   /// args[2] names an optional keyValues entry that replaces the state's count.
   /// </summary>
   string cmd_pluralMissionObjectType(DefaulLocalization.ExpressionState currentState)
    {
		var entry = (MissionEntryVO)currentState.keyValues["entry"];
		var state = (MissionStateVO)currentState.keyValues["state"];

		//Load up the required arguments
		var missionEnemyType = "ID_UNKOWN";
        if (currentState.args[1] != null && entry.proporties != null && entry.proporties.ContainsKey(currentState.args[1]))
		missionEnemyType = "ID_ITEM_NAME_" + (string)entry.proporties[currentState.args[1]];
		
        missionEnemyType = Localization.instance.getString(missionEnemyType, missionEnemyType);
        string keyValueVar = currentState.args[2];
        int count = (int)state.count;
        if (currentState.keyValues.ContainsKey(keyValueVar))
            count = ValueObject.convertToInt(currentState.keyValues[keyValueVar]);
		
		
		var ret = Localization.instance.plural(missionEnemyType, count);
		
		return ret;
	}

    /// <summary>
    /// Returns empty text when the objective is already met or has not started. Otherwise it stores
    /// target minus count under 'remaining' and translates the id in args[1] with the same
    /// keyValues, so that string can use the value. For example, target 10 and count 4 give
    /// remaining 6.
    /// </summary>
    string cmd_missionRemain(DefaulLocalization.ExpressionState currentState)
    {
		var entry = (MissionEntryVO)currentState.keyValues["entry"];
		var state = (MissionStateVO)currentState.keyValues["state"];
		
		if (state.count >= entry.targetCount || state.count == 0)
			return string.Empty;
		
		var remaining = entry.targetCount - state.count;
		if (remaining < 0) remaining = 0;
		
		// This writes into the caller's dictionary, so 'remaining' stays there for any later
		// expansion that shares it.
		currentState.keyValues["remaining"] = remaining;
		
		var ret = currentState.instance.translate(currentState.args[1], currentState.keyValues);
		return ret;
	}
	
	
    /// <summary>
    /// Formats a seconds value read from keyValues[args[1]]. Under a minute it gives text such as
    /// '45 seconds'. Otherwise it gives zero-padded h:m:s, so 3725 becomes h=1, m=62%60=2, s=5,
    /// shown as 01:02:05.
    /// </summary>
    string cmd_formattime(DefaulLocalization.ExpressionState currentState)
    {
        var key = currentState.args[1];
        var timeElapsed = ValueObject.convertToInt(currentState.keyValues[key]);

        var h = timeElapsed / 3600;
        var m = timeElapsed / 60 % 60;
        var s = timeElapsed % 60;

        if (timeElapsed < 60)
            return string.Empty + s + " seconds";

        var r = System.String.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);
        return r;
	}
	
	
	/// <summary>
	/// Adds group separators to an integer taken from keyValues[args[1]], so 1234567 becomes
	/// 1,234,567. The separator character follows the current culture.
	/// </summary>
	string cmd_num(DefaulLocalization.ExpressionState currentState)
	{
        var key = currentState.args[1];
        int val = ValueObject.convertToInt(currentState.keyValues[key]);
		
        var ret = val.ToString("#,##0");
        return ret;
	}
	
	
	/// <summary>
	/// This command and the two after it read fields of the MapLevelInfoVO that the caller must
	/// pass as 'levelInfo'.
	/// </summary>
	string cmd_dayNumber(DefaulLocalization.ExpressionState currentState)
	{
        var levelInfo = (MapLevelInfoVO)currentState.keyValues["levelInfo"];
		
		return string.Empty + levelInfo.dayNumber;
	}
	
    string cmd_leveName(DefaulLocalization.ExpressionState currentState)
    {
        var levelInfo = (MapLevelInfoVO)currentState.keyValues["levelInfo"];
		
		return string.Empty + levelInfo.displayName;
	}
	
    string cmd_townName(DefaulLocalization.ExpressionState currentState)
    {
        var levelInfo = (MapLevelInfoVO)currentState.keyValues["levelInfo"];
		
		return string.Empty + levelInfo.parentTown.displayName;
	}
	
    /// <summary>
    /// Returns the max length from the player's last recorded stats for this level, or empty text
    /// if the level has no progress entry.
    /// </summary>
    string cmd_levelTopLength(DefaulLocalization.ExpressionState currentState)
    {
		var levelInfo = (MapLevelInfoVO)currentState.keyValues["levelInfo"];
        var playerProgress = GameConfigComponent.instance.playerProgress;
		
		// Get the player's progress for the given level
		var progress = playerProgress.getLevelProgressForLevelId(levelInfo.uniqueLevelId);
		
		if (progress == null)
            return string.Empty;
		
        return string.Empty + progress.LastLevelStats.maxLength;
	}
	
    /// <summary>
    /// Returns the highest last-recorded max length across the levels of this level's town,
    /// starting at index 9. Levels with no progress are skipped. The result is 0 when none qualify
    /// or when the town has nine or fewer levels.
    /// </summary>
    string cmd_worldTopLength(DefaulLocalization.ExpressionState currentState)
    {
		var levelInfo = (MapLevelInfoVO)currentState.keyValues["levelInfo"];
        var town = levelInfo.parentTown;
        int record = 0;

        var playerProgress = GameConfigComponent.instance.playerProgress;

        //9 is the first non-tutorial level
        for (int i = 9; i < town.levels.Count; i++)
        {
            var level = town.levels[i];
            // Get the player's progress for the given level
            var progress = playerProgress.getLevelProgressForLevelId(level.uniqueLevelId);

            if (progress == null)
                continue;

            if (progress.LastLevelStats.maxLength > record)
                record = progress.LastLevelStats.maxLength;
        }

        return string.Empty + record;
	}
	
    /// <summary>
    /// Gives the same maximum as the town version, but over the combined list from MapService.
    /// Index 9 here counts positions in that whole list, not within each town.
    /// </summary>
    string cmd_globalTopLength(DefaulLocalization.ExpressionState currentState)
    {
        int record = 0;

        var playerProgress = GameConfigComponent.instance.playerProgress;
        var levels = MapService.instance.getAllLevels();

        //9 is the first non-tutorial level
        for (int i = 9; i < levels.Count; i++)
        {
            var level = levels[i];
            // Get the player's progress for the given level
            var progress = playerProgress.getLevelProgressForLevelId(level.uniqueLevelId);

            if (progress == null)
                continue;

            if (progress.LastLevelStats.maxLength > record)
                record = progress.LastLevelStats.maxLength;
        }

        return string.Empty + record;
	}
	
    string cmd_playerXpLevel(DefaulLocalization.ExpressionState currentState)
    {
        var playerProgress = GameConfigComponent.instance.playerProgress;
        return playerProgress.xpLevel.ToString();
	}

    /// <summary>
    /// The player level's displayName is used as a string id and translated, so the shown name
    /// comes from the localization table.
    /// </summary>
    string cmd_playerXpLevelName(DefaulLocalization.ExpressionState currentState)
    {
        var playerProgress = GameConfigComponent.instance.playerProgress;
        var lvl = playerProgress.getPlayerLevel();
		
		var str = currentState.instance.translate(lvl.displayName, currentState.keyValues);
        return str;
	}
}
