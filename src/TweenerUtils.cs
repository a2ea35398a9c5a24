/*
 * Coroutine helper that registers a completion callback on a tween, then yields at each frame end
 * until that callback has set its local flag.
 */
using UnityEngine;  
using System.Collections; 
using System.Collections.Generic;  
using pumpkin.events;
using pumpkin.display;
using pumpkin.serialization.json;
using pumpkin.tweener;


public class TweenerUtils {

    public static IEnumerator waitTweenComplete(TweenerObj tween){

        bool complete=false;
        tween.OnComplete(delegate() {
            complete=true;
        });
        
        while(!complete){
            yield return new WaitForEndOfFrame();
        }
    }
}
