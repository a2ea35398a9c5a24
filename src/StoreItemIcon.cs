/*
 * A store icon clip loads an image symbol into its icon_marker child and draws overlays on top: a
 * plus button, a count label and a highlight background. The state lives in the count, highlight
 * and plus fields. refresh pushes that state to the children, so the setters call it after each
 * change.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using pumpkin.events;

public class StoreItemIcon : MovieClip
{
	MovieClip icon;
	private int m_Count;
	private bool m_Active;
	private bool m_ShowPlus = true;
	
	public string countPrefix = "+";
	
	public StoreItemIcon() {
		stop();
		addEventListener(CEvent.ADDED_TO_STAGE, onAddedToStage);
	}
	
	void onAddedToStage(CEvent e) {
		var txt = getChildByName<TextField>("itemcnt_txt");
		if (txt != null)
			txt.visible = false;
	}

	public void setIcon(string uri) {
		var btn = getChildByName<MovieClip>("add_btn");
		if (btn != null)	{
			btn.visible = m_ShowPlus;
			btn.gotoAndStop(1);
		}

		var cont = getChildByName<MovieClip>("icon_marker");
		// Any previously loaded icon is removed first; an empty uri then leaves the marker empty
		// and skips the rest.
		if (icon != null)
			cont.removeChild(icon);

		if (string.IsNullOrEmpty(uri))
			return;
		icon = new MovieClip(uri);
		cont.stop();
		cont.addChild(icon);

		// The button and count label are raised to the top so they draw above the newly added
		// icon.
		if (btn != null)
			setChildIndex(btn, numChildren - 1);

		var txt = getChildByName<TextField>("itemcnt_txt");
		if (txt != null)
			setChildIndex(txt, numChildren - 1);

		refresh();
	}
	
	public bool hilite {   
		get { return m_Active; }
		set { 		
			m_Active = value;
			refresh();
		}
	}

	public bool showPlus {
		set { 
			m_ShowPlus = value;
			var btn = getChildByName<MovieClip>("add_btn");
			if (btn != null)
				btn.visible = m_ShowPlus;
		}
	}

	public int count {
		set { 
			m_Count = value;
			refresh(); 
		}
	}
	
	public void refresh()	{
		TextField txt;
		// The label is looked up inside counter_container when that child exists, otherwise
		// directly on this clip.
		var tcont = getChildByName<MovieClip>("counter_container");
		if (tcont != null) {
			txt = tcont.getChildByName<TextField>("itemcnt_txt");
		}
		else
			txt = getChildByName<TextField>("itemcnt_txt");

		if (txt != null) {
			// Counts of 0 or 1 hide the label; count 3 with the default prefix shows "+3".
			if (m_Count > 1) {
				txt.visible = true;
				txt.text = countPrefix + m_Count.ToString();
			}
			else {
				txt.visible = false;
			}
		}
		
		var bg = getChildByName<MovieClip>("itemactive_mc");
		if (bg != null)
			bg.visible = m_Active;
	}
}
