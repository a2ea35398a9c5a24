/*
 * Base MovieClip that provides the IWidget surface: position, measured size, a stored data object,
 * event listener forwarding and an overridable refresh. Both constructors stop the clip on its
 * current frame. setText fills a named child text field, localizing values that start with "ID_",
 * and then refits the text.
 */
using pumpkin.events;
using pumpkin.display;
using pumpkin.core.text;
using pumpkin.tweener;
using pumpkin.text;
using pumpkin.ui;
using UnityEngine;

public class Widget: MovieClip, IWidget
{

    protected object m_Data;

    public Widget() : base() { stop(); }

    public Widget(string uri) : base(uri) { stop(); }


    public virtual Vector2 size
    {
        get
        {
            // Uses the bounds in the parent's coordinates, so the size includes this clip's own
            // scale. The setter ignores assignments.
            Rect bounds = getBounds(parent).rect;
            return new Vector2(bounds.width, bounds.height);

        }
        set
        {

        }
    }

    public virtual Vector2 position
    {
        get
        {
            return new Vector2(x, y);
        }
        set
        {
            x = value.x;
            y = value.y;
        }
    }

    /// <summary>
    /// Reports no child content, and the setter discards anything assigned.
    /// </summary>
    public virtual IWidget content
    {
        get
        {
            return null;
        }
        set
        {
            

        }
    }

    public virtual object dataProvider
    {
        get
        {
            return  m_Data;
        }
        set
        {
             m_Data=value;
        }

    }

    /// <summary>
    /// Public wrappers that forward to the base dispatcher with the same capture flag.
    /// </summary>
    public void addEventListener(string type, EventDispatcher.EventCallback listenerFun, bool useCapture = false)
    {
        base.addEventListener(type, listenerFun, useCapture);
    }

    public void removeEventListener(string type, EventDispatcher.EventCallback listenerFun, bool useCapture = false)
    {
        base.removeEventListener(type, listenerFun, useCapture);

    }
    /// <summary>
    /// Empty hook for subclasses to redraw from dataProvider or other state.
    /// </summary>
    public virtual  void refresh()
    {
      
    }


    /// <summary>
    /// value must be non-null and the named text field must exist. Fitting uses a zero offset.
    /// </summary>
    public void setText(string fieldName,string value)
    {
		if(value.StartsWith("ID_"))
			value=Localization.t(value);
		
        TextField tf=getChildByName<TextField>(fieldName);

	        tf.text=value;
	        ButtonUtils.autoFitTextField(tf,new Vector2(0,0));
    }



    /// <summary>
    /// The explicit IWidget members read and write the MovieClip's own position directly.
    /// </summary>
    float IWidget.x
    {
        set
        {
            base.x = value;
        }

        get
        {
            return base.x;
        }
    }

    float IWidget.y
    {
        set
        {
            base.y = value;
        }

        get
        {
            return base.y;
        }
    }
}
