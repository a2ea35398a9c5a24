// Stand-in for the social sharing and mail plugin (no platform here): logs what it was asked to share or send.
using UnityEngine;

/// <summary>
/// Each share or mail call only logs its arguments; nothing is posted or sent.
/// </summary>
public class PumpkinSocial
{
	private static PumpkinSocial _instance;

	public static PumpkinSocial instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PumpkinSocial();
			}
			return _instance;
		}
	}

	public bool isFacebookAvailable = true;

	public bool isEmailComposeAvailable = true;

	public void postFacebook(string text, string link, Texture2D image)
	{
		Debug.Log("PumpkinSocial.postFacebook text='" + text + "', link='" + link + "', image=" + (image != null ? image.ToString() : "none"));
	}

	public void postTwitter(string text, Texture2D image)
	{
		Debug.Log("PumpkinSocial.postTwitter text='" + text + "', image=" + (image != null ? image.ToString() : "none"));
	}

	public void composeEmail(string to, string subject, string body, string attachmentPath, string mimeType)
	{
		Debug.Log("PumpkinSocial.composeEmail to='" + to + "', subject='" + subject + "', body='" + body + "', attachment=" + (attachmentPath ?? "none") + " (" + (mimeType ?? "none") + ")");
	}
}
