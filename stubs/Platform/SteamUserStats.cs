// Stand-in for Steamworks.SteamUserStats (no Steam here): achievements kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	public static class SteamUserStats
	{
		private static HashSet<string> s_Achievements = new HashSet<string>();

		public static bool RequestCurrentStats()
		{
			return true;
		}

		public static bool SetAchievement(string name)
		{
			Debug.Log("SteamUserStats.SetAchievement " + name);
			s_Achievements.Add(name);
			return true;
		}

		/// <summary>
		/// Whether SetAchievement was called for name since the last reset.
		/// </summary>
		public static bool GetAchievement(string name, out bool achieved)
		{
			achieved = s_Achievements.Contains(name);
			return true;
		}

		/// <summary>
		/// No stats are kept, so only achievements are cleared, when achievementsToo is set.
		/// </summary>
		public static bool ResetAllStats(bool achievementsToo)
		{
			if (achievementsToo)
			{
				s_Achievements.Clear();
			}
			return true;
		}
	}
}
