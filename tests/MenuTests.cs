/*
 * Drives the main menu scene through the test player and checks its labels, stored settings, the
 * daily crystal bonus, the settings screen, level loading, the language button and the store. Each
 * test starts a scene with Player.Start and issues commands through Do. It reads the whole UI tree
 * as text through Show, or single objects through Find. Results are checked against PlayerPrefs,
 * AudioSource volumes, Screen size and the Crystals count.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void MenuStartShowsLabelsAppliesStoredSettingsAndGivesTheDailyBonusOnce()
    {
        // Stored settings are read when the menu starts, so they are set before Player.Start. With
        // "snd" true the click sound gets full volume, while music, with nothing stored, stays
        // silent.
        PlayerPrefs.SetString("snd", "true");
        PlayerPrefs.SetString("hq", "false");
        Player.Start("MainMenu");

        string screen = Show();
        Assert.Contains("Canvas/MainLayer/SettingsBtn/Text: Settings", screen);
        Assert.Contains("Canvas/MainLayer/RecordsBtn/Text: Leaderboard", screen);
        Assert.Contains("Canvas/DailyBonusMenu/Text: Daily bonus: +25 crystals!", screen);
        Assert.Equal(1f, Find("Click").GetComponent<AudioSource>().volume);
        Assert.Equal(0f, Find("BackgroundMusic").GetComponent<AudioSource>().volume);
        // With "hq" stored as false the screen is 853x480; the second start below, with "hq" true,
        // expects 1280x720.
        Assert.Equal((853, 480), (Screen.width, Screen.height));
        Assert.Equal(25, Crystals);

        // Restarting the menu in the same test checks that the bonus is given only once: the bonus
        // menu is absent and crystals stay at 25.
        PlayerPrefs.SetString("hq", "true");
        Player.Start("MainMenu");
        Assert.Null(Find("DailyBonusMenu"));
        Assert.Equal(25, Crystals);
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
    }

    [Fact]
    public void SettingsAreSavedShownAgainAndApplied()
    {
        Player.Start("MainMenu");
        // With nothing stored, the settings screen shows HQ on and music off.
        Do("press MenuUI.SettingsBtn");
        Assert.Contains("Canvas/SettingsLayer/HQ: on", Show());
        Assert.Contains("Canvas/SettingsLayer/Music: off", Show());

        Do("toggle Music on");
        Do("toggle HQ off");
        Do("press MenuUI.SaveBtn");
        // Saving stores "True" with a capital letter, while the first test's lowercase "true" is
        // also read as on. Saving applies volume and resolution at once and returns to the main
        // layer.
        Assert.Equal("True", PlayerPrefs.GetString("mus"));
        Assert.Equal(1f, Find("BackgroundMusic").GetComponent<AudioSource>().volume);
        Assert.Equal(853, Screen.width);
        Assert.NotNull(Find("MainLayer"));

        Do("press MenuUI.SettingsBtn");
        Assert.Contains("Canvas/SettingsLayer/Music: on", Show());
        Assert.Contains("Canvas/SettingsLayer/HQ: off", Show());
        Do("toggle HQ on");
        Do("press MenuUI.SaveBtn");
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
    }

    [Fact]
    public void PlayFillsTheLoadingBarThenLoadsTheLevelAndLanguageOpensItsScene()
    {
        Player.Start("MainMenu");
        Do("press MenuUI.Play Level1");
        // The bar is checked mid-load after 0.02 seconds; by 0.12 seconds in total Level1 has
        // loaded.
        Do("wait 0.02");
        Assert.True(Find("LoadingBar").GetComponent<Image>().fillAmount > 0f);
        Do("wait 0.1");
        Assert.Equal("Level1", Scene);

        Player.Start("MainMenu");
        Do("press MenuUI.SwitchLanguage");
        Assert.Equal("SelectLanguage", Scene);
    }

    [Fact]
    public void StoreOpensOnceInitializedAndAwardsOnlyPaidPurchases()
    {
        BonusTaken();
        Player.Start("MainMenu");
        // While IAPInitialized is false, the store button shows only the loading notice. Once the
        // flag is set and 0.6 seconds pass, the store layer opens.
        MenuUI.IAPInitialized = false;
        Do("press MenuUI.StoreBtn");
        Assert.Contains("Canvas/LoadingTheStore: Loading the store...", Show());
        Assert.Null(Find("StoreLayer"));
        MenuUI.IAPInitialized = true;
        Do("wait 0.6");
        Assert.Contains("Canvas/StoreLayer/Crystals: Crystals: 0", Show());

        // BonusTaken keeps crystals at 0. Without TestPays the purchase fails, shows the failure
        // message and awards nothing.
        Do("press MenuUI.PurchasePack 2");
        Assert.Contains("Canvas/MessageBox/Message: The purchase did not go through.", Show());
        Assert.Equal(0, Crystals);

        UnityPurchasing.TestPays = true;
        // Packs 0 to 3 award 50, 150, 320 and 700, so the total becomes 0+50+150+320+700 = 1220,
        // and the message reports the last pack.
        int[] prizes = { 50, 150, 320, 700 };
        for (int pack = 0; pack < 4; pack++)
        {
            int before = Crystals;
            Do("press MenuUI.PurchasePack " + pack);
            Assert.Equal(before + prizes[pack], Crystals);
        }
        Assert.Contains("Canvas/MessageBox/Message: Thank you! Crystals: +700", Show());
        Assert.Contains("Canvas/StoreLayer/Crystals: Crystals: 1220", Show());
    }
}
