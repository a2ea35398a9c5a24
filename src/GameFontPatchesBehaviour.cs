/*
 * Loads per-character width patches for bitmap fonts from a JSON resource and writes them into
 * font assets already loaded from SWFs. applyAll decodes an array of patch dictionaries. Each one
 * goes through autoLoadFromPatchDict, which reads the dictionary, preloads the SWF and finds the
 * font by class name. It then records the font's current advances as defaults and overwrites them.
 * createFromFont builds a patch from a font's present widths, and toDict writes it back out,
 * keeping only characters whose width differs from the recorded default.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using pumpkin.core;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;

using pumpkin.serialization.json;
using pumpkin.text;
using pumpkin.core.net;
using pumpkin.utils;
using UnityEngine;

public class FontPatchData
{
	public string srcSwfUri;			// URL of SWF (optional, may already be loaded)
	public string fontName;				// Name of font class
	public float defaultSpaceWidth;		// Origina default space char width
	public Dictionary<char, float> defaultAdvances;		// Default char advances
	public float spaceWidth;			// Updated space width (should be > 0)
	public Dictionary<char, float> charWidths;			// Updated char advances

	public FontPatchData()
	{

	}

	/// <summary>
	/// Only the first character of each key in "chars" is used, so keys "ab" and "a" both target
	/// 'a' and one overwrites the other. If "spaceWidth" is missing, spaceWidth keeps its prior
	/// value, 0 on a fresh instance.
	/// </summary>
	public void readFromDict(GenericCollection dict)
	{
		charWidths = new Dictionary<char, float>();

		srcSwfUri = (string)dict["srcSwfUri"];
		fontName = (string)dict["fontClass"];

		GenericCollection charDict = dict["chars"] as GenericCollection;
		foreach (string key in charDict.Keys)
		{
			char c = key[0];
			charWidths[c] = ValueObject.convertToFloat(charDict[key]);
		}

		if (dict.ContainsKey("spaceWidth"))
		{
			spaceWidth = ValueObject.convertToFloat(dict["spaceWidth"]);
		}
	}

	public void importDefaultAdvances(BitmapFontAssetInfo bmpAsset, bool initWidths)
	{
		// Shared assets are left untouched, so neither defaultAdvances nor charWidths is rebuilt.
		if (bmpAsset.shared)
		{
			Debug.Log("importDefaultAdvances " + bmpAsset.className + " shared=true");
			return;
		}

		defaultAdvances = new Dictionary<char, float>();

		// With initWidths the patch starts equal to the font, so toDict emits no characters until
		// widths are edited.
		if (initWidths)
		{
			charWidths = new Dictionary<char, float>();
		}

		foreach (char c in bmpAsset.characters.Keys)
		{
			defaultAdvances[c] = bmpAsset.characters[c].charWidth;

			if (initWidths)
			{
				charWidths[c] = bmpAsset.characters[c].charWidth;
			}
		}

		defaultSpaceWidth = bmpAsset.spaceWidth;
	}

	public GenericCollection toDict()
	{
		GenericCollection dict = new GenericCollection();
		dict["srcSwfUri"] = srcSwfUri;
		dict["fontClass"] = fontName;
		dict["spaceWidth"] = spaceWidth;

		GenericCollection charDict = new GenericCollection();
		foreach (char c in charWidths.Keys)
		{
			// Characters whose width still matches the default are omitted, so the saved patch
			// holds only real changes.
			if (charWidths[c] == defaultAdvances[c])
			{
				// default version
			}
			else
			{
				charDict["" + c] = charWidths[c];
			}
		}

		dict["chars"] = charDict;
		return dict;
	}

	/**
	 * Apply char width customizations to an existing font asset
	 */
	public void applyToFont(BitmapFontAssetInfo bmpAsset)
	{
		float scale = bmpAsset.assetContext.globalResolutionScale;
		float correction = 1;

		if (scale > 0)
		{
			// Example: scale 2 gives correction 1, scale 4 gives 0.5 and scale 1 gives 2. Scale
			// 0.5 gives 4, which the range check below resets to 1.
			correction = 1.0f / scale * 2;
		}

		if (correction < 0.5 || correction > 2)
		{
			correction = 1;
		}

		// Only characters present in charWidths are rewritten, and the space width is copied as
		// is, without the correction.
		foreach (char c in charWidths.Keys)
		{
			bmpAsset.characters[c].charWidth = charWidths[c] * correction;
		}

		bmpAsset.spaceWidth = spaceWidth;	

	}

	public static FontPatchData autoLoadFromPatchDict(GenericCollection dict)
	{
		FontPatchData data = new FontPatchData();
		data.readFromDict(dict);

		MovieClipPlayer.preloadSWF(data.srcSwfUri);

		SwfAssetContext ctx = MovieClipPlayer.getGlobalContextCache()[data.srcSwfUri];
		BitmapFontAssetInfo font = ctx.getAssetInfoByName<BitmapFontAssetInfo>(data.fontName);

		if (font == null)
		{
			Debug.Log("Failed to find font '" + data.fontName + "'");
			return null;
		}
 
		// initWidths is false, so the widths just read from the patch survive while the font's
		// current advances are recorded as defaults.
		data.importDefaultAdvances(font, false);	
		data.applyToFont(font);

		return data;
	}

	/**
	 * Generate a patch by scanning a font config (typically from unpatched SWF)
	 */
	public static FontPatchData createFromFont(BitmapFontAssetInfo bmpAsset)
	{
		FontPatchData data = new FontPatchData();
		data.fontName = bmpAsset.className;
		data.srcSwfUri = bmpAsset.assetContext.swfUri;
		data.spaceWidth = bmpAsset.spaceWidth;
		data.importDefaultAdvances(bmpAsset, true);

		return data;
	}
}

public class GameFontPatchesBehaviour : MonoBehaviour
{
	public bool applyOnStart = false;
	public string patchResource = "fontPatches.json";
	public Dictionary<string, FontPatchData> fontPatches = new Dictionary<string, FontPatchData>();

	public void Start()
	{
		if (applyOnStart)
		{
			applyAll();
		}
	}

	public static GameFontPatchesBehaviour instance 
	{
		get {
			// Looked up with FindObjectOfType on every access, with nothing cached.
			GameFontPatchesBehaviour g_FontPatchBehaviour = (GameFontPatchesBehaviour)FindObjectOfType(typeof(GameFontPatchesBehaviour));

			return g_FontPatchBehaviour;
		}
	}

	public void applyAll()
	{
		string str = (Resources.Load(patchResource) as TextAsset).text;
		ArrayList arr = (ArrayList)JSON.decode(str, true);

		for (int i = 0; i < arr.Count; i++)
		{
			// A null result means the font was not found, and the entry is skipped. A later patch
			// with the same fontName replaces an earlier one.
			FontPatchData data = FontPatchData.autoLoadFromPatchDict((GenericCollection)arr[i]);
			if (data != null)
			{
				fontPatches[data.fontName] = data;
			}
		}
	}
}
