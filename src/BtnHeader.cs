/*
 * Shows a text label and reports its size from a hit area captured when added to the stage;
 * assigning size has no effect.
 */
using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.ui;
using pumpkin.tweener;

public class BtnHeader : Widget
{
    public BtnHeader () : base ()
    {
        init ();
    }
    
    public BtnHeader ( string linkage ) : base ( linkage )
    {
        init ();
    }
    
    void init ()
    {
        stop ();
        
        addEventListener ( CEvent.ADDED_TO_STAGE, onAddedToStage, false );
    }
    
    private void onAddedToStage ( CEvent e )
    {
        stop ();
        
		MovieClip hit_mc = getChildByName<MovieClip> ( "hit" );
		
		if ( hit_mc != null )
		{
			hit_mc.alpha = 0;
			// The stored rect is the whole widget's bounds in its parent's space, not the hit
			// clip's; with no "hit" child it stays empty and size is (0, 0).
			m_HitRect = getBounds ( parent ).rect;
		}
    }
		
    TextField txt;
    MovieClip btn;
	Rect m_HitRect;
		
    public override Vector2 size
    {
        get
        {
            return new Vector2 ( m_HitRect.width, m_HitRect.height );
        }
        
        set
        {
        }
    }
    
    public string label
    {
        set
        {
            // An "ID_" prefix marks a localization key, e.g. "ID_TITLE" is translated while
            // "Title" is shown as given.
            if ( value.StartsWith ( "ID_" ) )
            {
                value = pumpkin.core.text.Localization.t ( value );
            }
            
            txt = getChildByName<TextField> ( "txt" );
            
            txt.text = value;
            ButtonUtils.autoFitTextField ( txt, new Vector2 ( 0, 0 ), 0.1f );
        }
    }
}
