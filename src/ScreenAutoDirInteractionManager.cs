/*
 * Provides directional keyboard or gamepad navigation over MovieClip buttons on a display
 * container. Candidates come from an explicit button list, or, while that list is null, from the
 * screen's direct children filtered by name. moveInteractionDir scores every eligible candidate by
 * direction and distance from the current selection, or follows a registered hint. It then calls
 * setSelected, which un-highlights the old clip, highlights the new one and notifies
 * onSelectionChange. click and inputDown let a caller act on the current selection.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using pumpkin.display;
using pumpkin.events;

public class ScreenAutoDirInteractionManager
{
    /// <summary>
    /// A candidate's name must contain this substring; null accepts every child.
    /// </summary>
    public string defaultBtnNameFilter = "btn";
    protected string m_DefaultBtnName;
    protected MovieClip m_DefaultFocus;
    
    
	protected MovieClip m_Selected;
    protected DisplayObjectContainer m_Screen;
    protected int m_DelayUpdate;
    
    /// <summary>
    /// While null, navigation and findTarget scan m_Screen's direct children instead.
    /// </summary>
    public List< MovieClip > buttons;
    
    public float weightFactor = 1000;
    public float maxDotOffset = 0.2f;
    
    public Action< ScreenAutoDirInteractionManager > onSelectionChange;
    
    /// <summary>
    /// Override for one button and direction: moving that way jumps straight to target.
    /// </summary>
    private class DispDirHint {
        public bool useAbsDir;
        public Vector2 dir;
        public string target;
    }
    
    private Dictionary< string, DispDirHint > m_Hints = new Dictionary< string, DispDirHint >();
    
    /// <summary>
    /// Given button names, only the children found under those names become candidates, and missing
    /// ones are skipped. The default selection is applied without highlighting.
    /// </summary>
    public ScreenAutoDirInteractionManager( DisplayObjectContainer screen, string defaultBtnName = null, string[] buttonNames = null ) {
        m_Screen = screen;
        m_DefaultBtnName = defaultBtnName;
        if ( buttonNames != null && buttonNames.Length > 0 ) {
            this.buttons = new List<MovieClip>();
            for ( int i = 0; i < buttonNames.Length; i++ ) {
                MovieClip child = screen.getChildByName<MovieClip>( buttonNames[ i ] );
                if (child == null) {
                    continue;
                }
                
                this.buttons.Add( child );
            }
        }
        setDefaultSelection(false);
    }
    
    /// <summary>
    /// Appends every filtered MovieClip child; unlike addButton it does not skip duplicates.
    /// </summary>
    public void addScreenToButtons( DisplayObjectContainer screen ) {
        if (this.buttons == null) {
            this.buttons = new List<MovieClip>();
        }
        
        for ( int i = 0; i < screen.numChildren; i++ ) {
            var child = screen.getChildAt(i);
            if (!_filterChild(child)) {
                continue;
            }
            if ( child is MovieClip) {
                this.buttons.Add( child as MovieClip );
            }
        }
    }
    
    public void addButton( MovieClip btn) {
        if (this.buttons == null) {
            this.buttons = new List<MovieClip>();
        }
        if (this.buttons.Contains(btn) == false) {
            this.buttons.Add(btn);
        }
    }
    
    /// <summary>
    /// Looks the name up on the screen when there is no button list, otherwise in the list, where
    /// the last match wins. A name that matches nothing leaves m_DefaultFocus as it was, and that
    /// value is what gets selected.
    /// </summary>
    public void setDefaultSelection(bool hilite=false) {
        if (string.IsNullOrEmpty( m_DefaultBtnName)) {
            m_DefaultBtnName = null;
        } else
        if ( this.buttons == null  ) {
            if ( m_Screen != null ) {
                m_DefaultFocus = m_Screen.getChildByName<MovieClip>( m_DefaultBtnName );
            }
        } else {
            for (int i = 0; i < this.buttons.Count; i++ ) {
               if ( this.m_DefaultBtnName == this.buttons[i].name ) {
                    m_DefaultFocus = this.buttons[i];
               }
            }
        }
        this.setSelected( m_DefaultFocus, hilite );
    }
    
    public DisplayObject getCurrentFocus() {
        return this.m_Selected;
    } 
    
    /// <summary>
    /// Only a selected clip with mouse input enabled gets the synthetic click.
    /// </summary>
    public void click() {
        if ( m_Selected != null && m_Selected.mouseEnabled ) {
			m_Selected.fireEvent( new MouseEvent( MouseEvent.CLICK, true, true ) );
        }
    }
    
    protected virtual bool _filterChild( DisplayObject child ) {
        if ( defaultBtnNameFilter == null ) {
            return true;
        }
        if ( child.name == null || !child.name.Contains( defaultBtnNameFilter ) ) {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// With nothing selected, the default focus is taken if set; otherwise the first eligible child
    /// becomes the selection. Otherwise each visible, on-stage, named and filtered child other than
    /// the selection is scored, and the lowest weight wins. With no candidate the selection stays
    /// unchanged.
    /// </summary>
    public void moveInteractionDir(Vector2 dir) {
        /* select the child visible that is in the closest direction */
        MovieClip bestChild = null;
        
        if ( !enabled ) {
          return;  
        }
        
        
        if ( m_Screen == null && this.buttons == null) {
          return;  
        }
        
        if ( m_Selected == null &&  m_DefaultFocus != null ) {
            setSelected( m_DefaultFocus, true );
            return;
        }
        
        var bestWeight = -1f;
        var dispAngles = new List<DispAngleState>();
        
        for (int i = 0; i < ( (this.buttons == null ) ?  m_Screen.numChildren :  this.buttons.Count ); i++) {
            var child = ( this.buttons == null ) ? m_Screen.getChildAt(i) :  this.buttons[i];
            if (!(child is MovieClip)) {
                continue;
            }
            if ( !child.visible || child.alpha == 0 ) {
                continue;
            }
            if ( child.stage == null ) {
                Debug.Log("ingoring removed " +  child );
                continue;
            }
            if (string.IsNullOrEmpty( child.name ))  {
                continue;
            }
            
            var mc = child as MovieClip;
            
            if (!_filterChild(child)) {
                continue;
            }
            
            // variant: find child closest to origin with > 0 dot 
            if ( m_Selected == null ) {
                dispAngles.Add( new DispAngleState( mc, 0,0, 0 ) );
                break;
            }
            
            if ( m_Selected == child ) {
                continue;
            }
            
            var selectedPos = m_Selected.localToGlobal( Vector2.zero );
            var childOfs = child.localToGlobal( Vector2.zero );
            var diff = new Vector2( childOfs.x - selectedPos.x, childOfs.y - selectedPos.y  ) ;
            
            var dot = Vector2.Dot(diff.normalized, dir.normalized);
            // Keys join the button name and dir's string form, so addAbdDirHint must have been
            // given an equal vector. The hint is only checked once some other eligible child is
            // reached.
            if ( m_Hints.ContainsKey( m_Selected.name + "_" + dir ) ) {
                var hs = m_Hints[ m_Selected.name + "_" + dir ];
                if ( hs.useAbsDir && hs.dir == dir ){
                    var target = this.findTarget( hs.target );
                    if ( target != null ) {
                        dispAngles.Clear();
                        bestChild = target;
                        break;
                    }
                }
            }
            // The cosine becomes 1 + cosine: 0 for a child exactly opposite dir, 2 for one exactly
            // along it. With maxDotOffset 0.2, only children whose cosine is at most -0.8 stay.
            dot = Mathf.Abs(-1- dot );
            if ( dot > maxDotOffset  ) {
                continue;
            }
            
            var dist = Vector2.Distance( new Vector2( selectedPos.x, selectedPos.y), new Vector2(  childOfs.x, childOfs.y) );
            var ds = new DispAngleState( mc, dot, dist, weightFactor );
            dispAngles.Add( ds );
            
        }
        
        // After the ascending sort the first entry has the lowest weight; among equal weights the
        // loop keeps the first.
        dispAngles.Sort( new DispAngleStateComparer() );
        for ( int i = 0; i < dispAngles.Count; i++ ) {
            var cAng = dispAngles[ i ];
            var weight  = cAng.weight;
            if ( bestWeight == -1 || weight < bestWeight ) {
              bestChild = cAng.child;
              bestWeight = weight;
            } 
        }
        
        
        if ( bestChild != null  ) {
            setSelected( bestChild, true );
        }
        
    }
    
    /// <summary>
    /// Unlike navigation, this ignores visibility and the name filter and returns the first
    /// on-stage clip with exactly that name.
    /// </summary>
    private MovieClip findTarget( string name ) {
        for (int i = 0; i < ( (this.buttons == null ) ?  m_Screen.numChildren :  this.buttons.Count ); i++) {
            var child = ( this.buttons == null ) ? m_Screen.getChildAt(i) :  this.buttons[i];
            if (!(child is MovieClip)) {
                continue;
            }
            if ( child.stage == null ) {
                Debug.Log("ingoring removed " +  child );
                continue;
            }
            if (string.IsNullOrEmpty( child.name ))  {
                continue;
            }
            
            var mc = child as MovieClip;
            
            if ( mc.name == name ) {
                return mc;
            }
        }
        return null;
    }
    
    private class DispAngleState {
        public MovieClip child;
        public float dot;
        public float dist;
        public float weight;
        
        public DispAngleState( MovieClip child, float dot, float dist, float weightFactor ) {
            this.child = child;
            this.dot = dot;
            this.dist = dist;
            // Lower is better. With factor 1000, dot 0.1 at distance 50 weighs 150, while dot 0 at
            // distance 120 weighs 120 and wins.
            this.weight = dot * weightFactor  + dist;
        }
    }
    
    private class DispAngleStateComparer : IComparer<DispAngleState> {
        public  int Compare(DispAngleState a, DispAngleState b) {
            if (a.weight > b.weight)
                return 1;
            if 	(a.weight < b.weight)
                return -1;
            else
                return 0;
        }
    }
    
    /// <summary>
    /// The old selection is un-highlighted first: a single-frame clip loses its overlay sprite, and
    /// others go back to frame 1. With hilite, a single-frame clip gets a reused or new 20%-alpha
    /// cyan rectangle over its bounds, and others go to frame 2. The callback fires on every call,
    /// even when clearing to null.
    /// </summary>
    public void setSelected( MovieClip newSelected, bool hilite = true ) {
    
        if ( m_Selected != null )  {
			if (m_Selected is MovieClip )  {
				var omc = m_Selected;
				if (omc.totalFrames == 1) { // egg rect on victory 
					var ohigh = omc.getChildByName<Sprite>("__auto_dummy_autohilite");
					if (ohigh != null) {
						omc.removeChild( ohigh );
					}
				} else { 
	                omc.gotoAndStop(1);
				}
			}
        }
        
        m_Selected = newSelected;
        
        if ( m_Selected != null )  {
        	if ( hilite ) {
				if (m_Selected is MovieClip )  {
					var mc = m_Selected;
					if (mc.totalFrames == 1) { // egg rect on victory 
						var high = mc.getChildByName<Sprite>("__auto_dummy_autohilite");
						if (high == null) {
						  var bounds = mc.getBounds( null ).rect;
						  high = new Sprite();
						  high.name = "__auto_dummy_autohilite";
						  high.graphics.drawSolidRectangle( new Color( 0,1,1,0.2f ), bounds.x, bounds.y, bounds.width, bounds.height );
						  ButtonUtils.bounceAnim( high, -1.0f );
						  mc.addChild( high );
						}
						high.visible = true;
					} else {
						mc.gotoAndStop(2);
					}
				}
        	}
        }
        
        if ( onSelectionChange != null ) {
            onSelectionChange( this );
        }
    
    }
    
	public void update() {
	}

	/// <summary>
	/// True only on the frame a confirm button or key goes down, and never while mouse button 0 or
	/// a touch is held.
	/// </summary>
	public bool inputDown {
		get {
		
			// mouse down is not the action 
			var bMouseNav = Input.GetMouseButton( 0 ) || Input.touchCount > 0; 
			return ( 
			    Input.GetButtonDown("Fire1") || 
			    Input.GetButtonDown("Jump") || 
		        Input.GetKeyDown( KeyCode.Return  ) ||  
			    Input.GetKeyDown( KeyCode.KeypadEnter ) 
			 ) && !bMouseNav;
		   
		}
	}
	
	protected Vector2 m_LastAxis = Vector2.zero;
	protected bool m_Enabled = true;

	/// <summary>
	/// Disabling clears the selection, and moveInteractionDir does nothing while disabled.
	/// </summary>
	public bool enabled {
		get { return m_Enabled; }
		set { 
            m_Enabled = value; 
            if ( !m_Enabled ) {
                m_DelayUpdate = 1;
                this.setSelected( null, true );
            }
        }
	}

    /// <summary>
    /// Replaces any earlier hint registered for the same button and direction.
    /// </summary>
    public void addAbdDirHint( string disp, Vector2 dir, string target ) {
        var ds = new DispDirHint();
        ds.useAbsDir = true;
        ds.dir = dir;
        ds.target = target;
        m_Hints[ disp + "_" + dir ] = ds;
    }
    
}
