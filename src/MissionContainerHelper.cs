/*
 * Fills one mission row of a panel. It finds the row clip by name and hides the row when its text
 * field or mission state is missing. Otherwise it writes the uppercased mission description, lays
 * out one star per reward star, and shows a strike line for completed missions. Per-row helpers
 * are cached on userData so repeated calls reuse them.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using System;

public class MissionContainerHelper
{
	public MissionContainerHelper() {
}		public static void  setMissionInfoRow ( MovieClip inner ,   string  rowName ,   MissionStateVO  missionState ,   int  rowId ) {
		var row = inner.getChildByName<MovieClip>(rowName);
		if (row == null) return;
		
		// The star container is built once per row and stored in the row's userData, so later
		// refreshes reuse it instead of wrapping the clip again.
		var rewardContainer = row.userData as HorizontalItemContainer;
		if (rewardContainer == null) {
			rewardContainer = new HorizontalItemContainer(row.getChildByName<MovieClip>("star_container"));
			rewardContainer.padding = 15f;
			row.userData = rewardContainer;
		}
		
		var txt = row.getChildByName<TextField>("txt");
		if (txt == null) { row.visible = false; return; }
		
		if (missionState == null) { row.visible = false; return; }

		var missionEntry = missionState.getMissionEntry();
		// The text field's bounds are captured on the first call only and kept in its userData.
		if (txt.userData == null) {
			txt.userData = txt.getBounds(txt.parent).rect;
		}

		if (rowId == 0)
			txt.colorTransform = fromHex("9ff284");

		txt.text = MissionBehaviour.formatMissionDesc(missionEntry, missionState).ToUpper();
		
		ButtonUtils.autoFitTextField(txt, new Vector2(0, 0), 0.1f);
		
		rewardContainer.clear();
		// The container is cleared first so a refresh does not append to earlier stars;
		// rewardStars 3 leaves exactly three items, each stopped on frame 2.
		for ( var i = 0; i < missionEntry.rewardStars; i++ ) {
			var es = rewardContainer.addItem();
			es.gotoAndStop(2);
		}
		
		rewardContainer.layoutCenter(0);
		
		var line = row.getChildByName<MovieClip>("line");
		if (line != null)
			line.visible = missionState.completed;
		
		row.visible = true;
	}
	
	/// <summary>
	/// Parses a six-digit hex string into an opaque Color; "FF8000" gives red 255/255 = 1, green
	/// 128/255 ≈ 0.502, blue 0.
	/// </summary>
	public static Color fromHex(string hex) {
		var col = Convert.ToUInt32(hex, 16);
		return new Color((float) ((col & 0xFF0000) >> 16) / 255f, (float) ((col & 0x00FF00) >> 8) / 255f, (float) (col & 0x0000FF) / 255f);
	}
}
