/*
 * Drives the Level1 and Tutorial scenes through Player's text commands (press, drag, tap, wait)
 * and checks the HUD text, Time.timeScale, gold, crystals, hearts and creeps that follow. Each
 * test calls Player.Start after the GameTest constructor has cleared stored data and reset
 * statics, so crystals, records and bonus chances come only from what the test sets beforehand.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void SpeedsPausesAndHelpKeepTheChosenSpeedAndShopsLockTheButtons()
    {
        Player.Start("Level1");
        Assert.Contains("HUD/User: Guest", Show());
        // Each entry pairs a GameUI button with the timeScale it must set; Faster is pressed last,
        // so 1.5 is the speed that Resume and HelpClose must later restore.
        string[] speeds = { "Slower 0.5", "SlowerX2 0.1", "Normal 1", "FasterX2 2", "Faster 1.5" };
        foreach (string[] s in speeds.Select(s => s.Split(' ')))
        {
            Do("press GameUI." + s[0]);
            Assert.Equal(float.Parse(s[1]), Time.timeScale);
        }

        Do("press GameUI.Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("HUD/PauseMenu/ResumeBtn/Text: Resume", Show());
        Do("press GameUI.Resume");
        Assert.Equal(1.5f, Time.timeScale);
        Do("press GameUI.Help");
        Assert.Contains("HUD/HelpMenu/Text: Drag a tower", Show());
        Assert.Equal(0f, Time.timeScale);
        Do("press GameUI.HelpClose");
        Assert.Equal(1.5f, Time.timeScale);

        // With the gold shop open, Pause and FasterX2 have no effect: no pause menu appears and
        // time stays at 0 until Resume4 closes the shop and gives back 1.5.
        Do("press GameUI.GoldMenu");
        Do("press GameUI.Pause");
        Do("press GameUI.FasterX2");
        Assert.Null(Find("PauseMenu"));
        Assert.Equal(0f, Time.timeScale);
        Do("press GameUI.Resume4");
        Assert.Equal(1.5f, Time.timeScale);

        int shown = GoogleMobileAds.Api.InterstitialAd.Shown;
        // Sixty presses must show at least two interstitial ads; the exact count is left open.
        for (int i = 0; i < 30; i++) { Do("press GameUI.Pause"); Do("press GameUI.Resume"); }
        Assert.True(GoogleMobileAds.Api.InterstitialAd.Shown >= shown + 2);
    }

    [Fact]
    public void HeartShopSellsUpToSixHeartsAndGoldShopSellsGold()
    {
        PlayerPrefs.SetInt("crystals", 110);
        Player.Start("Level1");
        Do("press GameUI.HeartsMenu");
        Assert.Contains("HUD/HeartShop/CrystalsTextInfo2: Crystals: 110", Show());
        // The level starts with 3 hearts, as the TryAgain check shows, so three purchases reach
        // the cap of six for 75 crystals (110 to 35), and the fourth press changes nothing.
        for (int i = 0; i < 4; i++) Do("press GameUI.BuyHeart");
        Assert.Equal((6, 35), (Base.Hearts, Crystals));
        Assert.All(Base.hgrp, h => Assert.True(h.activeSelf));
        Do("press GameUI.Resume3");

        Do("press GameUI.GoldMenu");
        // One purchase turns the starting 200 gold into 300 and 35 crystals into 10; the second
        // press fails because 10 crystals are not enough.
        Do("press GameUI.BuyGold");
        Assert.Equal((300, 10), (Base.Gold, Crystals));
        Assert.Contains("HUD/GoldShop/CrystalsTextInfo3: Crystals: 10", Show());
        Do("press GameUI.BuyGold");
        Assert.Equal((300, 10), (Base.Gold, Crystals));
        Do("press GameUI.Resume4");

        // Even below the cap, a heart cannot be bought with 10 crystals.
        Base.Hearts = 5;
        Do("press GameUI.HeartsMenu");
        Do("press GameUI.BuyHeart");
        Assert.Equal((5, 10), (Base.Hearts, Crystals));
    }

    [Fact]
    public void SkillsCostGoldAndKillStunOrSlowTheCreeps()
    {
        Player.Start("Level1");
        Do("press GameUI.SkillMenu 0");
        Assert.Contains("HUD/SkillMenu/UseBtn/Text: Use (1500)", Show());
        Assert.Equal(0f, Time.timeScale);
        // Skill 0 costs 1500 and only 200 gold is held, so using it kills nothing, spends nothing
        // and closes the menu with time running again at 1.
        Do("press GameUI.UseSkill");
        Assert.Equal((200, 6, 1f), (Base.Gold, CreepsX.Length, Time.timeScale));

        Base.Gold = 3000;
        Do("press GameUI.SkillMenu 1");
        Do("press GameUI.UseSkill");
        // Skill 1 must hold every creep in place for a full second; after the extra 1.1 seconds,
        // skill 2 must leave the first creep moving only 14 to 16 units per second.
        float[] before = CreepsX;
        Do("wait 1");
        Assert.Equal(before, CreepsX);
        Do("wait 1.1");
        Do("press GameUI.SkillMenu 2");
        Do("press GameUI.UseSkill");
        before = CreepsX;
        Do("wait 1");
        Assert.InRange(before[0] - CreepsX[0], 14f, 16f);
        Assert.Equal(1500, Base.Gold);

        // With exactly 1500 gold left, skill 0 now works: the gold goes to 0, all six creeps die,
        // each adds one to the score, and a Flash object appears.
        Do("press GameUI.SkillMenu 0");
        Do("press GameUI.UseSkill");
        Assert.Equal((0, 0, 6), (Base.Gold, CreepsX.Length, Find<GameUI>().Score));
        Assert.NotNull(Find("Flash"));
    }

    [Fact]
    public void CreepsAtTheBaseCostHeartsAndTheLastOneEndsTheGameKeepingTheBestScore()
    {
        PlayerPrefs.SetInt("game_record", 4);
        Player.Start("Level1");
        Find<GameUI>().Score = 7;
        // After 10.5 seconds the first creep has reached the base, leaving 2 hearts and hiding the
        // third heart icon.
        Do("wait 10.5");
        Assert.Equal(2, Base.Hearts);
        Assert.False(Base.hgrp[2].activeSelf);

        Do("wait 7");
        Assert.Equal(0, Base.Hearts);
        Assert.Contains("HUD/DeathMenu/RescueBtn/Text: Rescue (250 crystals)", Show());
        Assert.Equal(0f, Time.timeScale);
        // The score of 7 beats the stored record of 4, so the record is replaced; once the death
        // menu is up, Pause no longer opens its menu.
        Assert.Equal(7, PlayerPrefs.GetInt("game_record"));
        Do("press GameUI.Pause");
        Assert.Null(Find("PauseMenu"));
    }

    [Fact]
    public void RescueRestoresSixHeartsForCrystalsThenTryAgainAndMainMenuLeave()
    {
        PlayerPrefs.SetInt("crystals", 249);
        Player.Start("Level1");
        // Eighteen seconds are enough to lose all three hearts; a rescue costs 250, so 249
        // crystals fail, and 300 leave 50 with six hearts.
        Do("wait 18");
        Do("press GameUI.RescueMe");
        Assert.Equal((0, 249), (Base.Hearts, Crystals));
        Assert.NotNull(Find("DeathMenu"));

        PlayerPrefs.SetInt("crystals", 300);
        Do("press GameUI.RescueMe");
        Assert.Equal((6, 50, 1f), (Base.Hearts, Crystals, Time.timeScale));
        Assert.Null(Find("DeathMenu"));
        Assert.All(Base.hgrp, h => Assert.True(h.activeSelf));

        Do("press GameUI.TryAgain");
        // TryAgain reloads Level1 from the start, with 3 hearts and six creeps.
        Assert.Equal(("Level1", 3, 6), (Scene, Base.Hearts, CreepsX.Length));
        Do("press GameUI.MainMenu");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void AKilledCreepMayDropABonusThatATapCollects()
    {
        Player.Start("Level1");
        // A chance of 1 makes the drop certain, and each drop halves the chance, giving 0.5; the
        // tap uses the bonus's world x and z because the stub camera maps screen x and y straight
        // onto them.
        Globals.BonusDropChanceCurrent = 1f;
        Find("Mobs").transform.GetChild(0).GetComponent<CreepAI>().Kill(false);
        Do("wait 0.02");
        Assert.Equal(0.5f, Globals.BonusDropChanceCurrent);
        Vector3 at = Find("Bonus(Clone)").transform.position;

        Do("tap " + at.x + " " + at.z);
        Assert.Equal(10, Crystals);
        Assert.Null(Find("Bonus(Clone)"));
    }

    [Fact]
    public void TowersAreBuiltOnFreePlacesThenUpgradedSoldAndRemoved()
    {
        Player.Start("Level1");
        // Dragging tower type 3 to 500 300 spends no gold; type 0 on TowerPlace0 costs 50 (200 to
        // 150), and type 1 on the same place adds an upgrade child for free, leaving TowerPlace1
        // empty.
        Do("drag 3 500 300");
        Do("drag 0 300 300");
        Transform place = Find("TowerPlace0").transform;
        Assert.Equal((150, "-50"), (Base.Gold, Find<Notificator>().label.text));
        Assert.Equal("twr_0(Clone)", place.GetChild(0).name);
        Assert.NotNull(Find("Building(Clone)"));
        Do("drag 1 300 300");
        Assert.NotNull(place.GetChild(0).FindChild("upgrade_0_0(Clone)"));
        Assert.Equal((150, 1, 0), (Base.Gold, place.childCount, Find("TowerPlace1").transform.childCount));

        Base.Gold = 1000;
        // A second tower costs 50 (1000 to 950), and the grade presses bring the gold to 800 with
        // GradeId 2; the tower keeps a single upgrade child, so the new upgrade replaces the old
        // one.
        Do("drag 0 500 300");
        Do("tap 300 300");
        Do("press TowerDragUI.TowerGrade 2");
        Do("press TowerDragUI.TowerGrade 3");
        Assert.Equal((800, 2), (Base.Gold, place.GetChild(0).GetComponent<Tower>().GradeId));
        Assert.NotNull(place.GetChild(0).FindChild("upgrade_0_2(Clone)"));
        Assert.Equal(1, place.GetChild(0).childCount);

        // Grade button 1 sells the tower for 25 and frees the place; grade button 0 on the
        // TowerPlace1 tower removes it with no refund.
        Do("press TowerDragUI.TowerGrade 1");
        Assert.Equal((825, 0, false), (Base.Gold, place.childCount, place.GetComponent<TowerPlace>().consumed));
        Do("tap 500 300");
        Do("press TowerDragUI.TowerGrade 0");
        Assert.Equal((825, 0), (Base.Gold, Find("TowerPlace1").transform.childCount));
    }

    [Fact]
    public void TutorialGatesBuildingAndUpgradingUntilNextIsPressed()
    {
        Player.Start("Tutorial");
        TutorialUI tutorial = Find<TutorialUI>();
        // In tutorial state 1, only the first build goes through (200 to 150); the upgrade and the
        // second drag are refused.
        Do("press TutorialUI.Next");
        Do("drag 0 300 300");
        Do("tap 300 300");
        Do("press TowerDragUI.TowerGrade 2");
        Do("drag 0 500 300");
        Assert.Equal((1, 150, 0), (tutorial.currentState, Base.Gold, Find<Tower>().GradeId));

        // After Next, the upgrade costs 50 and time stops while the panel is shown; after one more
        // Next, the drag builds for 50, reaching state 3 with time back at 1.
        Do("press TutorialUI.Next");
        Do("press TowerDragUI.TowerGrade 2");
        Assert.Equal((100, 0f), (Base.Gold, Time.timeScale));
        Assert.NotNull(Find("TutorialPanel"));
        Do("press TutorialUI.Next");
        Do("drag 0 500 300");
        Assert.Equal((3, 50, 1f), (tutorial.currentState, Base.Gold, Time.timeScale));
    }

    [Fact]
    public void ScreenshotWritesAPngNamedByTheTime()
    {
        Player.Start("Level1");
        DateTime now = DateTime.Now;
        Do("press GameUI.Screenshot");
        string file = Path.GetFileName(Directory.GetFiles(dataPath, "*.png").Single());
        // The name uses unpadded month, day, hour and minute, with a semicolon between hour and
        // minute; 0x89 is the first byte of the PNG signature.
        Assert.Equal("TD " + now.Year + "-" + now.Month + "-" + now.Day + " " + now.Hour + ";" + now.Minute + ".png", file);
        Assert.Equal(0x89, File.ReadAllBytes(Path.Combine(dataPath, file))[0]);
    }
}
