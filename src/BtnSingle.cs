/*
 * A single-button widget whose "btn" child carries the label; once on the stage it hides "hit",
 * stores the widget's bounds for size, turns "btn" into a button and fits its text.
 */
using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.ui;
using pumpkin.tweener;

public class BtnSingle : Widget
{
    public BtnSingle () : base ()
    {
        init ();
    }
    
    public BtnSingle ( string linkage ) : base ( linkage )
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
			m_HitRect = getBounds ( parent ).rect;
		}
        
        btn = getChildByName<MovieClip> ( "btn" );

        ScreenUtils.createButton ( btn, onClick );
        ButtonUtils.autoFitButtonText ( btn, new Vector2 ( 0, -6 ), 0.1f );
		
        btn.addEventListener ( MouseEvent.MOUSE_DOWN, onClick );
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
            // An "ID_" prefix marks a localization key; other strings are shown as given.
            if ( value.StartsWith ( "ID_" ) )
            {
                value = pumpkin.core.text.Localization.t ( value );
            }
            
            btn = getChildByName<MovieClip> ( "btn" );
            // btn is fetched here rather than read from the field, because the field is only
            // assigned in onAddedToStage; the label's text field sits inside btn, not on the
            // widget itself.
            txt = btn.getChildByName<TextField> ( "txt" );
            
            txt.text = value;
            ButtonUtils.autoFitTextField ( txt, new Vector2 ( 0, 0 ), 0.1f );
        }
    }
    
    protected void onClick ( CEvent e )
    {
    }
    
    protected virtual void OnChanged ()
    {
    }
}
