/*
 * A draggable slider that keeps a normalized position m_Value in 0..1 and maps it onto
 * [m_RangeStart, m_RangeEnd] for its label and for an optional bound ValueObject field. On stage
 * add it builds a horizontal constraint line from the "slider" track and places the "btn" thumb.
 * Pressing the thumb starts a constrained drag, each mouse move recomputes m_Value, relabels and
 * writes the VO, and mouse up ends the drag.
 */
using UnityEngine;
using System.Collections.Generic;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.ui;
using pumpkin.tweener;
using pumpkin.core.net;

public class BtnSlider : Widget
{
    public BtnSlider () : base ()
    {
        init ();
    }
    
    public BtnSlider ( string linkage ) : base ( linkage )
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
		
        txt = getChildByName<TextField> ( "txt" );
        
        btn = getChildByName<MovieClip> ( "btn" );
        m_Slider = getChildByName<MovieClip> ( "slider" );

        ScreenUtils.createButton ( btn, onClick );
        btn.addEventListener ( MouseEvent.MOUSE_DOWN, onDownCap );

        addEventListener ( "ParentDragging", onParentDrag, false );
        
        // The constraint is a zero-height line through the track's vertical centre, inset by half
        // the thumb width at each end. Example: track at x 0, width 300, thumb width 40 gives x =
        // 20, width = 260, so the thumb's x runs 20..280.
        m_ConstrainRect = m_Slider.getBounds ( m_Slider.parent ).rect;
        m_ConstrainRect.y += m_ConstrainRect.height / 2;
        m_ConstrainRect.height = 0;
        m_ConstrainRect.x += btn.width / 2;
        m_ConstrainRect.width -= btn.width;
        
        btn.y = m_ConstrainRect.y;
        // A value set before stage add placed the thumb against an empty rect, so it is placed
        // again now that m_ConstrainRect is known.
        _updateSliderFromValue ();
        _updateSliderLabel ();
    }
		
    TextField txt;
    MovieClip btn;
    MovieClip m_Slider;
    float m_Value = 0;
    float m_RangeStart;
    float m_RangeEnd = 100;
	Rect m_HitRect;
    bool m_IsFloat;
    
    public Dictionary<int, string> intLabels;
    public bool autoFitLabelText;
		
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
            if ( value.StartsWith ( "ID_" ) )
            {
                value = pumpkin.core.text.Localization.t ( value );
            }
            
            txt = getChildByName<TextField> ( "txt" );
            
            txt.text = value;
            ButtonUtils.autoFitTextField ( txt, new Vector2 ( 0, 0 ), 0.1f );
        }
    }
    
    float m_StartX;
    bool m_Down;
        
    protected void onClick ( CEvent e )
    {
        m_StartX = btn.x;
    }
    
    protected void onDownCap ( CEvent e )
    {
        m_Down = true;
        m_StartX = btn.x;
        // Move and up are heard on the stage so the drag keeps tracking when the pointer leaves
        // the thumb.
        btn.startDrag ( true, m_ConstrainRect );
        
        btn.stage.addEventListener ( MouseEvent.MOUSE_MOVE, onDrag );
        stage.addEventListener ( MouseEvent.MOUSE_UP, onUpCap );
    }
    
    protected void onUpCap ( CEvent e )
    {
        m_Down = false;
        btn.stopDrag ();
        btn.stage.removeEventListener ( MouseEvent.MOUSE_MOVE, onDrag );
        stage.removeEventListener ( MouseEvent.MOUSE_UP, onUpCap );
    }
    
    Rect m_ConstrainRect;
    
    protected void onDrag ( CEvent e )
    {
        // Moving more than 20 px from where the press began fires "ChildDragging" from the widget.
        if ( Mathf.Abs ( m_StartX - btn.x ) > 20 )
        {
            fireEvent ( new CEvent ( "ChildDragging", true, true ) );
        }
        
        // m_Value is set directly, not through sliderValue, so a drag is not clamped and OnChanged
        // is not called. With the rect above, a thumb at x 150 gives (150 - 20) / 260 = 0.5.
        m_Value = ( btn.x - m_ConstrainRect.x ) / m_ConstrainRect.width;
        _updateSliderLabel ();
        
        writeToVO ();
    }
    
    protected void onParentDrag ( CEvent e )
    {
        if ( m_Down == false )
            return;
            
        // Only while the thumb is held: it snaps back to where the press began and that value is
        // stored, undoing the drag; m_Down stays true until mouse up.
        btn.x = m_StartX;
        btn.stopDrag ();
        m_Value = ( btn.x - m_ConstrainRect.x ) / m_ConstrainRect.width;
        _updateSliderLabel ();
        writeToVO ();
    }
    
    protected void _updateSliderLabel ()
    {
        btn = getChildByName<MovieClip> ( "btn" );
        TextField txt = btn.getChildByName<TextField> ( "txt" );
        
        if ( txt != null )
        {
            // Example: range 0..100 and m_Value 0.5 show "50", or intLabels[50] when present; the
            // int cast truncates, so 49.9 shows 49. Float mode on 0..1 with 0.256 shows "0.26".
            float new_range = m_RangeEnd - m_RangeStart;
            if ( m_IsFloat == true )
            {
                txt.text = ( m_RangeStart + m_Value * new_range ).ToString ( "0.00" );
            }
            else
            {
                int value = (int)(m_RangeStart + m_Value * new_range);
                string valueStr = string.Empty;
                
                if ( intLabels != null && intLabels.ContainsKey ( value ) )
                {
                    valueStr = string.Empty + intLabels [ value ];
                }
                else
                {
                    valueStr = string.Empty + value;
                }
                
                txt.text = valueStr;
                
                if ( autoFitLabelText )
                {
                    ButtonUtils.autoFitButtonText ( btn, new Vector2 ( 0, -6 ), 0.1f );
                }
            }
        }

    }
    
    protected void _updateSliderFromValue ()
    {
        btn = getChildByName<MovieClip> ( "btn" );
        btn.x = m_ConstrainRect.x + m_Value * m_ConstrainRect.width;
    }
    
    public float sliderValue
    {
        get
        {
            return m_Value;
        }
        
        set
        {
            // Values outside 0..1 are clamped, e.g. 1.4 becomes 1.
            m_Value = value;
            if ( m_Value < 0 )
                m_Value = 0;
            if ( m_Value > 1 )
                m_Value = 1;
                
            _updateSliderLabel ();
            _updateSliderFromValue ();
            
            OnChanged ();
        }
    }
    
    ValueObject m_BoundValueObject = null;
    string m_FieldName;
    
    /// <summary>
    /// Reads the field at once, so the slider shows the VO's value immediately; rangeStart and
    /// rangeEnd must differ, as readFromVO divides by their difference.
    /// </summary>
    public void setValueObject ( ValueObject vo, string fieldName, float rangeStart, float rangeEnd, bool isFloat = false )
    {
        m_BoundValueObject = vo;
        m_FieldName = fieldName;
        
        m_RangeStart = rangeStart;
        m_RangeEnd = rangeEnd;
        m_IsFloat = isFloat;
        
        readFromVO ();
    }
    
    public void readFromVO ()
    {
        if ( m_BoundValueObject == null )
            return;
        // Example: range 10..20 and a stored 15 gives (15 - 10) / 10 = 0.5; a stored 25 gives 1.5,
        // which sliderValue clamps to 1.
        float value = ValueObject.convertToFloat ( m_BoundValueObject.getAttribute ( m_FieldName ) );
        value -= m_RangeStart;
        float range = m_RangeEnd - m_RangeStart;
        sliderValue = value / range;
    }
    
    public void writeToVO ()
    {
        if ( m_BoundValueObject == null )
            return;
        float range = m_RangeEnd - m_RangeStart;
        // The value is stored unrounded even in integer mode, e.g. 0.505 on 0..100 writes 50.5
        // while the label shows 50.
        m_BoundValueObject.setAttribute ( m_FieldName, m_RangeStart + m_Value * range );
    }
    
    protected virtual void OnChanged ()
    {
    }
    
    public override void refresh ()
    {
        base.refresh ();
        readFromVO ();
    }
}
