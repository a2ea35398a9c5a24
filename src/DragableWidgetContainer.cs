using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

/// <summary>
/// A scrolling list: the content widget sits inside rect (given in the parent's space) and is
/// clipped to it, and dragging anywhere over it scrolls the content, which coasts on after the
/// release and never scrolls past its ends. setRows stacks the rows in the content one under the
/// other.
/// </summary>
public class DragableWidgetContainer : MovieClip
{
	public enum ScrollDir
	{
		Vertial
	}

	public ScrollDir scrollDir = ScrollDir.Vertial;

	// Share of the drag speed kept each frame after the release.
	const float COAST_DAMP = 0.85f;

	private IWidget m_Content;
	private Rect m_Rect;
	private List<IWidget> m_Rows = new List<IWidget>();
	private float m_ScrollOffset = 0;
	private bool m_Dragging = false;
	private float m_LastMouse;
	private float m_Velocity = 0;

	public DragableWidgetContainer() : base()
	{
		stop();
		addEventListener(MouseEvent.MOUSE_DOWN, onDragDown);
	}

	/// <summary>
	/// The widget that holds the rows and is moved to scroll. Setting it replaces the one before.
	/// </summary>
	public IWidget content
	{
		get
		{
			return m_Content;
		}
		set
		{
			DisplayObject old = m_Content as DisplayObject;
			if (old != null && old.parent == this)
			{
				removeChild(old);
			}
			m_Content = value;
			DisplayObject contentObj = m_Content as DisplayObject;
			if (contentObj != null)
			{
				addChild(contentObj);
			}
			scrollOffset = 0;
		}
	}

	/// <summary>
	/// The visible area, in the parent's space. The container moves to its corner and clips
	/// everything outside it.
	/// </summary>
	public Rect rect
	{
		get
		{
			return m_Rect;
		}
		set
		{
			m_Rect = value;
			x = m_Rect.x;
			y = m_Rect.y;
			// An empty rect (an area the art does not give) clips nothing.
			if (m_Rect.width > 0 && m_Rect.height > 0)
			{
				clipRect = new Rect(0, 0, m_Rect.width, m_Rect.height);
			}
			scrollOffset = m_ScrollOffset;
		}
	}

	/// <summary>
	/// How far the content is scrolled, 0 at the top; kept between 0 and maxScrollOffset.
	/// </summary>
	public float scrollOffset
	{
		get
		{
			return m_ScrollOffset;
		}
		set
		{
			m_ScrollOffset = Mathf.Clamp(value, 0, maxScrollOffset);
			if (m_Content != null)
			{
				m_Content.x = 0;
				m_Content.y = -m_ScrollOffset;
			}
		}
	}

	/// <summary>
	/// How far the content can scroll: its height past the bottom of rect, or 0 when it fits.
	/// </summary>
	private float maxScrollOffset
	{
		get
		{
			DisplayObject contentObj = m_Content as DisplayObject;
			if (contentObj == null)
			{
				return 0;
			}
			Rect bounds = contentObj.getBounds(contentObj).rect;
			return Mathf.Max(0, bounds.yMax - m_Rect.height);
		}
	}

	/// <summary>
	/// Puts the rows into the content, in order, each under the one before. Rows set earlier are
	/// taken out first.
	/// </summary>
	public void setRows(List<IWidget> rows)
	{
		DisplayObjectContainer contentObj = m_Content as DisplayObjectContainer;
		for (int i = 0; i < m_Rows.Count; i++)
		{
			DisplayObject old = m_Rows[i] as DisplayObject;
			if (old != null && old.parent != null)
			{
				old.parent.removeChild(old);
			}
		}
		m_Rows = new List<IWidget>(rows);
		if (contentObj != null)
		{
			for (int i = 0; i < m_Rows.Count; i++)
			{
				DisplayObject row = m_Rows[i] as DisplayObject;
				if (row != null)
				{
					contentObj.addChild(row);
				}
			}
		}
		layoutRows();
		scrollOffset = 0;
	}

	/// <summary>
	/// Has every row show its current values, then lays them out again.
	/// </summary>
	public void refresh()
	{
		for (int i = 0; i < m_Rows.Count; i++)
		{
			m_Rows[i].refresh();
		}
		layoutRows();
		scrollOffset = m_ScrollOffset;
	}

	private void layoutRows()
	{
		float top = 0;
		for (int i = 0; i < m_Rows.Count; i++)
		{
			IWidget row = m_Rows[i];
			row.x = 0;
			row.y = top;
			float h = row.size.y;
			// A row that has not measured itself yet (no hit area) takes its drawn height.
			DisplayObject rowObj = row as DisplayObject;
			if (h <= 0 && rowObj != null)
			{
				h = rowObj.height;
			}
			top += h;
		}
	}

	private void onDragDown(CEvent e)
	{
		m_Dragging = true;
		m_Velocity = 0;
		m_LastMouse = mouseY;
		if (stage != null)
		{
			stage.addEventListener(MouseEvent.MOUSE_UP, onDragUp);
		}
	}

	private void onDragUp(CEvent e)
	{
		m_Dragging = false;
		if (stage != null)
		{
			stage.removeEventListener(MouseEvent.MOUSE_UP, onDragUp);
		}
	}

	/// <summary>
	/// Follows the pointer while dragging, and coasts to a stop after the release.
	/// </summary>
	public override void updateFrame(CEvent e)
	{
		base.updateFrame(e);

		if (m_Dragging)
		{
			float mouse = mouseY;
			m_Velocity = m_LastMouse - mouse;
			m_LastMouse = mouse;
			scrollOffset = m_ScrollOffset + m_Velocity;
		}
		else if (m_Velocity != 0)
		{
			m_Velocity *= COAST_DAMP;
			if (Mathf.Abs(m_Velocity) < 0.1f)
			{
				m_Velocity = 0;
			}
			scrollOffset = m_ScrollOffset + m_Velocity;
		}
	}
}
