/*
 * Component with a static instance field, whose constructor and hideBanner have empty bodies.
 */
using UnityEngine;
using pumpkin.swf;

public class AppleBannerView : CoreComponentBehaviour
{
    public static AppleBannerView instance;
    public AppleBannerView()
    {
    }
    public void hideBanner()
    {
    }
}
