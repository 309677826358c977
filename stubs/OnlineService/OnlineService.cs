// A stand-in for the game's online service (its server and sign-in service are not rebuilt):
// answers on loopback the paths the game's account code builds.
using System.Collections.Concurrent;
using System.Security;
using System.Text;

public static class OnlineService
{
    // An account: login, sha256 of the password, display name, avatar file, cloud data (entries split by ';').
    class Account(string[] f) { public string Login = f[0], Hash = f[1], Name = f[2], Avatar = f[3], Data = f[4]; }

    static IResult Xml(string body) => Results.Text($"<api_result>{body}</api_result>", "text/xml");
    static IResult Ok(string more = "") => Xml("<error>false</error>" + more);
    static IResult Error(string desc) => Xml($"<error>true</error><desc>{desc}</desc>");
    static string E(string s) => SecurityElement.Escape(s);
    static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

    public static WebApplication Start(string url)
    {
        string Data(string file) => Path.Combine(AppContext.BaseDirectory, file);
        var accounts = File.ReadAllLines(Data("accounts.txt")).Where(l => l.Contains(';'))
            .Select(l => new Account(l.Split(';', 5))).ToDictionary(a => a.Login);
        var news = File.ReadAllLines(Data("news.txt"));
        var avatar = File.ReadAllBytes(Data("avatar.png"));
        var tokens = new ConcurrentDictionary<string, Account>();
        var scores = new ConcurrentDictionary<(string App, Account Who), long>();

        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var api = app.MapGroup("/api");

        api.MapGet("/UserAuth/{login}/{hash}/xml", (string login, string hash) =>
        {
            if (!accounts.TryGetValue(login, out var a) || !a.Hash.Equals(hash, StringComparison.OrdinalIgnoreCase))
                return Error("wrong login or password");
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = a;
            return Ok($"<display_name>{E(a.Name)}</display_name><token>{token}</token>");
        });
        api.MapGet("/UserInfo/{token}/xml", (string token) => tokens.TryGetValue(token, out var a)
            ? Ok($"<display_name>{E(a.Name)}</display_name><avatar>{E(a.Avatar)}</avatar>") : Error("unknown token"));
        api.MapGet("/OpenData/{appId}/{token}/{score}/xml", (string appId, string token, long score) =>
        {
            if (!tokens.TryGetValue(token, out var a)) return Error("unknown token");
            scores.AddOrUpdate((appId, a), score, (_, best) => Math.Max(best, score));
            return Ok();
        });
        api.MapGet("/OpenDataList/{appId}/plain2", (string appId) => string.Concat(scores
            .Where(s => s.Key.App == appId).OrderByDescending(s => s.Value)
            .Select((s, i) => $"{i + 1},{s.Key.Who.Name},{s.Value};")));
        api.MapGet("/CloudData/{appId}/{token}/xml", (string appId, string token) =>
        {
            if (!tokens.TryGetValue(token, out var a)) return Error("unknown token");
            lock (a)
            {
                var data = a.Data; // donations are delivered once
                a.Data = string.Join(';', data.Split(';').Where(e => !e.StartsWith("donate,")));
                return Ok($"<data>{E(data)}</data>");
            }
        });
        api.MapGet("/LastNews/xml", () =>
            Ok($"<date>{E(news[0])}</date><title>{B64(news[1])}</title><short_content>{B64(news[2])}</short_content>"));
        app.MapGet("/assets/upload/user_avatars/{file}", (string file) =>
            accounts.Values.Any(a => a.Avatar == file) ? Results.File(avatar, "image/png") : Results.NotFound());

        app.StartAsync().Wait();
        return app;
    }

    public static void Main(string[] args) =>
        Start(new ConfigurationBuilder().AddCommandLine(args).Build()["urls"] ?? "http://localhost:5080").WaitForShutdown();
}
