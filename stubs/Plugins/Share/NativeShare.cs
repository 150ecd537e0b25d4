// Stand-in for the device's share sheet: nothing is posted; the last shared text is kept.
using UnityEngine;

public static class NativeShare
{
    public static string lastShared;
    public static bool IsAvailable() { return true; }
    public static void Share(string text)
    {
        lastShared = text;
        Debug.Log("NativeShare: " + text);
    }
}
