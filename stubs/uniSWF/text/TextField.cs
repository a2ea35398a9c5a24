// Stand-in for pumpkin.text.TextField (UI library not available): a text box; its bounds are the text's measured extent, nothing is drawn.
using System;
using UnityEngine;
using pumpkin.display;

namespace pumpkin.text
{
	public class TextField : DisplayObjectContainer
	{
		// The box the art would have given the field, before scaling.
		float m_BoxWidth = 100;
		float m_BoxHeight = 20;
		string m_Text = string.Empty;

		public TextField()
		{
			textFormat = new TextFormat();
			srcWidth = m_BoxWidth;
			srcHeight = m_BoxHeight;
			srcTransformInfo.width = m_BoxWidth;
			srcTransformInfo.height = m_BoxHeight;
		}

		/// <summary>The text; null is kept as empty.</summary>
		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public TextFormat textFormat { get; set; }

		/// <summary>The box width times the scale; setting it resizes the box, not the text.</summary>
		public override float width
		{
			get { return m_BoxWidth * Mathf.Abs(scaleX); }
			set { m_BoxWidth = scaleX != 0 ? value / Mathf.Abs(scaleX) : value; }
		}

		public override float height
		{
			get { return m_BoxHeight * Mathf.Abs(scaleY); }
			set { m_BoxHeight = scaleY != 0 ? value / Mathf.Abs(scaleY) : value; }
		}

		/// <summary>Also gives the box the size in info.</summary>
		public override void setTransformInfo(TransformInfo info)
		{
			base.setTransformInfo(info);
			if (info == null) return;
			m_BoxWidth = info.width;
			m_BoxHeight = info.height;
		}

		/// <summary>The unscaled width of the longest line: half the font size per character.</summary>
		internal float textWidth
		{
			get {
				int longest = 0;
				foreach (string line in lines()) longest = Math.Max(longest, line.Length);
				return longest * fontSize * 0.5f;
			}
		}

		/// <summary>The unscaled height: one font size per line (0 for no text).</summary>
		internal float textHeight
		{
			get { return m_Text.Length == 0 ? 0 : lines().Length * fontSize; }
		}

		internal override bool drawnBounds(out Rect bounds)
		{
			bounds = new Rect(0, 0, textWidth, textHeight);
			return m_Text.Length > 0;
		}

		float fontSize
		{
			get { return textFormat != null ? textFormat.size : 12; }
		}

		string[] lines()
		{
			return m_Text.Split('\n');
		}
	}
}
