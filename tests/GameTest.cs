using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine stand-in keeps one scene per process: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts with empty stored data and the engine's and game's statics reset.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Directory.CreateTempSubdirectory().FullName;

    protected GameTest()
    {
        Application.persistentDataPath = dataPath;
        Time.timeScale = 1f;
        Screen.SetResolution(1280, 720, true);
        Globals.NativeWidth = Globals.NativeHeight = 0;
        MenuUI.IAPInitialized = MenuUI.DisableAds = false;
        UnityPurchasing.TestPays = false;
        RALLEREX.STUserAvatar = null;
    }

    public virtual void Dispose() => Directory.Delete(dataPath, true);

    protected static string Do(string command) => Player.Do(command);
    protected static string Show() => Player.Show();
    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static T Find<T>() => UnityEngine.Object.FindObjectOfType<T>();
    protected static GameBase Base => Camera.main.GetComponent<GameBase>();
    protected static int Crystals => PlayerPrefs.GetInt("crystals", 0);
    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    protected static float[] CreepsX
    {
        get { Transform mobs = Find("Mobs").transform; return Enumerable.Range(0, mobs.childCount).Select(i => mobs.GetChild(i).position.x).ToArray(); }
    }

    /// <summary>Marks today's daily bonus as given, so the menu adds no crystals.</summary>
    protected static void BonusTaken() => PlayerPrefs.SetInt("daily_bonus", DateTime.Now.DayOfYear);
}
