// The start: does the engine player's part (the engine is not rebuilt). It builds the scenes and
// the Resources prefabs as blank placeholders with the components the scripts read, loads a scene,
// runs frames, and turns typed commands into the player's clicks, taps and drags.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// The first argument names the scene to open, and "MainMenu" is used without one. After the
    /// first screen is printed, commands are read one per line until input ends.
    /// </summary>
    public static void Main(string[] args)
    {
        // A scene name with no registered builder is passed to Engine.LoadScene unchanged; nothing
        // here checks it.
        Start(args.Length > 0 ? args[0] : "MainMenu");
        Console.WriteLine(Do("show"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A blank or all-space line is not passed to Do, so it runs no frame and prints
            // nothing.
            string shown = line.Trim().Length > 0 ? Do(line) : "";
            if (shown.Length > 0) Console.WriteLine(shown);
        }
        // This saves the prefs once more after input ends, so values set during the session
        // without their own Save are kept too.
        PlayerPrefs.Save();
    }

    /// <summary>Loads the scene and runs its first frame.</summary>
    public static void Start(string scene)
    {
        // Scenes and prefabs are registered only on the first Start, so a later Start in the same
        // process adds no duplicate entries.
        if (Engine.Scenes.Count == 0) Register();
        Engine.LoadScene(scene);
        Engine.Frame();
    }

    /// <summary>One command, then a frame. Returns what the command shows.</summary>
    public static string Do(string line)
    {
        // Runs of spaces count as one separator. An empty line gives an empty array, so a[0]
        // throws IndexOutOfRangeException and the command is reported as "cannot do".
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (a[0])
            {
                // "press Type.Method [arg]" calls a method the way a button would; the third word,
                // if any, becomes its argument.
                case "press": Press(a[1], a.Length > 2 ? a[2] : null); break;
                // "tap x y" runs one frame with the button down at that screen point, so
                // GameBase's Update can raycast it. The release is then set for the frame that
                // closes Do.
                case "tap":
                    Input.mousePosition = new Vector3(Number(a[1]), Number(a[2]));
                    Input.ButtonDown = true;
                    Engine.Frame();
                    Input.ButtonUp = true;
                    break;
                // "drag id x y" starts a drag of tower id, moves the pointer and runs a frame,
                // then releases it in the closing frame. For example, "drag 2 500 300" calls
                // DragTower with "2" and ends over TowerPlace1.
                case "drag":
                    Press("TowerDragUI.DragTower", a[1]);
                    Input.mousePosition = new Vector3(Number(a[2]), Number(a[3]));
                    Engine.Frame();
                    Input.ButtonUp = true;
                    break;
                // The text is everything after the second word, so it may hold spaces: "type Login
                // my name" sets "my name". With no third word the field is cleared.
                case "type": GameObject.Find(a[1]).GetComponent<InputField>().text = a.Length > 2 ? line.Trim().Split(' ', 3)[2] : ""; break;
                // Any word other than "on" turns the toggle off.
                case "toggle": GameObject.Find(a[1]).GetComponent<Toggle>().isOn = a[2] == "on"; break;
                case "wait":
                    // One second is 60 frames, so "wait 1.5" runs 90 frames and "wait 0" runs
                    // none. This returns early, so no extra frame follows.
                    for (int i = 0; i < Number(a[1]) * 60f; i++) Engine.Frame();
                    return "";
                case "show": return Show();
                default: return "unknown command: " + a[0];
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException)
        {
            return "cannot do: " + line;
        }
        // Each action command ends with one more frame, so its effects are visible to the next
        // "show".
        Engine.Frame();
        return "";
    }

    /// <summary>
    /// The invariant culture makes "1.5" parse the same on every machine locale; "1,5" gives a
    /// FormatException.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>A button: the public method Type.Method on the active component of that type.</summary>
    static void Press(string target, string arg)
    {
        // The target must have the form "Type.Method". Without a dot, p[1] throws
        // IndexOutOfRangeException and the command reports "cannot do".
        string[] p = target.Split('.');
        // The match is on the exact runtime type name, and the first component Engine.Components
        // yields wins.
        Component c = Engine.Components().FirstOrDefault(k => k.GetType().Name == p[0]);
        MethodInfo m = c?.GetType().GetMethod(p[1]);
        // A missing component or method is turned into a FormatException, so Do reports it like
        // any other bad command.
        if (m == null) throw new FormatException();
        ParameterInfo[] ps = m.GetParameters();
        // A parameterless method gets no argument. Otherwise the text is converted to the first
        // parameter's type with the invariant culture, so "2" becomes the int 2.
        try { m.Invoke(c, ps.Length == 0 ? null : new[] { Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) }); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    /// <summary>The screen: active texts, toggles and images with a sprite, then the player's stock.</summary>
    public static string Show()
    {
        // The first line gives the active scene and the screen size, such as "scene: Level1
        // (WxH)".
        StringBuilder s = new StringBuilder("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " (" + Screen.width + "x" + Screen.height + ")\n");
        foreach (Component c in Engine.Components())
        {
            // Empty texts are left out, so labels built with "" appear only after a script fills
            // them.
            if (c is Text t && t.text.Length > 0) s.Append(Path(c.transform) + ": " + t.text + "\n");
            if (c is Toggle g) s.Append(Path(c.transform) + ": " + (g.isOn ? "on" : "off") + "\n");
            if (c is Image i && i.sprite != null) s.Append(Path(c.transform) + ": image " + i.sprite.rect.width + "x" + i.sprite.rect.height + "\n");
        }
        // Gold and hearts are shown only where the main camera carries GameBase, as in Level. The
        // score is shown only where a GameUI exists. Crystals always come from the prefs, with 0
        // by default.
        GameBase gb = Camera.main?.GetComponent<GameBase>();
        GameUI ui = UnityEngine.Object.FindObjectOfType<GameUI>();
        s.Append("crystals: " + PlayerPrefs.GetInt("crystals", 0));
        if (gb != null) s.Append(", gold: " + gb.Gold + ", hearts: " + gb.Hearts);
        if (ui != null) s.Append(", score: " + ui.Score);
        return s.Append(", time scale: " + Time.timeScale.ToString(CultureInfo.InvariantCulture)).ToString();
    }

    /// <summary>
    /// This builds the path from the root down, for example "Canvas/MainLayer/PlayBtn/Text".
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>
    /// Positions are local to the parent and y is always 0, so objects lie on the x–z plane at the
    /// given x and z.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true, float x = 0f, float z = 0f)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, 0f, z);
        go.SetActive(active);
        return go;
    }

    /// <summary>A text; with a caption, a button named name that holds it as "Text".</summary>
    static Text Label(string name, GameObject parent, string caption = null)
    {
        Text t = (caption == null ? Obj(name, parent) : Obj("Text", Obj(name, parent))).AddComponent<Text>();
        t.text = caption ?? "";
        return t;
    }

    /// <summary>
    /// Level gives its effect sounds the tag "Sfx" and leaves music "Untagged", so the two can be
    /// found apart by tag.
    /// </summary>
    static AudioSource Sound(string name, GameObject parent = null, string tag = "Untagged")
    {
        GameObject go = Obj(name, parent);
        go.tag = tag;
        return go.AddComponent<AudioSource>();
    }

    static void Register()
    {
        // Each entry pairs a scene name with the delegate that builds that scene's objects when it
        // is loaded.
        Engine.Scenes.Add(("MainMenu", MainMenu));
        Engine.Scenes.Add(("Level1", () => Level()));
        Engine.Scenes.Add(("Tutorial", () =>
        {
            // Level must run first, because the tutorial panel is parented under the "HUD" object
            // that Level creates.
            Level();
            TutorialUI tutorial = Obj("Tutorial").AddComponent<TutorialUI>();
            tutorial.tutorialD = Obj("TutorialPanel", GameObject.Find("HUD"));
            Label("Text", tutorial.tutorialD).text = "Follow the steps to learn the game.";
            Label("NextBtn", tutorial.tutorialD, "Next");
        }));
        // "SelectLanguage" builds an empty scene.
        Engine.Scenes.Add(("SelectLanguage", () => { }));

        // The paths registered here are the ones loaded elsewhere. Tower.Start loads
        // "Upgrades/upgrade_<TowerBaseId>_<GradeId>", so ids 0 to 5 and grades 0 to 2 exist, 18
        // upgrades in all. CreepAI.Kill loads "Bonus".
        Engine.Build(() =>
        {
            for (int id = 0; id < 6; id++)
            {
                GameObject tower = Obj("twr_" + id);
                Tower t = tower.AddComponent<Tower>();
                t.TowerBaseId = id;
                // Tower.Start uses posY as the local height of its upgrade child, here 2.
                t.posY = 2f;
                Engine.AddResource("Towers/twr_" + id, tower);
                for (int grade = 0; grade < 3; grade++)
                {
                    GameObject upgrade = Obj("upgrade_" + id + "_" + grade);
                    Obj("SpotAreaDisplay", upgrade).AddComponent<MeshRenderer>().enabled = false;
                    Engine.AddResource("Upgrades/upgrade_" + id + "_" + grade, upgrade);
                }
            }
            Engine.AddResource("Effects/Building", Obj("Building"));
            GameObject bonus = Obj("Bonus");
            bonus.tag = "Bonus";
            bonus.AddComponent<Bonus>();
            // The collider is 40 wide and 40 deep, so a tap ray can hit a dropped bonus.
            bonus.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
            Engine.AddResource("Bonus", bonus);
        });
    }

    static void MainMenu()
    {
        // This camera object is only tagged and gets no Camera component, unlike the one Level
        // builds.
        Obj("Main Camera").tag = "MainCamera";
        Sound("Click");
        Sound("BackgroundMusic");
        Obj("IAP").AddComponent<IAPObject>();
        Obj("Bridge").AddComponent<RALLEREXBridge>();
        GameObject canvas = Obj("Canvas");
        MenuUI ui = Obj("MenuUI", canvas).AddComponent<MenuUI>();

        // Only MainLayer starts active. Every other layer is created inactive, so the first "show"
        // lists just the main buttons.
        ui.MainLayer = Obj("MainLayer", canvas);
        Label("PlayBtn", ui.MainLayer, "Play");
        ui.settingsText = Label("SettingsBtn", ui.MainLayer, "");
        ui.storeText = Label("StoreBtn", ui.MainLayer, "");
        ui.accountText = Label("AccountBtn", ui.MainLayer, "");
        ui.ladderText = Label("RecordsBtn", ui.MainLayer, "");

        ui.SettingsLayer = Obj("SettingsLayer", canvas, false);
        ui.settingsTitle = Label("Title", ui.SettingsLayer);
        ui.hqToggle = Label("HQLabel", ui.SettingsLayer);
        ui.hqToggleTgl = Obj("HQ", ui.SettingsLayer).AddComponent<Toggle>();
        ui.soundsToggle = Label("SoundsLabel", ui.SettingsLayer);
        ui.sndToggleTgl = Obj("Sounds", ui.SettingsLayer).AddComponent<Toggle>();
        ui.musicToggle = Label("MusicLabel", ui.SettingsLayer);
        ui.mscToggleTgl = Obj("Music", ui.SettingsLayer).AddComponent<Toggle>();
        ui.languageBtnText = Label("LanguageBtn", ui.SettingsLayer, "");
        ui.backBtnText = Label("SaveBtn", ui.SettingsLayer, "");

        ui.StoreLayer = Obj("StoreLayer", canvas, false);
        ui.crystalsText = Label("Crystals", ui.StoreLayer);
        // The captions name the four packs as 50, 150, 320 and 700 crystals.
        for (int i = 0; i < 4; i++) Label("Pack" + i, ui.StoreLayer, new[] { 50, 150, 320, 700 }[i] + " crystals");
        ui.donateAlert = Label("DonateAlert", ui.StoreLayer);
        ui.backBtnText1 = Label("BackBtn", ui.StoreLayer, "");
        ui.closeMsg = Obj("MessageBox", canvas, false);
        ui.purchasedText = Label("Message", ui.closeMsg);
        ui.backBtnText2 = Label("CloseBtn", ui.closeMsg, "");
        ui.loadingTheStore = Label("LoadingTheStore", canvas);
        // Label has no active flag, so the loading text is hidden after it is built.
        ui.loadingTheStore.gameObject.SetActive(false);

        ui.AccountLayer = Obj("AccountLayer", canvas, false);
        // RALLEREX sits on AccountLayer, which starts inactive. Its three stages are active
        // children, so they show only when the layer is turned on.
        RALLEREX account = ui.AccountLayer.AddComponent<RALLEREX>();
        account.authStage = Obj("AuthStage", ui.AccountLayer);
        account.sysWelcome = Label("Welcome", account.authStage);
        account.loginFieldText = Label("LoginLabel", account.authStage);
        account.loginField = Obj("Login", account.authStage).AddComponent<InputField>();
        account.passFieldText = Label("PasswordLabel", account.authStage);
        account.passField = Obj("Password", account.authStage).AddComponent<InputField>();
        account.loginButton = Label("SignInBtn", account.authStage, "");
        account.backButton = Label("BackBtn", account.authStage, "");
        account.regNota = Label("RegisterNote", account.authStage);
        account.accountStage = Obj("AccountStage", ui.AccountLayer);
        account.avatar = Obj("Avatar", account.accountStage).AddComponent<Image>();
        account.memberText = Label("Member", account.accountStage);
        account.signoutText = Label("SignOutBtn", account.accountStage, "");
        account.commonStage = Obj("CommonStage", ui.AccountLayer);
        account.lastNews = Label("NewsTitle", account.commonStage);
        account.newsContent = Label("News", account.commonStage);
        account.backButton2Text = Label("BackBtn", account.commonStage, "");
        account.loginMsgBox = Obj("LoginMessageBox", ui.AccountLayer, false);
        account.loginMsgTxt = Label("Message", account.loginMsgBox);

        ui.RecordsLayer = Obj("RecordsLayer", canvas, false);
        ui.ladderxText = Label("Title", ui.RecordsLayer);
        Obj("RecordsInnerContainer", ui.RecordsLayer);
        ui.backxText = Label("BackBtn", ui.RecordsLayer, "");
        // The record row is built in the scene and also registered as the "Record" resource. Its
        // Place, Name and Score labels start empty.
        ui.irecordPrefab = Obj("Record");
        foreach (string field in new[] { "Place", "Name", "Score" }) Label(field, ui.irecordPrefab);
        Engine.AddResource("Record", ui.irecordPrefab);

        ui.LevelSelectorLayer = Obj("LevelSelectorLayer", canvas, false);
        Label("Level1Btn", ui.LevelSelectorLayer, "Level 1");
        Label("TutorialBtn", ui.LevelSelectorLayer, "Tutorial");
        ui.selectorBack = Label("BackBtn", ui.LevelSelectorLayer, "");
        ui.ProgressLayer = Obj("ProgressLayer", canvas, false);

        ui.awardBox = Obj("AwardBox", canvas, false);
        Label("Title", ui.awardBox).text = "Award";
        Label("Text", ui.awardBox);
        ui.awardBackButton = Label("BackBtn", ui.awardBox, "");
        ui.DailyBonusMenu = Obj("DailyBonusMenu", canvas, false);
        ui.dailyBonus = Label("Text", ui.DailyBonusMenu);
        ui.backBonus = Label("BackBtn", ui.DailyBonusMenu, "");

        ui.loadingBar = Obj("LoadingBar", canvas, false);
        ui.loadingBarData = ui.loadingBar.AddComponent<UILoadingBar>();
        ui.loadingBarData.bar = ui.loadingBar.AddComponent<Image>();
        // The loading bar's fill starts at 0.
        ui.loadingBarData.bar.fillAmount = 0f;
    }

    static void Level()
    {
        GameObject hud = Obj("HUD");
        GameObject cam = Obj("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 50f, 0f);
        cam.AddComponent<Camera>();
        GameBase gb = cam.AddComponent<GameBase>();
        // Level starts with 3 hearts and 200 gold.
        gb.Hearts = 3;
        gb.Gold = 200;
        // There are six heart objects, and only the first Hearts of them start active. With 3
        // hearts, a creep reaching the base sets Hearts to 2 and hides hgrp[2], the last one
        // shown.
        gb.hgrp = Enumerable.Range(0, 6).Select(i => Obj("Heart" + i, hud, i < gb.Hearts)).ToArray();
        ResourceStorage storage = cam.AddComponent<ResourceStorage>();
        storage.txd_pos = new Material { name = "free" };
        storage.txd_inpos = new Material { name = "taken" };
        cam.AddComponent<ScreenFlash>().flash = Obj("Flash", hud, false);

        GameObject audio = Obj("Audio");
        foreach (string sfx in new[] { "Click", "Collect", "Build" }) Sound(sfx, audio, "Sfx");
        Sound("Music", audio);

        Obj("Bridges").AddComponent<TouchBridge>();
        GameObject notificator = Obj("Notificator", hud);
        notificator.AddComponent<Notificator>().label = notificator.AddComponent<Text>();
        // The base stands at (100, 0, 500). The creeps start on the same z at x = 400 to 900, so
        // each walks straight along x. At speed 30, Creep0, 300 away, arrives after 10 seconds of
        // game time, and Creep5, 800 away, after about 26.7.
        Obj("Base", null, true, 100f, 500f);
        GameObject mobs = Obj("Mobs");
        for (int i = 0; i < 6; i++) Obj("Creep" + i, mobs, true, 400f + 100f * i, 500f).AddComponent<CreepAI>();
        Obj("Effects");
        for (int i = 0; i < 3; i++)
        {
            // The three places stand at x = 300, 500 and 700, z = 300. GameBase selects a place
            // only when its ray hits this tag and the place already has a child, meaning a built
            // tower.
            GameObject place = Obj("TowerPlace" + i, null, true, 300f + 200f * i, 300f);
            place.tag = "TowerPlace";
            place.AddComponent<BoxCollider>().size = new Vector3(60f, 1f, 60f);
            place.AddComponent<MeshRenderer>();
            place.AddComponent<TowerPlace>();
        }

        GameObject events = Obj("EventSystem");
        // TowerDragUI and GameUI share the EventSystem object. Press finds components by type
        // name, so "press TowerDragUI.X" and "press GameUI.X" reach them.
        events.AddComponent<TowerDragUI>();
        GameUI ui = events.AddComponent<GameUI>();
        ui.ScoreText = Label("Score", hud);
        ui.crystals = Label("CrystalsLabel", hud);
        ui.userLogin = Label("User", hud);
        ui.avatar = Obj("Avatar", hud).AddComponent<Image>();
        // Every menu under the HUD starts inactive and appears only when a script turns it on.
        ui.pauseMenu = Obj("PauseMenu", hud, false);
        ui.gameResumeLabel = Label("ResumeBtn", ui.pauseMenu, "");
        ui.gameMainMenuLabel = Label("MainMenuBtn", ui.pauseMenu, "");
        ui.helpMenu = Obj("HelpMenu", hud, false);
        ui.helpText = Label("Text", ui.helpMenu);
        ui.backLabel = Label("BackBtn", ui.helpMenu, "");
        ui.deathMenu = Obj("DeathMenu", hud, false);
        Label("CrystalsTextInfo", ui.deathMenu);
        ui.rescueLabel = Label("RescueBtn", ui.deathMenu, "");
        ui.tryagainLabel = Label("TryAgainBtn", ui.deathMenu, "");
        ui.menuLabel = Label("MainMenuBtn", ui.deathMenu, "");
        ui.menuHeartsAdd = Obj("HeartShop", hud, false);
        Label("CrystalsTextInfo2", ui.menuHeartsAdd);
        ui.addHeart = Label("BuyBtn", ui.menuHeartsAdd, "");
        ui.back1 = Label("BackBtn", ui.menuHeartsAdd, "");
        ui.menuGoldAdd = Obj("GoldShop", hud, false);
        Label("CrystalsTextInfo3", ui.menuGoldAdd);
        ui.addGold = Label("BuyBtn", ui.menuGoldAdd, "");
        ui.back2 = Label("BackBtn", ui.menuGoldAdd, "");
        ui.skillMenu = Obj("SkillMenu", hud, false);
        Label("Text", ui.skillMenu);
        Label("UseBtn", ui.skillMenu, "");
        Label("CancelBtn", ui.skillMenu, "");
    }
}
