// Stand-in for the rewarded video ads service: no ad network. A video is ready unless the
// environment variable GAME_NO_VIDEO is set (to anything); showing one "plays" it at once and
// reports it watched to the callback.
using System;
using UnityEngine;

public static class RewardedVideo
{
    public static bool IsReady() { return Environment.GetEnvironmentVariable("GAME_NO_VIDEO") == null; }
    public static void Show(Action<bool> finished)
    {
        Debug.Log("RewardedVideo: video played");
        finished(true);
    }
}
