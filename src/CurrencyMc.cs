/*
 * Shows an amount in the "coins_txt" field, on frame 1 for coins and frame 2 for the other
 * currency; the text is hidden when the amount is zero or negative.
 */
using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.ui;
using pumpkin.tweener;


public class CurrencyMc : MovieClip
{
    public CurrencyMc () : base ()
    {
        addEventListener ( CEvent.ADDED_TO_STAGE, onAddedToStage );
    }

    void onAddedToStage ( CEvent e )
    {
        stop ();
    }
    
    public void setCoins ( int value )
    {
        gotoAndStop ( 1 );
        
        TextField txt = getChildByName<TextField> ( "coins_txt" );
        // "#,##0" groups thousands, e.g. 12345 shows as "12,345" under an English culture.
        txt.text = value.ToString ( "#,##0" );
        txt.visible = value > 0;
    }
    
    public void setCurrency ( int value )
    {
        gotoAndStop ( 2 );
        
        TextField txt = getChildByName<TextField> ( "coins_txt" );
        txt.text = value.ToString ( "#,##0" );
        txt.visible = value > 0;
    }
}
