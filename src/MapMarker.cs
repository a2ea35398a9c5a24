using pumpkin.display;
using pumpkin.text;

/// <summary>
/// A level marker on a map tile. Its frames are the marker states named in MapScreen (undiscovered,
/// locked, unlocked, unlocked_new); it holds a padlock clip and a text field for the level's day
/// number. Registered as a linkage, so markers in the map art are made as this class.
/// </summary>
public class MapMarker : MovieClip
{
	private string m_Label = string.Empty;

	public MapMarker() : base()
	{
		stop();
	}

	public MovieClip padlock
	{
		get
		{
			return getChildByName<MovieClip>("padlock");
		}
	}

	public TextField txt
	{
		get
		{
			return getChildByName<TextField>("txt");
		}
	}

	/// <summary>
	/// The text shown on the marker, the level's day number or empty while locked.
	/// </summary>
	public string label
	{
		get
		{
			return m_Label;
		}
		set
		{
			m_Label = (value != null) ? value : string.Empty;
			TextField tf = txt;
			if (tf != null)
			{
				tf.text = m_Label;
			}
		}
	}

	/// <summary>
	/// A new marker of the same class in the same frame, place, scale and label. Listeners and
	/// userData are not copied; the caller wires its own.
	/// </summary>
	public MovieClip newInstance()
	{
		MapMarker copy = (MapMarker)System.Activator.CreateInstance(GetType());
		copy.gotoAndStop(currentFrame);
		copy.x = x;
		copy.y = y;
		copy.scaleX = scaleX;
		copy.scaleY = scaleY;
		copy.rotation = rotation;
		copy.label = m_Label;
		return copy;
	}
}
