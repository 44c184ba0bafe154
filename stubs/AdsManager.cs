// Stand-in for the game's ad service, which can't be had here: it shows no ad, it prints what it would show.
using System;

public class AdsManager
{
    public static AdsManager Instance = new AdsManager();

    public void ShowBanner(string position)
    {
        Console.WriteLine("Ad: banner at " + position);
    }

    public void ShowInterstitial()
    {
        Console.WriteLine("Ad: interstitial");
    }
}
