// Stand-in for the interstitial ads service (the Interstitial video zone): no ad network; showing
// an ad only logs it.
using UnityEngine;

public static class InterstitialAd
{
    public static void Show() { Debug.Log("InterstitialAd: ad shown"); }
}
