// Stand-in for pumpkin.ui.ScreenUtils (UI library not available): wires button clicks and labels.
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

namespace pumpkin.ui
{
	public static class ScreenUtils
	{
		/// <summary>Calls onClick when btn is clicked; returns btn.</summary>
		public static MovieClip createButton(MovieClip btn, EventDispatcher.EventCallback onClick)
		{
			if (btn == null) {
				Debug.LogWarning("ScreenUtils.createButton: no button");
				return null;
			}
			btn.addEventListener(MouseEvent.CLICK, onClick);
			return btn;
		}

		/// <summary>As createButton, and sets the text of the button's "txt" field to label.</summary>
		public static MovieClip createButtonWithLabel(this MovieClip btn, string label, EventDispatcher.EventCallback onClick)
		{
			if (createButton(btn, onClick) == null) return null;
			TextField txt = btn.getChildByName<TextField>("txt");
			if (txt != null) txt.text = label;
			return btn;
		}

		/// <summary>The same for the button clip named childName in parent.</summary>
		public static MovieClip createButtonWithLabel(DisplayObjectContainer parent, string childName, string label, EventDispatcher.EventCallback onClick)
		{
			return createButtonWithLabel(parent.getChildByName<MovieClip>(childName), label, onClick);
		}
	}
}
