/*
 * Runs the main menu scene. On start it applies the saved quality and sound settings, fills every
 * label with localized text, grants a once-a-day crystal bonus and requests cloud data that can
 * turn ads off or add crystals. Each menu button calls HideAll and then shows one layer, so only
 * one layer is visible at a time. Every crystal source adds to the PlayerPrefs key "crystals": the
 * daily bonus, store purchases, interrupted purchases and cloud donations. PurchasePack writes a
 * "LastBuy" marker before buying and buyCrystals removes it, so a purchase that never completed
 * can be paid out later through createdCallback.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class MenuUI : MonoBehaviour
{
    /*Menu*/
    public GameObject MainLayer;
    public GameObject SettingsLayer;
    public GameObject StoreLayer;
    public GameObject AccountLayer;
    public GameObject LevelSelectorLayer;
    /*Menu*/

    public GameObject ProgressLayer;

    public Text selectorBack;

    /*Settings*/
    public Toggle hqToggleTgl, sndToggleTgl, mscToggleTgl;
    public Text settingsText, storeText, accountText,
    ladderText,
    settingsTitle,
    hqToggle,
    soundsToggle,
    musicToggle,
    languageBtnText,
    backBtnText,
    backBtnText1, purchasedText, backBtnText2;
    public GameObject closeMsg;
    /*Settings*/

    public Text crystalsText;
    public Text loadingTheStore;

    public GameObject awardBox;
    public Text awardBackButton;

    /*Records*/
    public GameObject RecordsLayer;
    public GameObject irecordPrefab;

    public Text ladderxText, backxText;
    /*Records*/


    public Text dailyBonus, backBonus;
    public GameObject DailyBonusMenu;

    private string adStatus;

    /// <summary>
    /// Static and set outside this class. InitStore polls it and keeps the store layer hidden until
    /// it becomes true.
    /// </summary>
    public static bool IAPInitialized;

    /// <summary>
    /// Static, so it keeps its value when the menu scene loads again and the setup in Start is
    /// skipped.
    /// </summary>
    public static bool AdInitialized = false;

    public GameObject loadingBar;
    public UILoadingBar loadingBarData;

    public Text donateAlert;
    /// <summary>
    /// Set true when the cloud data has an "ads" entry. Nothing in this class sets it back to
    /// false.
    /// </summary>
    public static bool DisableAds;

    private void Start()
    {
        // Asks every IAPObject in the scene to check its purchase state before the menu is set up.
        IAPObject[] iAPO = FindObjectsOfType<IAPObject>();
        for (int i = 0; i < iAPO.Length; i++)
        {
            iAPO[i].CheckIAP();
        }

        Globals.CheckGlobals();

        // The reply arrives later in cloudResponse, which may add donated crystals or set
        // DisableAds.
        RALLEREX.GetCloudData(cloudResponse);

        // Settings are stored as "True"/"False" strings written by bool.ToString, and bool.Parse
        // accepts either case. If a key is missing, HQ defaults to on and sounds and music default
        // to off.
        bool hq = bool.Parse(PlayerPrefs.GetString("hq", "true"));
        bool snd = bool.Parse(PlayerPrefs.GetString("snd", "false"));
        bool msc = bool.Parse(PlayerPrefs.GetString("mus", "false"));

        Globals.IsHQ = hq;
        // With HQ on and both sides different from native, the native size is set. With HQ off and
        // the screen exactly native, each side is divided by 1.5 and truncated, e.g. 1920x1080
        // becomes 1280x720.
        if (hq && (Screen.width != Globals.NativeWidth) && (Screen.height != Globals.NativeHeight))
        {
            Screen.SetResolution(Globals.NativeWidth, Globals.NativeHeight, true);
        }
        else if ((!hq) && (Screen.width == Globals.NativeWidth) && (Screen.height == Globals.NativeHeight))
        {
            Screen.SetResolution((int)(Screen.width / 1.5f), (int)(Screen.height / 1.5f), true);
        }

        SoundManager.SoundsEnabled = snd;
        SoundManager.MusicEnabled = msc;

        // Sounds are switched by setting the volume on the "Click" and "BackgroundMusic"
        // AudioSources. Both objects must be active in the scene, or Find returns null.
        if (SoundManager.SoundsEnabled)
        {
            GameObject.Find("Click").GetComponent<AudioSource>().volume = 1f;
        }
        else
        {
            GameObject.Find("Click").GetComponent<AudioSource>().volume = 0;
        }

        if (SoundManager.MusicEnabled)
        {
            GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().volume = 1f;
        }
        else
        {
            GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().volume = 0f;
        }

        // Time.timeScale is global and carries across scene loads, and the tutorial path in
        // TowerDragUI can leave it at 0, so the menu resets it.
        Time.timeScale = 1f;

        // Labels come from GameLocalization by numeric index. Every back button shares index 10.
        settingsText.text = GameLocalization.GetString(0);
        storeText.text = GameLocalization.GetString(1);
        accountText.text = GameLocalization.GetString(2);
        ladderText.text = GameLocalization.GetString(3);
        settingsTitle.text = GameLocalization.GetString(4);
        hqToggle.text = GameLocalization.GetString(5);
        soundsToggle.text = GameLocalization.GetString(6);
        musicToggle.text = GameLocalization.GetString(7);
        languageBtnText.text = GameLocalization.GetString(8);
        backBtnText.text = GameLocalization.GetString(9);
        backBtnText1.text = GameLocalization.GetString(10);
        backBtnText2.text = GameLocalization.GetString(10);
        backBonus.text = GameLocalization.GetString(10);
        this.dailyBonus.text = GameLocalization.GetString(37);
        awardBackButton.text = GameLocalization.GetString(10);
        loadingTheStore.text = GameLocalization.GetString(26);

        ladderxText.text = GameLocalization.GetString(3);
        backxText.text = GameLocalization.GetString(10);

        selectorBack.text = GameLocalization.GetString(10);

        donateAlert.text = GameLocalization.GetString(38);


        // The key holds the day of the year the bonus was last given. When it differs from today,
        // 25 crystals are added, today is stored and the bonus panel opens. The first launch reads
        // 0, which never equals a DayOfYear (1 to 366), so it always grants the bonus.
        int dailyBonus = PlayerPrefs.GetInt("daily_bonus", 0);

        if (dailyBonus != DateTime.Now.DayOfYear)
        {
            int crystals = PlayerPrefs.GetInt("crystals", 0);
            PlayerPrefs.SetInt("daily_bonus", DateTime.Now.DayOfYear);
            PlayerPrefs.SetInt("crystals", crystals + 25);
            PlayerPrefs.Save();

            DailyBonusMenu.SetActive(true);
        }

        // Turning the layer on and off lets Unity run Awake and OnEnable on its components once
        // while it stays hidden.
        AccountLayer.SetActive(true);
        AccountLayer.SetActive(false);

        // After these two checks AdInitialized is true. adStatus becomes "none" only on a first
        // pass with Globals.UseOldAds set.
        if (!AdInitialized && !Globals.UseOldAds)
        {
            AdInitialized = true;
        }

        if (!AdInitialized)
        {

            AdInitialized = true;
            adStatus = "none";
        }

        CheckIAP();
    }

    private void adCreatedCallback(bool succeeded)
    {
        // Stores the ad load result as status text and logs success.
        adStatus = succeeded ? "Ads Succeded" : "Ads Failed";

        if (succeeded)
        {
            Debug.Log("Ads loaded!");
        }

    }

    /*Buttons*/
    public void Play(string map)
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        // Shows the loading bar and loads the named scene asynchronously. map must be a scene in
        // the build settings.
        loadingBar.SetActive(true);
        StartCoroutine(LoadLevelAsync(map));
    }

    IEnumerator LoadLevelAsync(string map)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(map);
        // Feeds the load progress to the bar once per frame until Unity reports the load done.
        while (!async.isDone)
        {
            loadingBarData.SetFillAmount(async.progress);
            yield return 0;
        }
    }

    public void CloseMsgBox()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        closeMsg.SetActive(false);
    }

    /// <summary>
    /// Hides the six menu layers only. closeMsg, awardBox, the daily bonus panel and ProgressLayer
    /// keep their state.
    /// </summary>
    public void HideAll()
    {
        MainLayer.SetActive(false);
        SettingsLayer.SetActive(false);
        StoreLayer.SetActive(false);
        AccountLayer.SetActive(false);
        RecordsLayer.SetActive(false);
        LevelSelectorLayer.SetActive(false);
    }

    /*StoreLayer*/
    public void PurchasePack(int id)
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        // Button ids 1 to 3 choose CrystalsX2 to X4, and any other id, 0 included, keeps
        // CrystalsX1. The product id is the fixed prefix plus the lowercased key, so id 2 ends in
        // "crystalsx3".
        string key = "CrystalsX1";
        switch (id)
        {
            case 1:
                key = "CrystalsX2";
                break;
            case 2:
                key = "CrystalsX3";
                break;
            case 3:
                key = "CrystalsX4";
                break;
        }

        // Written before the purchase starts so createdCallback can still pay the pack out if the
        // purchase is cut off.
        PlayerPrefs.SetString("LastBuy", key);

        // Uses the first IAPObject found. Its result comes back through buyAppCallback rather than
        // this call.
        IAPObject inIAP = FindObjectOfType<IAPObject>();
        inIAP.m_Controller.InitiatePurchase(inIAP.m_Controller.products.WithID("com.rallerex.atgame." + key.ToLower()));
    }

    public int buyCrystals(string inAppId)
    {

        // The id is compared in lowercase, so any casing matches. X2 gives 150, X3 gives 320, X4
        // gives 700, and every other id, X1 included, gives the default 50. The crystals are saved
        // at once.
        int prize = 50;

        switch (inAppId.ToLower())
        {
            case "crystalsx2":
                prize = 150;
                break;
            case "crystalsx3":
                prize = 320;
                break;
            case "crystalsx4":
                prize = 700;
                break;

        }

        Debug.Log("Purchase completed, +" + prize);
        int crystals = PlayerPrefs.GetInt("crystals", 0);
        PlayerPrefs.SetInt("crystals", crystals + prize);
        PlayerPrefs.Save();

        // GetString returns an empty string when the key is missing, so the marker is deleted only
        // if it exists. Clearing it stops createdCallback from paying the same pack twice.
        if (PlayerPrefs.GetString("LastBuy") != string.Empty)
        {
            PlayerPrefs.DeleteKey("LastBuy");
        }

        return prize;
    }

    public void buyAppCallback(string inAppID, string receipt, bool succeeded)
    {

        // The message box opens for both outcomes. Success shows text 11 followed by the amount,
        // and failure shows text 12.
        closeMsg.SetActive(true);

        int prize = 0;

        if (succeeded)
        {
            prize = buyCrystals(inAppID);

            int crystals = PlayerPrefs.GetInt("crystals", 0);
            crystalsText.text = "Crystals: " + crystals;

            purchasedText.text = GameLocalization.GetString(11) + prize;
            // Each receipt is kept under "STIAPINTERNAL_" plus the hash code of the current
            // date-time text.
            PlayerPrefs.SetString("STIAPINTERNAL_" + DateTime.Now.ToString().GetHashCode(), receipt);
        }
        else
        {
            purchasedText.text = GameLocalization.GetString(12);
        }
    }

    public void CheckIAP()
    {
    }

    /// <summary>
    /// Runs with the store setup result. If a LastBuy marker is still stored, the pack is paid out
    /// with succeeded passed as true, whatever the setup result.
    /// </summary>
    private void createdCallback(bool succeeded)
    {
        Debug.Log("InAppPurchaseManager: " + succeeded);

        string IAPId = PlayerPrefs.GetString("LastBuy", string.Empty);

        if (!string.IsNullOrEmpty(IAPId))
        {
            awardInterruptedPurchases(IAPId, true);
        }
    }

    private void awardInterruptedPurchases(string inAppID, bool succeeded)
    {
        if (succeeded)
        {
            // buyCrystals also clears LastBuy, so this award runs once per pending purchase.
            int crystalsEarned = buyCrystals(inAppID);
            int crystalsTotal = PlayerPrefs.GetInt("crystals", 0);

            awardBox.SetActive(true);
            // The award box's second child must hold a Text. It shows the amount earned and the
            // new total around localized texts 27, 28 and 29.
            awardBox.transform.GetChild(1).GetComponent<Text>().text = GameLocalization.GetString(27) + " +" +
                crystalsEarned + ", " + GameLocalization.GetString(28) + " " + crystalsTotal
                + " " + GameLocalization.GetString(29);
        }
    }

    public void CloseAwardBox()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        awardBox.SetActive(false);
    }

    public void CloseDailyBonus()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        DailyBonusMenu.SetActive(false);
    }
    /*StoreLayer*/


    /*Settings*/
    public void SettingsBtn()
    {
        HideAll();
        SettingsLayer.SetActive(true);

        // The toggles are loaded from the saved prefs, so changes left unsaved on an earlier visit
        // are dropped.
        bool hq = bool.Parse(PlayerPrefs.GetString("hq", "true"));
        bool snd = bool.Parse(PlayerPrefs.GetString("snd", "false"));
        bool msc = bool.Parse(PlayerPrefs.GetString("mus", "false"));

        sndToggleTgl.isOn = snd;
        mscToggleTgl.isOn = msc;
        hqToggleTgl.isOn = hq;
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
    }

    public void StoreBtn()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        HideAll();
        // The loading text stays up until InitStore sees IAPInitialized. Only then does the store
        // layer appear with the current crystal count.
        loadingTheStore.gameObject.SetActive(true);
        StartCoroutine(InitStore());
    }

    IEnumerator InitStore()
    {
        // Checks every half second and has no time limit.
        while (!IAPInitialized)
        {
            yield return new WaitForSeconds(0.5f);
        }
        StoreLayer.SetActive(true);

        int crystals = PlayerPrefs.GetInt("crystals", 0);
        crystalsText.text = "Crystals: " + crystals;
        loadingTheStore.gameObject.SetActive(false);
    }

    /*Records*/
    public void RecordsBtn()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        HideAll();
        RecordsLayer.SetActive(true);
        // The rows are built later, when RecordsCallback receives the list.
        RALLEREX.GetRecordData(RecordsCallback);
    }

    public void cloudResponse(string cloudData)
    {
        if (!string.IsNullOrEmpty(cloudData))
        {
            // Entries are separated by ';'. "ads" disables ads, and "donate,N" adds N crystals, so
            // "ads;donate,40" sets DisableAds and adds 40. Any other entry is ignored.
            string[] strData = cloudData.Split(';');

            foreach (string sData in strData)
            {
                if (sData == "ads")
                {
                    MenuUI.DisableAds = true;
                }
                else
                {
                    string[] sd = sData.Split(',');

                    if (sd[0] == "donate")
                    {
                        // A count that is not a number makes int.Parse throw. A "donate" entry
                        // without a comma makes sd[1] throw.
                        int crystals = int.Parse(sd[1]);
                        int PCrystals = PlayerPrefs.GetInt("crystals", 0);
                        PlayerPrefs.SetInt("crystals", PCrystals + crystals);
                        PlayerPrefs.Save();
                    }
                }
            }
        }
    }

    public void RecordsCallback(List<RALLEREX.IRecordInfo> records)
    {
        // GameObject.Find skips inactive objects, so RecordsLayer must still be visible when the
        // records arrive.
        GameObject panel = GameObject.Find("RecordsInnerContainer");

        float y = 0f, x = 0f;

        // Destroy takes effect at the end of the frame, so the child count and indices stay fixed
        // while the loop runs.
        for (int i = 0; i < panel.transform.childCount; ++i)
        {
            Destroy(panel.transform.GetChild(i).gameObject);
        }


        // Rows are stacked downward 34 units apart: the first row at y 0, the second at -34, the
        // third at -68.
        foreach (RALLEREX.IRecordInfo record in records)
        {
            GameObject go = Instantiate(irecordPrefab);
            go.name = "record" + record.place;
            go.transform.SetParent(panel.transform);
            go.transform.localPosition = new Vector3(x, y, 0f);
            go.transform.localScale = new Vector3(1f, 1f, 1f);

            // The prefab's first three children must be the place, name and score Text objects, in
            // that order.
            Text pl = go.transform.GetChild(0).GetComponent<Text>();
            Text un = go.transform.GetChild(1).GetComponent<Text>();
            Text sc = go.transform.GetChild(2).GetComponent<Text>();

            pl.text = "#" + record.place;
            un.text = record.display_name;
            sc.text = record.score.ToString();

            y -= 34f;
        }

    }

    /*Account*/
    public void AccountBtn()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        HideAll();
        AccountLayer.SetActive(true);

        // Calls the first bridge found. If none exists, the empty array makes stb[0] throw.
        RALLEREXBridge[] stb = FindObjectsOfType<RALLEREXBridge>();

        stb[0].DisplayFuncion();

    }

    /*SettingsLayer*/
    public void BackBtn()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        HideAll();
        // Also closes the purchase message box, which HideAll leaves untouched.
        closeMsg.SetActive(false);
        MainLayer.SetActive(true);
    }

    public void SaveBtn()
    {
        HideAll();

        bool hq = hqToggleTgl.isOn;
        bool snd = sndToggleTgl.isOn;
        bool msc = mscToggleTgl.isOn;

        // Stored through bool.ToString so that Start and SettingsBtn can read the values back with
        // bool.Parse.
        PlayerPrefs.SetString("hq", hq.ToString());
        PlayerPrefs.SetString("snd", snd.ToString());
        PlayerPrefs.SetString("mus", msc.ToString());
        PlayerPrefs.Save();

        Globals.IsHQ = hq;
        // Same resolution rule as in Start: native size when HQ is on, each side divided by 1.5
        // when HQ is turned off at native size.
        if (hq && (Screen.width != Globals.NativeWidth) && (Screen.height != Globals.NativeHeight))
        {
            Screen.SetResolution(Globals.NativeWidth, Globals.NativeHeight, true);
        }
        else if ((!hq) && (Screen.width == Globals.NativeWidth) && (Screen.height == Globals.NativeHeight))
        {
            Screen.SetResolution((int)(Screen.width / 1.5f), (int)(Screen.height / 1.5f), true);
        }

        SoundManager.SoundsEnabled = snd;
        SoundManager.MusicEnabled = msc;

        if (SoundManager.SoundsEnabled)
        {
            GameObject.Find("Click").GetComponent<AudioSource>().volume = 1f;
        }
        else
        {
            GameObject.Find("Click").GetComponent<AudioSource>().volume = 0;
        }

        if (SoundManager.MusicEnabled)
        {
            GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().volume = 1f;
        }
        else
        {
            GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().volume = 0f;
        }

        // Plays after the new volume is set, so the click is silent when sounds were just turned
        // off.
        GameObject.Find("Click").GetComponent<AudioSource>().Play();

        MainLayer.SetActive(true);
    }

    public void SwitchLanguage()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        // The menu labels are filled again only when this component's Start runs after the menu
        // scene reloads.
        SceneManager.LoadScene("SelectLanguage");
    }

    /*Update*/
    void Update()
    {

    }

    /*Level selector*/
    public void LevelSelector()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        HideAll();
        // Opens the level selector. Its buttons are expected to call Play with a scene name.
        LevelSelectorLayer.SetActive(true);
    }
}
