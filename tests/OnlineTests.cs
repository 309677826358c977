/*
 * Runs the game against a local online service that is started for each test, covering sign-in,
 * news, avatar, leaderboard, cloud data at menu start and best-score upload. The constructor sets
 * ST_HOST to the service's bound address. Get and SignIn call the service directly to prepare
 * tokens and scores before the game scenes are driven. Dispose stops the service before the base
 * cleanup runs.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Each test talks to its own online service stand-in on a free loopback port.</summary>
public class OnlineTests : GameTest
{
    /// <summary>
    /// Port 0 makes the system pick a free port; the real address is read back from service.Urls in
    /// the constructor.
    /// </summary>
    readonly WebApplication service = OnlineService.Start("http://127.0.0.1:0");
    readonly HttpClient http = new HttpClient();

    public OnlineTests()
    {
        Environment.SetEnvironmentVariable("ST_HOST", service.Urls.First() + "/");
        // Marking the bonus as taken keeps the daily bonus out of the crystal counts checked
        // below.
        BonusTaken();
    }

    public override void Dispose()
    {
        // Waiting on the stop ensures the service is down before the base cleanup runs.
        service.StopAsync().Wait();
        base.Dispose();
    }

    string Get(string path) => http.GetStringAsync(BuildConfig.STApi + path).Result;

    /// <summary>
    /// Signs in with the hash of "secret" and extracts the token from the XML reply; if no token
    /// element matches, the group is empty and "" is returned.
    /// </summary>
    string SignIn(string login) => Regex.Match(Get("UserAuth/" + login + "/" + SNetCrypto.getHashSha256("secret") + "/xml"), "<token>(.*)</token>").Groups[1].Value;

    [Fact]
    public void AccountSignsInShowsNewsAndAvatarThenSignsOutAndGoesBack()
    {
        Player.Start("MainMenu");
        Do("press MenuUI.AccountBtn");
        Assert.Contains("Canvas/AccountLayer/AuthStage/Welcome: Welcome!", Show());
        Assert.Null(Find("AccountStage"));
        // The news keeps \r\n line breaks, with a blank line between the heading and the body.
        Assert.Equal("2026-12-01 - Winter update\r\n\r\nNew towers are here.\r\nTry them now!", Find("News").GetComponent<Text>().text);

        Do("type Login player");
        Do("type Password wrong");
        Do("press RALLEREX.Auth");
        Assert.Contains("Canvas/AccountLayer/LoginMessageBox/Message: Wrong login or password.", Show());
        // The error box is closed before retrying; the login field still holds "player", so only
        // the password is typed again.
        Do("press RALLEREX.CloseAuthErrorMessage");
        Do("type Password secret");
        Do("press RALLEREX.Auth");
        Assert.Contains("Canvas/AccountLayer/AccountStage/Member: Member: Player One", Show());
        Assert.Contains("Canvas/AccountLayer/AccountStage/Avatar: image 64x64", Show());
        Assert.Equal("Player One", PlayerPrefs.GetString("st_name"));
        Assert.NotEmpty(PlayerPrefs.GetString("st_token"));

        Do("press RALLEREX.SignOut");
        Assert.NotNull(Find("AuthStage"));
        // Sign-out clears both the stored token and the name, so their concatenation is empty.
        Assert.Equal("", PlayerPrefs.GetString("st_token") + PlayerPrefs.GetString("st_name"));
        Do("press RALLEREX.CommonBack");
        Assert.Equal((true, false), (Find("MainLayer") != null, Find("AccountLayer") != null));

        // Only the name is stored here, since sign-out cleared the token; the Level1 HUD shows it
        // together with the avatar.
        PlayerPrefs.SetString("st_name", "Player One");
        Player.Start("Level1");
        Assert.Contains("HUD/User: Player One", Show());
        Assert.Contains("HUD/Avatar: image 64x64", Show());
    }

    [Fact]
    public void LeaderboardListsPlacesNamesAndScoresBestFirst()
    {
        // Scores of 7 for "supporter" and 42 for "player" (shown as Player One) are posted first,
        // so record1 is Player One and record2 holds 7.
        Get("OpenData/atgame/" + SignIn("supporter") + "/7/xml");
        Get("OpenData/atgame/" + SignIn("player") + "/42/xml");
        Player.Start("MainMenu");
        // The records button is pressed twice before the rows are read, and exactly two rows are
        // expected.
        Do("press MenuUI.RecordsBtn");
        Do("press MenuUI.RecordsBtn");
        Transform rows = Find("RecordsInnerContainer").transform;
        Assert.Equal(2, rows.childCount);
        Assert.Contains("RecordsInnerContainer/record1/Place: #1\n", Show());
        Assert.Contains("RecordsInnerContainer/record1/Name: Player One\n", Show());
        Assert.Contains("RecordsInnerContainer/record2/Score: 7\n", Show());
    }

    [Fact]
    public void CloudDataAtMenuStartDeliversADonationOnceAndTurnsAdsOff()
    {
        // Two menu starts with the same token give 40 crystals, not 80, so the donation is
        // delivered once.
        PlayerPrefs.SetString("st_token", SignIn("player"));
        Player.Start("MainMenu");
        Player.Start("MainMenu");
        Assert.Equal(40, Crystals);
        Player.Start("Level1");
        // The private interstitial field is read by reflection; a non-null value means ads stay on
        // for "player", while "supporter" below leaves it null.
        Assert.NotNull(typeof(GameUI).GetField("interstitial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Find<GameUI>()));

        PlayerPrefs.SetString("st_token", SignIn("supporter"));
        Player.Start("MainMenu");
        Player.Start("Level1");
        Assert.Null(typeof(GameUI).GetField("interstitial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Find<GameUI>()));
    }

    [Fact]
    public void ANewBestScoreReachesTheServiceOnlyWhenSignedIn()
    {
        Player.Start("Level1");
        Find<GameUI>().Score = 12;
        // Without a token, after 18 seconds the score of 12 is still stored locally as
        // game_record.
        Do("wait 18");
        Assert.Equal(12, PlayerPrefs.GetInt("game_record"));

        // Resetting the record makes 9 a new best. With a token it reaches the service, whose
        // plain2 list shows place, name and score as "1,Player One,9;".
        PlayerPrefs.SetInt("game_record", 0);
        PlayerPrefs.SetString("st_token", SignIn("player"));
        Player.Start("Level1");
        Find<GameUI>().Score = 9;
        Do("wait 18");
        Assert.Equal("1,Player One,9;", Get("OpenDataList/atgame/plain2"));
    }
}
