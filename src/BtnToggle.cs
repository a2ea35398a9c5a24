/*
 * A two-state toggle whose "btn" child shows stateStrings[0] when off and stateStrings[1] when on.
 * Tapping btn flips the on property; only a real change updates the text, writes the bound
 * ValueObject field and dispatches CEvent.CHANGED.
 */
using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.ui;
using pumpkin.tweener;
using pumpkin.core.net;

public class BtnToggle : Widget
{
    public BtnToggle () : base ()
    {
        // Index 0 is the off text and index 1 the on text; a replacement array needs both entries.
        stateStrings = new string[] { "OFF", "ON" };
        stop ();
        
        addEventListener ( CEvent.ADDED_TO_STAGE, onAddedToStage, false );
    }
    
    public BtnToggle ( string uri ) : base ( uri )
    {
        stateStrings = new string[] { "OFF", "ON" };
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
        
        txt = getChildByName<TextField> ( "txt" );
        
        btn = getChildByName<MovieClip> ( "btn" );

        ScreenUtils.createButton ( btn, onToggle );
        
        // Shows the text for the current state once the children exist; through setState this also
        // writes m_On to any bound VO.
        setState ( m_On );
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
            txt = getChildByName<TextField> ( "txt" );
            
            if ( value.StartsWith ( "ID_" ) )
            {
                value = pumpkin.core.text.Localization.t ( value );
            }
            
            txt.text = value;
            ButtonUtils.autoFitTextField ( txt, new Vector2 ( 0, 0 ), 0.1f );
        }
    }
        
    protected void onToggle ( CEvent e )
    {
        ButtonUtils.bounceAnim ( e.currentTarget as DisplayObject, -1 );
        // Going through the on property makes the flip dispatch CHANGED.
        on = !on;
    }
    
    bool m_On = false;

    public bool on
    {
        get
        {
            return m_On;
        }
        
        set
        {
            // Assigning the current state does nothing: no CHANGED event fires and the VO is not
            // written.
            if ( value != m_On )
            {
                setState ( value );
                dispatchEvent ( new CEvent ( CEvent.CHANGED ) );
            }
        }
    }
    
    protected void setState ( bool on )
    {
        m_On = on;
        
        btn = getChildByName<MovieClip> ( "btn" );
        TextField txt = btn.getChildByName<TextField> ( "txt" );
        
        if ( txt != null )
        {
            txt.text = stateStrings [ m_On ? 1 : 0 ];
        }

        writeToVO ();
    }
    
    ValueObject m_BoundValueObject = null;
    string m_FieldName;
    
    public void setValueObject ( ValueObject vo, string fieldName )
    {
        m_BoundValueObject = vo;
        m_FieldName = fieldName;
        
        readFromVO ();
    }
    
    public void readFromVO ()
    {
        if ( m_BoundValueObject == null )
            return;
        bool value = ValueObject.convertToBool ( m_BoundValueObject.getAttribute ( m_FieldName ) );
        // A VO value that differs from m_On fires CHANGED and is written back unchanged by
        // setState; an equal value leaves everything as is.
        on = value;
    }
    
    public void writeToVO ()
    {
        if ( m_BoundValueObject == null )
            return;

        m_BoundValueObject.setAttribute ( m_FieldName, m_On );
    }
    
    public override void refresh ()
    {
        base.refresh ();
        readFromVO ();
    }

    public string[] stateStrings;
}
