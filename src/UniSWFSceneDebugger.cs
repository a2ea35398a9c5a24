/*
 * Builds an XML text report of the running scene through UniSWFXmlDump and logs it once at Start.
 * dumpScene writes a scene node holding the global TextureManager, then every GameObject with its
 * components, then quality settings and the SWF context cache. Under MovieClipBehaviour and
 * overlay camera components, the display tree is walked recursively. Every dump method writes its
 * own matching begin and end node, so calling one between a parent's beginNodeClose and endNode
 * nests it there. The string-returning wrappers build a fresh dump holding just one section.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;



public class UniSWFSceneDebugger : MonoBehaviour {


/// <summary>
/// Written as the version attribute of the scene node.
/// </summary>
public const string version = "0.0.1";


/// <summary>
/// Runs once, when the component starts; the full report goes to the console log.
/// </summary>
void Start () {
	Debug.Log(dumpScene());
}


// Excluded raw textures preloaded with unity editor
// these bloat the report with junk textures 
public static string[] editorIngoreTextures =  new string[] {
"", 
"Font Texture", 
"Font Texture", 
"box", 
"button active", 
"button hover", 
"button on hover", 
"button on", 
"button", 
"horizontal scrollbar thumb", 
"horizontal scrollbar", 
"horizontalslider", 
"slider thumb active", 
"slider thumb", 
"slidert humb hover", 
"toggle active", 
"toggle hover", 
"toggle on hover", 
"toggle on", 
"toggle on active", 
"toggle", 
"vertical scrollbar thumb", 
"vertical scrollbar", 
"verticalslider", 
"window on", 
"window", 
"textfield", 
"textfield on", 
"textfield hover", 
"d_SceneViewFx", 
"AudioListener Icon", 
"Font Texture", 
"Font Texture", 
"Font Texture", 
"Font Texture", 
"Font Texture", 
"Font Texture", 
"d_WaitSpin02", 
"d_MoveTool", 
"d_WaitSpin11", 
"d_PlayButtonProfile", 
"Folder Icon", 
"d_ToolHandleLocal", 
"d_WaitSpin06", 
"d_ToolHandleGlobal", 
"d_ViewToolMove", 
"MeshRenderer Icon", 
"Mesh Icon", 
"d_StepButton", 
"FlareLayer Icon", 
"d_PauseButton", 
"d_RotateTool On", 
"d_SceneViewAudio", 
"Material Icon", 
"d_PauseButton On", 
"Camera Gizmo", 
"d_FilterByType", 
"d_WaitSpin05", 
"d_ToolHandlePivot", 
"d_WaitSpin09", 
"d_ViewToolOrbit", 
"d_WaitSpin08", 
"d_ViewToolOrbit On", 
"d_FilterByLabel", 
"d_WaitSpin10", 
"d_PlayButtonProfile On", 
"d_WaitSpin00", 
"d_ScaleTool On", 
"d_ToolHandleCenter", 
"d_PauseButton Anim", 
"d_ViewToolMove On", 
"d_WaitSpin01", 
"d_ViewToolZoom On", 
"FolderEmpty Icon", 
"d_PlayButton On", 
"d_PlayButton", 
"d_ScaleTool", 
"d_MoveTool on", 
"d_StepButton Anim", 
"d_PlayButton Anim", 
"d_WaitSpin03", 
"Camera Icon", 
"d_SceneViewLighting", 
"d_StepButton On", 
"d_RotateTool", 
"d_ViewToolZoom", 
"cs Script Icon", 
"d_Favorite", 
"d_WaitSpin07", 
"d_UnityEditor.HierarchyWindow", 
"Transform Icon", 
"MeshFilter Icon", 
"SceneAsset Icon", 
"d_PlayButtonProfile Anim", 
"GUILayer Icon", 
"d_WaitSpin04" 
};

/// <summary>
/// Returns the complete report text for the scene.
/// </summary>
public static string dumpScene(){

	UniSWFXmlDump xml = new UniSWFXmlDump ();
	dumpSceneToXml (xml);
	return xml.xmlStr;
}

/// <summary>
/// Dumps a single display object subtree, including children and graphics, without the rest of the
/// scene.
/// </summary>
public static string dumpDisplayObject(DisplayObject d){
	
	UniSWFXmlDump xml = new UniSWFXmlDump ();
	dumpDisplayObjectToXml (xml,d,true,true);
	return xml.xmlStr;
}

/// <summary>
/// totalGameObjects counts what FindObjectsOfType returned, which is also the set dumped below.
/// </summary>
public static void dumpSceneToXml(UniSWFXmlDump xml){
	GameObject[] all =  (GameObject[]) FindObjectsOfType (typeof(GameObject));
	
	xml.beginNodeOpen ("scene");
	xml.attr ("version", version);
	xml.attr ("totalGameObjects", all.Length.ToString());
	// Attributes must be added before beginNodeClose; child nodes follow it.
	xml.beginNodeClose ();
	dumpGlobalTextureManagerToXml (xml);
	
	for (int i = 0; i < all.Length; i++) {
		dumpGameObjectToXml (xml,all [i]);
	}
	dumpSceneQualitySettingsToXml (xml);
	dumpSwfContextCacheToXml (xml);
	
	xml.endNode ("scene");
}

public static string dumpSwfContextCacheToXml() {
	UniSWFXmlDump xml = new UniSWFXmlDump ();
	dumpSwfContextCacheToXml (xml);
	return xml.xmlStr;
}

/// <summary>
/// Writes one SwfAssetContext node per cache entry, named by its cache key.
/// </summary>
public static void dumpSwfContextCacheToXml(UniSWFXmlDump xml) {
	xml.beginNodeOpen ("ContextCache");
	xml.beginNodeClose ();
	
	
	Dictionary <string,SwfAssetContext> cache = MovieClipPlayer.getGlobalContextCache ();
	
	foreach (KeyValuePair< string, SwfAssetContext > context in cache ) {
		dumpSwfAssetContextToXml (xml, context.Value, context.Key);
	} 
	
	xml.endNode ("ContextCache");
}

/// <summary>
/// When dictName is null, the node gets no name attribute.
/// </summary>
public static void dumpSwfAssetContextToXml(UniSWFXmlDump xml, SwfAssetContext context,string dictName=null) {
	
	xml.beginNodeOpen ("SwfAssetContext");
	if(dictName!=null){
		xml.attr ("name",dictName);
	}
	
	xml.attr ("exportCount", context.exports.Count.ToString());
	xml.beginNodeClose ();
	
	
	xml.addObjectRef("textureManager", context.textureManager,"ITextureManager");
	xml.addString("swfPrefix", context.swfPrefix);
	xml.addString("sharedAssets", context.sharedAssets);
	xml.addFloat("version", context.version);
	xml.addObjectRef("resourceLoader", context.resourceLoader,"ISwfResourceLoader");
	
	xml.addObjectRef("assetBundle", context.assetBundle,"AssetBundle");
	xml.addArray("stringTable",context.stringTable);
	
	foreach( KeyValuePair<int,AssetBaseInfo> exportEntry in context.exports){
		AssetBaseInfo export = exportEntry.Value;
		
		xml.beginNodeOpen ("AssetBaseInfo");
		xml.attr ("assetClassType", export.GetType().ToString());
		xml.attr ("type", export.type.ToString());
		xml.attr ("cid", export.cid.ToString());
		
		// Records a dictionary key that differs from the export's own cid. For example, an export
		// with cid 7 stored under key 5 gets missmatch_dict_cid="5".
		if(exportEntry.Key!=export.cid){
			xml.attr ("missmatch_dict_cid", exportEntry.Key.ToString());
		}
		
		
		xml.beginNodeClose ();
		
		
		if(string.IsNullOrEmpty(export.className)==false){
			xml.addString ("className", export.className);
		}
		
		// This is a reference comparison against the context that holds the export.
		if (export.assetContext != context) {
			xml.addString ("hasInvalidContex", "True");
		}
		
		// Only the first matching type adds extra fields; other export types get only the common
		// ones.
		if (export is MovieClipAssetInfo) {
			MovieClipAssetInfo movInfo = export as MovieClipAssetInfo;
			xml.addBool ("shared", movInfo.shared);
			xml.addFloat ("frameCount", movInfo.frames.Count);
		} else if (export is BitmapFontAssetInfo) {
			BitmapFontAssetInfo fontInfo = export as BitmapFontAssetInfo;
			xml.addBool ("shared", fontInfo.shared);
			xml.addFloat ("charCount", fontInfo.characters.Count);
		} else if (export is BitmapAssetInfo) {
			BitmapAssetInfo bmpInfo = export as BitmapAssetInfo;
			xml.addString ("textureUri", bmpInfo.textureUri);
		}
		
		xml.endNode ("AssetBaseInfo");
	} 
	
	
	xml.endNode ("SwfAssetContext");
}


/// <summary>
/// Writes nothing when there are no listeners, so most display objects produce no EventDispatcher
/// node.
/// </summary>
public static void dumpEventDispatcherToXml(UniSWFXmlDump xml,EventDispatcher dispatcher){
	
	Dictionary< string, List<EventDelegate> > eventsListen =  dispatcher.getEventListeners();
	if(eventsListen==null || eventsListen.Count==0)
		return;
	
	xml.beginNodeOpen("EventDispatcher");
	xml.attr("eventsListenCount",eventsListen.Count.ToString());
	xml.beginNodeClose();
	
	// One list node per event name, holding one node per registered delegate in list order.
	foreach(KeyValuePair< string, List<EventDelegate> > eventList in eventsListen){
	
		xml.beginNodeOpen("EventDelegateList");
		xml.attr("name",eventList.Key);
		xml.beginNodeClose();
	
		List<EventDelegate> list = eventList.Value;
		
		for(int i=0; i<list.Count; i++){
			EventDelegate dispatch = list[i];
			
			xml.beginNodeOpen("EventDelegate");
			xml.beginNodeClose();
			
			if(dispatch.gameObject){
				xml.addString("gameObject",dispatch.gameObject.ToString());
			}
			
			if(dispatch.targetObject!=null){
				xml.addString("targetObject",dispatch.targetObject.ToString());
			}
	
			 if(dispatch.functionName!=null){
				xml.addString("functionName",dispatch.functionName);
			}
			
			xml.addString("dispatchType",dispatch.dispatchType.ToString());
	
			if(dispatch.delegateCallback!=null){
				xml.addString("delegateCallback",dispatch.delegateCallback.ToString());
			}
	
			xml.addBool("useCapture",dispatch.useCapture);
			
	
			if(dispatch.internalDelegate!=null){
				xml.addString("internalDelegate",dispatch.internalDelegate.ToString());
			}
			
			
			xml.endNode("EventDelegate");
		}	
		
		xml.endNode("EventDelegateList");
	}
		
	xml.endNode("EventDispatcher");
}



/// <summary>
/// The level is written as an attribute and the settings as child values through addFloat.
/// </summary>
public static void dumpSceneQualitySettingsToXml(UniSWFXmlDump xml){
			
	xml.beginNodeOpen ("QualitySettings");
	xml.attr ("qualityLevel", QualitySettings.GetQualityLevel().ToString());
	xml.beginNodeClose ();
	
	xml.addFloat ("antiAliasing", QualitySettings.antiAliasing);
	xml.addFloat ("lodBias", QualitySettings.lodBias);
	xml.addFloat ("masterTextureLimit", QualitySettings.masterTextureLimit);
	xml.addFloat ("antiAliasing", QualitySettings.antiAliasing);
	
	xml.endNode("QualitySettings");
}



/// <summary>
/// Resources.FindObjectsOfTypeAll also returns textures that are not in the scene. Names on the
/// ignore list, and empty names, are skipped with an exact, case-sensitive match. textureCount is
/// taken before that filter, so it can exceed the number of nodes written.
/// </summary>
public static void dumpSceneTextureResourcesToXml(UniSWFXmlDump xml){
	Texture[] tex = (Texture[]) Resources.FindObjectsOfTypeAll (typeof(Texture));
	
	xml.beginNodeOpen("TextureResources");
	xml.attr("textureCount",tex.Length.ToString());
	xml.beginNodeClose();
	
	for (int i = 0; i < tex.Length; i++) {
		Texture t = tex [i];
		if((System.Array.IndexOf(editorIngoreTextures,t.name)!=-1) || string.IsNullOrEmpty(t.name)){
			continue;
		}
		
		dumpTextureResourcesToXml (xml, tex [i]);

	}
	
	xml.endNode("TextureResources");
}



/// <summary>
/// The same Texture2D test chooses the opening and the closing tag, so they always match.
/// </summary>
public static void dumpTextureResourcesToXml(UniSWFXmlDump xml, Texture tex){
	
	Texture2D tex2d = tex as Texture2D;
	if(tex2d){
		xml.beginNodeOpen("Texture2D");
	}else{
		xml.beginNodeOpen("Texture");
	}
	
	xml.attr("name",tex.name);
	xml.beginNodeClose();
	
	xml.addString("hideFlags",tex.hideFlags.ToString());
	xml.addFloat("width",tex.width);
	xml.addFloat("height",tex.height);
	xml.addString("filterMode",tex.filterMode.ToString());
	xml.addVector2("texelSize",tex.texelSize);
	xml.addString("wrapMode",tex.wrapMode.ToString());
	xml.addFloat("anisoLevel",tex.anisoLevel);
	
	if(tex2d){
		xml.addString ("format", tex2d.format.ToString());
		xml.addFloat ("mipMapBias", tex2d.mipMapBias);
		xml.addFloat ("mipmapCount", tex2d.mipmapCount);
		
		xml.endNode("Texture2D");
	}else{
		xml.endNode("Texture");
	}
}

public static void dumpMaterialToXml(UniSWFXmlDump xml, Material mat){
	xml.beginNodeOpen ("Material");
	xml.attr ("name", mat.name);
	xml.beginNodeClose ();
	xml.addShaderName ("shader", mat.shader);
	
	// HasProperty is checked before mainTexture is read, and a missing texture fails the Unity
	// object truth test, so no name is written.
	if (mat.HasProperty ("_MainTex") && mat.mainTexture) {
		xml.addString ("mainTextureName", mat.mainTexture.name);
	}
		
	xml.endNode ("Material");
}

/// <summary>
/// Static settings are written even when there is no instance; in that case the Materials and
/// Textures nodes stay empty.
/// </summary>
public static void dumpGlobalTextureManagerToXml(UniSWFXmlDump xml){
	
	xml.beginNodeOpen ("TextureManager");
	xml.beginNodeClose ();
	
	TextureManager texManager = TextureManager.instance;
	
	xml.addBool ("allowEditorUnload", TextureManager.allowEditorUnload);
	
	xml.addString ("baseBitmapShaderName", TextureManager.baseBitmapShaderName);
	xml.addString ("baseBitmapAdditiveMaterial", TextureManager.baseBitmapAdditiveMaterial);
	xml.addString ("baseColorShaderName", TextureManager.baseColorShaderName);
	xml.addString ("baseBitmapMaskMaterial", TextureManager.baseBitmapMaskMaterial);
	
	xml.addShaderName ("baseBitmapShader", TextureManager.baseBitmapShader);
	xml.addShaderName ("baseColorShader", TextureManager.baseColorShader);
	xml.addShaderName ("baseBitmapAddShader", TextureManager.baseBitmapAddShader);
	xml.addShaderName ("baseBitmapMaskShader", TextureManager.baseBitmapMaskShader);
	
	
	
	xml.addBool ("isOpenGL", TextureManager.isOpenGL);
	xml.addBool ("isD3D10", TextureManager.isD3D10);
	xml.addBool ("isD3D", TextureManager.isD3D);
	
	xml.beginNodeOpen("Materials");
	xml.beginNodeClose();
	
	
	if(texManager !=null){
		foreach( KeyValuePair<string,Material> pair in texManager.materials){
			dumpMaterialToXml (xml, pair.Value);
		}
	}
	
	xml.endNode("Materials");
	
	
	xml.beginNodeOpen("Textures");
	xml.beginNodeClose();
	
	
	if(texManager !=null){
		foreach( KeyValuePair<string,Texture> pair in texManager.textures){
			dumpTextureResourcesToXml (xml, pair.Value);
		}
	}
	
	xml.endNode("Textures");
	
	xml.endNode ("TextureManager");
}


/// <summary>
/// Every component is listed, including Transform. Only MovieClip behaviours and overlay cameras
/// get detailed dumps.
/// </summary>
public static void dumpGameObjectToXml(UniSWFXmlDump xml,GameObject go){
		
	xml.beginNodeWithAttr ("GameObject", "name", go.name);

	Component[] allComponets = go.GetComponents<Component>();
	
	for(int i=0; i<allComponets.Length; i++){
		dumpComponentToXml(xml,allComponets[i]);
	}
	
	xml.endNode ("GameObject");
}


/// <summary>
/// MovieClipBehaviour is tested first; anything else that matches neither type gets a name-and-type
/// node.
/// </summary>
public static void dumpComponentToXml(UniSWFXmlDump xml, Component component){
	
	if (component is MovieClipBehaviour) {
		dumpMovieClipBehaviour (xml, component as MovieClipBehaviour);
	} else if (component is MovieClipOverlayCameraBehaviour) {
		dumpMovieClipOverlayCameraBehaviour (xml, component as MovieClipOverlayCameraBehaviour);
	} else {
		xml.beginNodeOpen ("Component");
		xml.attr ("name", component.name);
		xml.attr ("type", component.GetType ().Name);
		xml.beginNodeClose ();
		xml.endNode ("Component");
	}
}


public static void dumpMovieClipBehaviour(UniSWFXmlDump xml, MovieClipBehaviour mcb){
	
	xml.beginNodeWithAttr ("MovieClipBehaviour", "name", mcb.name);
	xml.addBool ("renderOnAwake", mcb.renderOnAwake);
	
	// The mesh dumped is the one applyToMeshRenderer returns when passed null.
	dumpMeshToXml (xml, mcb.gfxGenerator.applyToMeshRenderer (null));
	
	dumpDisplayObjectToXml (xml, mcb.stage);
		
	xml.endNode ("MovieClipBehaviour");
}	

public static void dumpMovieClipOverlayCameraBehaviour(UniSWFXmlDump xml,MovieClipOverlayCameraBehaviour overlay){
	xml.beginNodeWithAttr ("MovieClipOverlayCameraBehaviour", "name", overlay.name);
	
	
	dumpMeshToXml (xml, overlay.gfxGenerator.applyToMeshRenderer (null));
	
	dumpDisplayObjectToXml (xml, overlay.stage);
	
	xml.endNode ("MovieClipOverlayCameraBehaviour");
}	





/// <summary>
/// Recursive. Each node is named after the object's runtime type. Bounds are given in the object's
/// own space, then in its parent's and the stage's space when those exist.
/// </summary>
public static void dumpDisplayObjectToXml(UniSWFXmlDump xml, DisplayObject d, bool dumpChildren=true, bool dumpGraphicsOPs=true){

	string nodeName = d.GetType().Name;
	
	xml.beginNodeWithAttr (nodeName, "name", d.name);
	xml.addFloat ("x",d.x);
	xml.addFloat ("y",d.y);
	xml.addFloat ("scaleX",d.scaleX);
	xml.addFloat ("scaleY",d.scaleY);
	xml.addFloat ("rotation",d.rotation);
	xml.addFloat ("alpha",d.alpha);
	xml.addBool ("visible",d.visible);
	xml.addMatrix ("localMatrix",d.getMatrix());
	xml.addMatrix ("concatMatrix",d.getFullMatrix());
	xml.addRect ("bounds",d.getBounds(null).rect);
	
	if(d.parent!=null){
		xml.addRect ("boundsInParent",d.getBounds(d.parent).rect);
	}
	
	if(d.stage!=null){
		xml.addRect ("boundsInStage",d.getBounds(d.stage).rect);
	}
	
	
	if (d is pumpkin.display.Sprite) {
		pumpkin.display.Sprite s = d as pumpkin.display.Sprite;
		dumpGraphicsToXml (xml, s.graphics);
	}
	
	if (d is BitmapTextField) {
		BitmapTextField bmpTxt = d as BitmapTextField;
		dumpBitmapTextFieldToXml(xml,bmpTxt);
	}
	
	if (d is MovieClip) {
		MovieClip mc = d as MovieClip;
		// With addTags false, the frame fields go straight into this display object's node instead
		// of a nested MovieClip node.
		dumpMovieClipToXml(xml,mc,false);
	}

	// Every display object is passed in; one with no listeners adds nothing.
	dumpEventDispatcherToXml (xml, d);
	
	if (d is DisplayObjectContainer) {
		DisplayObjectContainer doc = d as DisplayObjectContainer;
		
		for(int i=0; i<doc.numChildren; i++){
			// Children are dumped inside the parent's node, with both flags passed down unchanged.
			dumpDisplayObjectToXml (xml,doc.getChildAt(i),dumpChildren,dumpGraphicsOPs);
		}
		
	}
	
	xml.endNode (nodeName);
}

/// <summary>
/// With addTags true, the frame fields are wrapped in their own MovieClip node.
/// </summary>
public static void dumpMovieClipToXml(UniSWFXmlDump xml, MovieClip mc, bool addTags=true){
	if(addTags)
		xml.beginNode("MovieClip");
	
	xml.addFloat("currentFrame",mc.currentFrame);
	xml.addFloat("totalFrames",mc.totalFrames);
	
	
	if(addTags)
		xml.endNode("MovieClip");
}


public static void dumpGraphicsToXml(UniSWFXmlDump xml, pumpkin.display.Graphics gfx){
	xml.beginNode ("Graphics");
	
	// One node per draw operation, in drawing order.
	for (int i=0; i<gfx.drawOPs.Count; i++) {
		GraphicsDrawOP op =	gfx.drawOPs[i];
		dumpGraphicsDrawOPToXml(xml,op);
	}
	
	
	xml.endNode ("Graphics");
}


public static void dumpGraphicsDrawOPToXml(UniSWFXmlDump xml, GraphicsDrawOP op){
	xml.beginNode ("GraphicsDrawOP");
	
	xml.addFloat("x",op.x);
	xml.addFloat("y",op.y);
	xml.addFloat("drawWidth",op.drawWidth);
	xml.addFloat("drawHeight",op.drawHeight);
	
	xml.addColor("color",op.color);
	
	if(op.material){
		dumpMaterialToXml(xml,op.material);
	}
	
	
	// The matrix is written only when present; the other fields are written for every operation.
	if(op.matrix!=null){
		xml.addMatrix("matrix",op.matrix);
	}
	
	xml.endNode ("GraphicsDrawOP");
}


public static void dumpBitmapTextFieldToXml(UniSWFXmlDump xml,BitmapTextField bmpTxt){
	
	xml.beginNode ("BitmapTextField");
	
	xml.endNode ("BitmapTextField");
}

/// <summary>
/// Writes vertices and colors, then one index array per submesh, named index[0], index[1] and so
/// on.
/// </summary>
public static void dumpMeshToXml(UniSWFXmlDump xml, Mesh m){
	xml.beginNodeWithAttr ("Mesh","name",m.name);
	xml.addArray ("vertices",m.vertices);
	xml.addArray ("colors",m.colors);


	for(int i=0; i<m.subMeshCount; i++){
		xml.addArray("index["+i+"]",m.GetIndices(i));
	}

	xml.endNode ("Mesh");
}
}
