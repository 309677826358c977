/// <summary>
/// Two global switches shared by all callers; both start false.
/// </summary>
public static class SoundManager
{
    public static bool SoundsEnabled;
    public static bool MusicEnabled;
}
