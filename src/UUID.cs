using UnityEngine;

/// <summary>
/// Supplies a per-device id. It checks the static field first, then PlayerPrefs, and otherwise
/// generates and stores a random local id.
/// </summary>
public class UUID
{
	protected static string _uuid;

	protected static string uuidPrefsKey = "PumpkinCore_UUID_uuid_v2_";

	public static string generateLocalRandom(string prefix = "LC_")
	{
		// 32 random bytes encode to 44 Base64 characters, and Remove keeps the first 32, so the
		// default id is "LC_" plus 32 characters. Random.Range with int arguments excludes 255.
		int num = 32;
		byte[] array = new byte[num];
		for (int i = 0; i < 32; i++)
		{
			array[i] = (byte)Random.Range(0, 255);
		}
		return prefix + System.Convert.ToBase64String(array).Remove(num);
	}

	public static string uuid
	{
		get
		{
			if (string.IsNullOrEmpty(_uuid))
			{
				_uuid = cacheduuid;
				if (string.IsNullOrEmpty(_uuid))
				{
					_uuid = generateLocalRandom();
					PlayerPrefs.SetString(uuidPrefsKey, _uuid);
				}
			}
			return _uuid;
		}
		set
		{
			_uuid = value;
			PlayerPrefs.SetString(uuidPrefsKey, _uuid);
		}
	}

	internal static string cacheduuid
	{
		get
		{
			return PlayerPrefs.GetString(uuidPrefsKey, null);
		}
	}

	public static bool isLocal
	{
		get
		{
			// True for ids made by generateLocalRandom with its default prefix, including ones
			// read back from PlayerPrefs.
			return uuid.StartsWith("LC_");
		}
	}
}
