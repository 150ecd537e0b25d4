// Stand-in for the rewarded video ads service: no ad network. A video is always ready; showing
// one "plays" it at once and reports it watched to the callback.
using System;
using UnityEngine;

public static class RewardedVideo
{
    public static bool IsReady() { return true; }
    public static void Show(Action<bool> finished)
    {
        Debug.Log("RewardedVideo: video played");
        finished(true);
    }
}
