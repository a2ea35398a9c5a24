/*
 * Highlights, each frame, the display object under the mouse on the overlay stage and prints its
 * geometry on screen. Update detaches the previous frame's highlight sprites, hit-tests the stage
 * at the mouse and calls drawBounds. drawBounds fills the target's bounds with a new sprite,
 * recurses into its child containers and swaps the sprite into the container's children. Every
 * sprite it creates is kept in g_DebugSprites so the next Update can detach it. OnGUI then prints
 * the properties of the object that Update stored in underMouseInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.utils;
using pumpkin.swf;

public class UniSWFVisualDebugger : MonoBehaviour
{
    /// <summary>
    /// Set by Update to the object last hit under the mouse, or null when nothing was hit; OnGUI
    /// reads it.
    /// </summary>
    public DisplayObject underMouseInfo;

    /// <summary>
    /// Highlight sprites created since the last Update; they are detached and the list cleared at
    /// the start of each frame, so highlights don't pile up.
    /// </summary>
    List<DebugDrawSprite> g_DebugSprites = new List<DebugDrawSprite>();

    public class DebugDrawSprite : pumpkin.display.Sprite
    {
    }

    void Start()
    {
    }

    void Update()
    {
        for (int i = 0; i < g_DebugSprites.Count; i++)
        {
            if (g_DebugSprites[i].parent != null)
            {
                g_DebugSprites[i].parent.removeChild(g_DebugSprites[i]);
            }
        }
        g_DebugSprites.Clear();
  
        Stage stage = MovieClipOverlayCameraBehaviour.instance.stage;

        // Input.mousePosition counts y from the bottom of the screen and the code flips it to
        // count from the top: on a 600 pixel high screen, a mouse y of 100 becomes 500.
        Vector2 pos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        DisplayObject d = stage.getObjectUnderPoint(pos);

        if (d != null)
        {
            MovieClipDebugDraw.DebugDrawOptions opt = new MovieClipDebugDraw.DebugDrawOptions();
            opt.boundsColor = new UnityEngine.Color(0f, 1f, 1f, 0.1f);

            // While the left button is held, the hit object is drawn in translucent cyan and each
            // ancestor up to the root with default options; otherwise only the hit object is
            // drawn.
            if (Input.GetMouseButton(0))
            {
                var p = d;
                drawBounds(p, opt);
                while(p.parent != null)
                {
                    p = p.parent;
                    drawBounds(p);
                }
            }
            else
            {
                drawBounds(d, opt);
            }
     


            underMouseInfo = d;
        }
        else
        {
            underMouseInfo = null;
        }

    }

    public void drawBounds(DisplayObject parent, MovieClipDebugDraw.DebugDrawOptions options = null)
    {
        if (options == null)
        {
            options = new MovieClipDebugDraw.DebugDrawOptions();
        }


        Rectangle bounds = parent.getBounds(null);

        DebugDrawSprite debugDrawSprite = new DebugDrawSprite();
        // Mouse input is turned off on the highlight and its children so the highlight itself does
        // not take mouse input.
        debugDrawSprite.mouseEnabled = false;
        debugDrawSprite.mouseChildrenEnabled = false;

        g_DebugSprites.Add(debugDrawSprite);

        debugDrawSprite.graphics.drawSolidRectangle(options.boundsColor,
           bounds.x, bounds.y, bounds.width, bounds.height);

        if (options.drawRegistration)
        {
            debugDrawSprite.graphics.drawSolidRectangle(options.registrationColor, 0, 0, 8, 8);
        }

        if (parent is BitmapTextField)
        {
            if (options.drawTextFieldBounds)
            {
                BitmapTextField tf = parent as BitmapTextField;
                debugDrawSprite.graphics.drawSolidRectangle(options.textFieldColor,
                    bounds.x, bounds.y, tf.srcWidth, tf.srcHeight);
            }
        }

        List<DisplayObjectContainer> containers = new List<DisplayObjectContainer>();
        DisplayObjectContainer container = null;
        if (parent is DisplayObjectContainer)
        {
            container = parent as DisplayObjectContainer;
        }

        if (container != null)
        {
            // Child containers are collected first, skipping highlight sprites, and each is then
            // drawn with default options by the recursive call below.
            for (int i = 0; i < container.numChildren; i++)
            {
                DisplayObject d = container.getChildAt(i);
                if (d is DebugDrawSprite)
                {
                    continue;
                }
                if (d is DisplayObjectContainer)
                {
                    containers.Add(d as DisplayObjectContainer);
                }
            }

        }

        for (int i = 0; i < containers.Count; i++)
        {
            drawBounds(containers[i]);
        }


        if (parent is DisplayObjectContainer)
        {
            // remove sprites
            bool doRestart = true;
            // Removing a child shifts the later indexes, so the scan restarts after each removal
            // until no highlight sprite is left among the children; the new sprite is then added
            // as the last child.
            while (doRestart)
            {
                doRestart = false;
                for (int i = 0; i < container.numChildren; i++)
                {
                    DisplayObject d = container.getChildAt(i);
                    if (d is DebugDrawSprite)
                    {
                        container.removeChildAt(i);
                        doRestart = true;
                        break;
                    }
                }
            }

            container.addChild(debugDrawSprite);
        }

    }

    void OnGUI()
    {
        if (underMouseInfo == null)
            return;

        DisplayObject d = underMouseInfo;
        // The leading string.Empty makes the whole expression a string concatenation that starts
        // with the object's ToString.
        GUILayout.Label(string.Empty + d + " x:" + d.x + ", y:" + d.y + ", width:" + d.width + ", height:" + d.height + ", srcWidth:" + d.srcWidth + ", srcHeight:" + d.srcHeight + ", scaleX=" + d.scaleX + ", scaleY=" + d.scaleY);
        

    }
}
