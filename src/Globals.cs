using UnityEngine;

public static class Globals
{
    /// <summary>
    /// The chance that a killed creep drops a bonus at the start of a game. Each drop halves
    /// BonusDropChanceCurrent.
    /// </summary>
    public static float BonusDropChance = 0.25f;
    public static float BonusDropChanceCurrent = BonusDropChance;
    public static bool IsHQ = true;
    public static int NativeWidth, NativeHeight;
    public static bool UseOldAds = false;

    /// <summary>
    /// Records the native screen size once, before any setting has scaled it.
    /// </summary>
    public static void CheckGlobals()
    {
        if (NativeWidth == 0)
        {
            NativeWidth = Screen.width;
            NativeHeight = Screen.height;
        }
    }
}
