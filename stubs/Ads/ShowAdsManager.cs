// Stands in for the ad service: a rewarded video is always available and "shown" at once, and an
// interstitial only prints a line.
using System;

public class ShowAdsManager
{
    public static ShowAdsManager instance = new ShowAdsManager();

    public bool CheckShowVideoReward() => true;

    public void ShowVideoReward() => Console.WriteLine("Ad: rewarded video shown");

    public void ShowInterstitialFacebook() => Console.WriteLine("Ad: interstitial shown");
}
