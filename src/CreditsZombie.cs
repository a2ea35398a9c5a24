/*
 * A zombie sprite for the credits screen, built on a 15 fps walk clip. The zombie flagged as head
 * appends its position each frame to the screen's shared zombieWayPoints list. Before each append
 * it drops the oldest entries while the list holds more than 100. getZombieBodyDirection maps an
 * angle in degrees to a direction index and restarts the second child clip.
 */
using pumpkin.display;
using pumpkin.events;
using System.Collections.Generic;
using UnityEngine;

public class CreditsZombie : FrameRateDisplayObjectContainer
{
    public MovieClip screenContent;
    public MovieClip mc;
    public int pathId;
    public List<Vector2> points;
    private bool m_IsDone;
    private MovieClip angleMc;
    public bool isHead;
    public CreditsScreen creditsScreen;
    public Vector2 prevPos;
    public Vector2 currLerpPos;
    public bool initPos;
    public CreditsZombie(CreditsScreen creditsScreen,bool isHead) : base("swf/Zombies.swf:zombie1_mapWalk", 15f)
    {
        this.creditsScreen = creditsScreen;
        this.isHead = isHead;
        this.gotoAndStop(3);
        float s = 1f;
        this.scaleY = s;
        this.scaleX = s;
    }
   
    public override void updateFrame(CEvent e)
    {
        base.updateFrame(e);
        if (isHead)
        {
            // Trimming runs before the append, so the list can briefly hold 101 points.
            while (this.creditsScreen.zombieWayPoints.Count > 100)
            {
                this.creditsScreen.zombieWayPoints.RemoveAt(0);
            }
            // Skips any position where x or y is zero, which includes an unplaced zombie at (0,
            // 0).
            if (this.x != 0 && this.y != 0)
            {
                UnityEngine.Vector2 p = new Vector2(this.x, this.y);
                this.creditsScreen.zombieWayPoints.Add(p);
            }
        }
        this.prevPos.x = this.x;
        this.prevPos.y = this.y;
	}
        
    /// <summary>
    /// Splits the circle into 45-degree sectors: 0 to 22.5 and 337 to 361 give 7, 100 gives 1 and
    /// 200 gives 3. Exact boundaries such as 22.5 or 67.5 match no branch and return -1.
    /// </summary>
    public int getZombieBodyDirection(float normAngle)
    {
        int idx = -1;
        if (normAngle >= 0 && normAngle < 22.5)
        {
            idx = 7;
        }
        else if (normAngle >= 337 && normAngle <= 361)
        {
            idx = 7;
        }
        else if (normAngle > 22.5 && normAngle < 67.5)
        {
            idx = 8;
        }
        else if (normAngle > 67.5 && normAngle < 112.5)
        {
            idx = 1;
        }
        else if (normAngle > 112.5 && normAngle < 157.5)
        {
            idx = 2;
        }
        else if (normAngle > 157.5 && normAngle < 202.5)
        {
            idx = 3;
        }
        else if (normAngle > 202.5 && normAngle < 247.5)
        {
            idx = 4;
        }
        else if (normAngle > 247.5 && normAngle < 292.5)
        {
            idx = 5;
        }
        else if (normAngle > 292.5 && normAngle < 337.5)
        {
            idx = 6;
        }
        // Takes the child at index 1, resets its userData to 0 and starts it playing on every
        // call.
        this.angleMc = this.getChildAt<MovieClip>(1);
        this.angleMc.userData = 0.0f;
        this.angleMc.play();
        return idx;
    }
}
