using UnityEngine;

/// <summary>
/// A row or control that a DragableWidgetContainer can place and refresh. Widget implements it;
/// x and y are the widget's position in the content it sits in.
/// </summary>
public interface IWidget
{
	float x { get; set; }
	float y { get; set; }

	/// <summary>
	/// The room the widget takes up; the container stacks rows by its height.
	/// </summary>
	Vector2 size { get; }

	/// <summary>
	/// Shows the current values again, for example after the settings behind the widget changed.
	/// </summary>
	void refresh();
}
