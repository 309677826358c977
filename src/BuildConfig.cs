using System;

/// <summary>
/// Where the online service is. The setting ST_HOST (for example "http://localhost:5080/")
/// points the game at a server; without it, this machine's port 5080.
/// </summary>
public static class BuildConfig
{
    public static string STHost
    {
        get { return Environment.GetEnvironmentVariable("ST_HOST") ?? "http://localhost:5080/"; }
    }

    public static string STApi
    {
        get { return STHost + "api/"; }
    }

    public static string STAvatars
    {
        get { return STHost + "assets/upload/user_avatars/"; }
    }

    public const string STAppId = "atgame";
}
