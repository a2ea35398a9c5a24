/*
 * Grabs the whole screen into one RGB texture and passes it to a callback, either at the end of
 * the current frame through a coroutine or at once. The callback is stored in a field and read
 * only when capture completes. A second captureFrame before the frame ends therefore also replaces
 * the callback of the pending capture.
 */
using UnityEngine;
using System;
using System.Collections;

public class CaptureResult {
	public Action< CaptureResult > complete;
    public Texture2D[] frames;
}
  
public class ScreenCaptureSession : MonoBehaviour
{
	
	public Action<CaptureResult> onComplete;
    public bool captureNextFrame = true;
    
    public void captureFrame (Action< CaptureResult > onComplete = null ) 
    {
        var res = new CaptureResult();
        this.onComplete = onComplete;
        if ( this.captureNextFrame ) {
            StartCoroutine(OnCaptureFrame( res ));
        } else {
            this.captureFrameNow( res );
        }
    }
    
	private IEnumerator OnCaptureFrame(CaptureResult result)
	{
		// Waiting for the end of the frame lets rendering finish before ReadPixels copies the
		// screen.
		yield return new WaitForEndOfFrame();
		
		int width = Screen.width;
		int height = Screen.height;
		
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		
        
        result.frames = new Texture2D[] { tex };
        
		if ( onComplete != null ) {
			onComplete( result );
		}
	}
    
	private void captureFrameNow(CaptureResult result)
	{
        int width = Screen.width;
        int height = Screen.height;
		
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		
        
        result.frames = new Texture2D[] { tex };
        
		if ( onComplete != null ) {
			onComplete( result );
		}
	}
    
}
