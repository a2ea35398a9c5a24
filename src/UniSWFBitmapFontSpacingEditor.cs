/*
 * A runtime GUI, drawn from an overlay camera behaviour, for tuning per-character advances of
 * bitmap fonts. OnGUI draws a text field for sample characters, one button per non-shared bitmap
 * font export in the global SWF context cache, and sliders for space width and for each character.
 * Picking a font runs loadFont, which puts a single preview BitmapTextField on the stage and
 * fetches or creates that font's FontPatchData in GameFontPatchesBehaviour's shared dictionary.
 * Each slider change runs applyKerning, which writes the patch into the font asset and then
 * reassigns textFormat on every BitmapTextField under every overlay camera.
 */
using UnityEngine;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.display;
using pumpkin.serialization.json;
using pumpkin.swf;
using pumpkin.text;


public class UniSWFBitmapFontSpacingEditor:MovieClipOverlayCameraBehaviour {
	public string chars;
	public BitmapTextField txt;
	
	/// <summary>
	/// Per-character offsets: index i belongs to chars[i] and to txt.text[i]. The array is replaced
	/// with zeros whenever the text changes, so earlier offsets are dropped.
	/// </summary>
	public float[] textValues;
	
	
	public FontPatchData currentPatch;
	public BitmapFontAssetInfo currentBmpFontAsset;
	
	 
	
	/// <summary>
	/// Copied into the patch on every applyKerning; the slider below limits it to -50..50.
	/// </summary>
	public float spaceWidth = 10;
	
	 
	private void OnGUI() {
	 
		BitmapTextField.enableWarnings = true;
		BitmapTextField.enableMissingCharacterWarning = true;
		
		GUILayout.BeginVertical ();
		GUILayout.Space (100);
		GUILayout.EndVertical ();
		// The edited text is only compared with chars after the font buttons, so a font pick and a
		// text edit can both happen in one GUI pass.
		string newTxt = GUILayout.TextField (chars, GUILayout.Width (500));
		
		if (GUILayout.Button ("applyKerning")) {
			applyKerning ();
		}
		
		// Font buttons appear only while no patch is selected, and shared fonts are left out.
		// Returning right after loadFont ends this pass, so the rest of the layout is drawn from
		// the new state on the next pass.
		if (currentPatch == null) {
			Dictionary <string,SwfAssetContext> cache = MovieClipPlayer.getGlobalContextCache ();
		
			
			foreach (string key in cache.Keys) {
				SwfAssetContext context = cache[key];
				Dictionary<int,AssetBaseInfo> exports = context.exports;
				
				foreach (int assetKey in exports.Keys) {
					AssetBaseInfo info = exports[assetKey];
		
					if (info is BitmapFontAssetInfo) {
						BitmapFontAssetInfo fonInfo = info as BitmapFontAssetInfo;
						
						if (fonInfo.shared)
							continue;
						
						if (GUILayout.Button ("[" + fonInfo.shared + "] " + fonInfo.characters.Count+" "+fonInfo.className)) {
							loadFont (fonInfo.className);
							return;
						}
					}
				}
			}
		} else {
			if (GUILayout.Button ("Clear font")) {
				currentPatch=null;
			}
		}

		
		
		// This reads txt.textFormat, so txt must already be set, either in the inspector or by an
		// earlier loadFont. The font is reloaded so the preview shows the new characters.
		if (newTxt != chars) {
			chars = newTxt;
			loadFont (txt.textFormat.fontClassName);
			textValues = new float[chars.Length];
		}
		
				
	// Sliders are drawn only when textValues holds an entry for every character, which keeps
	// chars[i] and textValues[i] in step.
	if (currentPatch != null && textValues!=null && textValues.Length>=chars.Length) {
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("SPACE");
			float newSpaceWidth = GUILayout.HorizontalSlider (spaceWidth, -50, 50);
			
			if (newSpaceWidth != spaceWidth) {
				spaceWidth = newSpaceWidth;
				applyKerning ();
			}
			GUILayout.EndHorizontal ();
						
			for (int i=0; i<chars.Length; i++) {
				GUILayout.BeginHorizontal ();
				GUILayout.Label ("" + chars [i]);
				// The offset, from -10 to 10, is added to the font's default advance. For example,
				// a default of 12 with the slider at 1.5 gives a width of 13.5.
				float newValue = GUILayout.HorizontalSlider (textValues [i], -10, 10);

				if (newValue != textValues [i]) {
					textValues [i] = newValue;
					applyKerning ();
				}

				
				GUILayout.EndHorizontal ();
			}
		}
		
		if(GUILayout.Button("refreshAllFonts")){

			refreshAllFonts();
		}
		
	}
	
	/// <summary>
	/// Clearing the stage leaves the new 1000x1000 field as the only preview. Patches are keyed by
	/// font class name in the shared dictionary, so reloading a font reuses its patch and keeps
	/// earlier edits.
	/// </summary>
	private void loadFont(string className){
		stage.removeAllChildren ();
		
		txt = new BitmapTextField ();
		txt.width = 1000;
		txt.height = 1000;
		TextFormat txtFormat = new TextFormat ();
		txtFormat.fontClassName = className;
		txt.textFormat = txtFormat;
		txt.text = chars;
		txt.mouseChildrenEnabled=true;
		txt.mouseEnabled=true;
		txt.getTextContainer().mouseChildrenEnabled=true;
		txt.getTextContainer().mouseEnabled=true;
				
		stage.addChild (txt);
		
		currentBmpFontAsset = txt.bitmapFontAssetInfo;
		
		if (GameFontPatchesBehaviour.instance.fontPatches.ContainsKey(className)) {
			currentPatch = GameFontPatchesBehaviour.instance.fontPatches [className];
		} else {
			Debug.Log ("new patch: " + className +", "+ currentBmpFontAsset.shared);
			currentPatch = FontPatchData.createFromFont (currentBmpFontAsset);
			GameFontPatchesBehaviour.instance.fontPatches [className] = currentPatch;
		}
		
	}
	
	/// <summary>
	/// Each entry of textValues is matched to the character at the same index of txt.text.
	/// Characters the font asset lacks are skipped. If a character repeats, the later index wins:
	/// with "aa" and offsets 1 and 2, the width becomes default+2.
	/// </summary>
	private void applyKerning() {
		//		set values to the font
		if(currentPatch.charWidths==null){
			Debug.Log("currentPatch.charWidths=null on font: "+currentPatch.fontName);
		}
		
		for (int i=0; i<textValues.Length; i++) {
			char charCode = txt.text [i];
			float total = currentPatch.defaultAdvances[charCode] + textValues [i];
			
			if (currentBmpFontAsset.characters.ContainsKey (charCode) == false) {
				continue;
			}
			currentPatch.charWidths [charCode] = total;
		}
		
		
		currentPatch.spaceWidth = spaceWidth;
		currentPatch.applyToFont (currentBmpFontAsset);
		
		// Assigning textFormat to itself is the refresh step used here. refreshAllFonts then does
		// the same for every other text field.
		txt.textFormat = txt.textFormat;
		refreshAllFonts();
		
		// Logs the whole patch as JSON after each change.
		Debug.Log (JSON.encode(currentPatch.toDict()));
	}
	
	
	/// <summary>
	/// Walks the stage of every overlay camera found in the scene, not only this one.
	/// </summary>
	public void refreshAllFonts() {
		MovieClipOverlayCameraBehaviour[] oCams =  (MovieClipOverlayCameraBehaviour[]) FindObjectsOfType (typeof(MovieClipOverlayCameraBehaviour));
			
		for (int i=0; i<oCams.Length; i++) {
			refreshAllTxtFieldsInDisplayObject(oCams [i].stage);
		}
		
		
	}
	
	/// <summary>
	/// Depth-first walk. A BitmapTextField is caught by the first branch, so its own children are
	/// never visited.
	/// </summary>
	public void refreshAllTxtFieldsInDisplayObject(DisplayObject parent) {
		if(parent is BitmapTextField) {
			BitmapTextField tfd = (parent as BitmapTextField);
			tfd.textFormat = tfd.textFormat;
		} else if(parent is DisplayObjectContainer) {
			DisplayObjectContainer doc = parent as DisplayObjectContainer;
			
			for(int i = 0; i < doc.numChildren; i++) {
				refreshAllTxtFieldsInDisplayObject(doc.getChildAt (i));
			}
		}
	}
	
	
}
