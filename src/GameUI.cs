/*
 * Runs the in-game interface of a level: the pause, help, death, skill, heart-purchase and
 * gold-purchase panels, the game-speed buttons, the score display, button sounds and interstitial
 * ads. Each of these panels freezes play by setting Time.timeScale to 0, and each resume path
 * restores normalTime, the speed last picked with the speed buttons. The dead flag also works as a
 * modal lock: most handlers return at once while it is set, and the heart and gold panels set it
 * themselves until Resume3 or Resume4 clear it. Purchases spend the crystals balance stored in
 * PlayerPrefs and change hearts or gold on the GameBase component of the main camera.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class GameUI : MonoBehaviour {
/// <summary>
/// Frame-rate measurement: Update counts frames in m_FpsAccumulator until real time passes
/// m_FpsNextPeriod, then converts the count into frames per second for the 0.5 second window and
/// stores it in m_CurrentFps.
/// </summary>
private int m_FpsAccumulator = 0;
private float m_FpsNextPeriod = 0;
private int m_CurrentFps;
private const float fpsMeasurePeriod = 0.5f;

	public GameObject pauseMenu;
    public GameObject helpMenu;
    public GameObject deathMenu;
    public GameObject menuHeartsAdd;
    public GameObject menuGoldAdd;
    public GameObject skillMenu;
	/// <summary>
	/// Set together with a zero time scale by the panels; Pause2 and the speed buttons change
	/// Time.timeScale without touching it.
	/// </summary>
	public bool paused = false;
	/// <summary>
	/// The speed every resume path restores, so a player who picked 2x is still at 2x after closing
	/// a menu.
	/// </summary>
	public float normalTime = 1f;
	/// <summary>
	/// Time.time at which the 1.2 second start-up delay ends; Time.time follows the time scale, so
	/// a pause stretches the delay.
	/// </summary>
	private float startupDelayEnd;
	private bool startupDelayPassed;
	/// <summary>
	/// True after death and also while the heart or gold panel is open; guarded handlers ignore
	/// input while it is set.
	/// </summary>
	public bool dead = false;

    public Text gameResumeLabel;
    public Text gameMainMenuLabel;
    public Text backLabel;
    public Text rescueLabel;
    public Text tryagainLabel;
    public Text menuLabel;
    public Text crystals;
    public Text back1;
    public Text addHeart;
    public Text back2;
    public Text addGold;
    public Image avatar;
    public Text userLogin;
    public Text helpText;

    /// <summary>
    /// Skill chosen in SkillMenu and read by UseSkill; it stays -1 until a skill menu is opened,
    /// and GetSkillCost prices -1 at 0.
    /// </summary>
    private int currentSkill = -1;

    /// <summary>
    /// Update copies this value into ScoreText every frame, and Death compares it with the saved
    /// record.
    /// </summary>
    public int Score;
    public Text ScoreText;

    /// <summary>
    /// Stays null when ads are disabled, which is why Death and Pause check it before showing.
    /// </summary>
    GoogleMobileAds.Api.InterstitialAd interstitial;

    /// <summary>
    /// Creates a new interstitial and starts loading it; it is shown later only if IsLoaded reports
    /// true.
    /// </summary>
    private void RequestInterstitial()
    {
        string adUnitId = "YOUR_AD_UNIT_ID";

        this.interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);
        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        // The close handler is attached before loading so that a closed ad always leads to a
        // replacement being requested.
        this.interstitial.OnAdClosed += Interstitial_OnAdClosed;
        this.interstitial.LoadAd(request);
    }

    /// <summary>
    /// An interstitial can be shown only once, so as soon as the current one closes it is destroyed
    /// and a new one is created and loaded.
    /// </summary>
    private void Interstitial_OnAdClosed(object sender, EventArgs e)
    {
        this.interstitial.Destroy();
        RequestInterstitial();
    }

    /// <summary>
    /// Releases the current ad when this UI object is destroyed, for example when the scene is
    /// reloaded or left.
    /// </summary>
    private void OnDestroy()
    {
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }
    }

    void Start ()
    {
        // Resets the current bonus drop chance to its base value at the start of each level.
        Globals.BonusDropChanceCurrent = Globals.BonusDropChance;
        AudioSystem();
        Application.targetFrameRate = 60;
        // The first frame-rate window ends half a second after start-up.
        m_FpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
        paused = false;
        // Play always starts unpaused at normalTime, which is 1 unless changed in the Inspector.
        Time.timeScale = normalTime;
		startupDelayEnd = Time.time + 1.2f;

        // Labels are filled from GameLocalization by numeric key; 16 and 17 each serve two labels.
        gameResumeLabel.text = GameLocalization.GetString(15);
        gameMainMenuLabel.text = GameLocalization.GetString(16);
        backLabel.text = GameLocalization.GetString(17);
        menuLabel.text = GameLocalization.GetString(16);
        rescueLabel.text = GameLocalization.GetString(18);
        tryagainLabel.text = GameLocalization.GetString(19);
        crystals.text = GameLocalization.GetString(20) + ":";
        back1.text = GameLocalization.GetString(17);
        addHeart.text = GameLocalization.GetString(21);
        back2.text = GameLocalization.GetString(17);
        addGold.text = GameLocalization.GetString(22);

        helpText.text = GameLocalization.GetString(31);

        // st_name is written by RALLEREX after a successful login or profile refresh and removed
        // on sign-out.
        string st_login = PlayerPrefs.GetString("st_name", string.Empty);
        if (!string.IsNullOrEmpty(st_login))
        {
            userLogin.text = st_login;
            // STUserAvatar is a static sprite set by RALLEREX once the avatar download finishes,
            // so it can still be null here.
            if (RALLEREX.STUserAvatar != null)
            {
                avatar.sprite = RALLEREX.STUserAvatar;
            }

        }else
        {
            // With no saved name, key 30 is shown in place of a login.
            userLogin.text = GameLocalization.GetString(30);
        }

        if (!MenuUI.DisableAds)
        {
            RequestInterstitial();
        }

    }

    /// <summary>
    /// Sets each AudioSource under the "Audio" object from the sound settings: sources tagged "Sfx"
    /// follow SoundsEnabled, all others follow MusicEnabled. A disabled group goes to 0; an enabled
    /// one keeps the source's own non-zero volume, while a source at 0 becomes 1. Example: music
    /// enabled and a music source at 0.4 stays at 0.4; with music disabled it is set to 0.
    /// </summary>
    private void AudioSystem()
    {

        float sfxVolume = 0, musVolume = 0;
        if (SoundManager.MusicEnabled == true)
        {
            musVolume = 1.0f;
        }

        if (SoundManager.SoundsEnabled == true)
        {
            sfxVolume = 1.0f;
        }

        // Without an object named "Audio", no volume is changed.
        GameObject audioFolder = GameObject.Find("Audio");
        if (audioFolder == null)
        {
            return;
        }

        Transform audioObject;

        for (int i = 0; i < audioFolder.transform.childCount; i++)
        {

            audioObject = audioFolder.transform.GetChild(i);
            if (audioObject.GetComponent<AudioSource>() != null)
            {

                // Start from the group's on/off level (0 or 1) and override it below only when the
                // group is on and the source already has a volume.
                float sfxVolumeIndividual = sfxVolume, musVolumeIndividual = musVolume;
                if (audioObject.GetComponent<AudioSource>().volume != 0)
                {
                    if (audioObject.tag == "Sfx" && sfxVolume > 0)
                    {
                        sfxVolumeIndividual = audioObject.GetComponent<AudioSource>().volume;
                    }
                    else if (musVolume > 0 && audioObject.tag != "Sfx")
                    {
                        musVolumeIndividual = audioObject.GetComponent<AudioSource>().volume;
                    }
                }


                if (audioObject.tag == "Sfx")
                {
                    audioObject.GetComponent<AudioSource>().volume = sfxVolumeIndividual;
                }
                else
                {
                    audioObject.GetComponent<AudioSource>().volume = musVolumeIndividual;
                }
            }
        }
    }

    /// <summary>
    /// Click, Collect and Build each look up a sound object by name on every call and play its
    /// AudioSource; a missing object or source is skipped.
    /// </summary>
    public void Click()
    {
        GameObject soundObj = GameObject.Find("Click");
        if (soundObj != null)
        {
            if (soundObj.GetComponent<AudioSource>() != null)
            {
                soundObj.GetComponent<AudioSource>().Play();
            }

        }
    }

    public void Collect()
    {
        GameObject soundObj = GameObject.Find("Collect");
        if (soundObj != null)
        {
            if (soundObj.GetComponent<AudioSource>() != null)
            {
                soundObj.GetComponent<AudioSource>().Play();
            }

        }
    }
    public void Build()
    {
        GameObject soundObj = GameObject.Find("Build");
        if (soundObj != null)
        {
            if (soundObj.GetComponent<AudioSource>() != null)
            {
                soundObj.GetComponent<AudioSource>().Play();
            }

        }
    }

    void Update () {


        // A left click is tested against bonuses in the world by casting a ray from the main
        // camera through the cursor.
        if (Input.GetMouseButtonDown(0))
        {
            
            
                RaycastHit hit = new RaycastHit();
                // The ray reaches 1000 units and only tests the "Default" layer; a hit object
                // tagged "Bonus" must carry a Bonus component.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000f,LayerMask.GetMask("Default")))
                {
                if (hit.transform.tag=="Bonus")
                {
                    hit.transform.GetComponent<Bonus>().GetBonus();
                }
                }
           

        }

        if(ScoreText != null)
        {
            ScoreText.text = Score.ToString();
        }

        m_FpsAccumulator++;
        if (Time.realtimeSinceStartup > m_FpsNextPeriod)
        {
            // Example: 30 frames counted in the 0.5 second window gives 30 / 0.5 = 60 fps.
            m_CurrentFps = (int)(m_FpsAccumulator / fpsMeasurePeriod);
            m_FpsAccumulator = 0;
            // Adding the period instead of resetting from the current time keeps the windows on a
            // fixed half-second grid.
            m_FpsNextPeriod += fpsMeasurePeriod;

        }


     // Once the delay has passed, this check is skipped on every later frame.
     if (startupDelayPassed == true)
		{
			return;
		}


        if (Time.time > startupDelayEnd)
		{
             startupDelayPassed = true;

		}
	}

    /// <summary>
    /// Opens the heart-purchase panel and freezes play. Setting dead blocks the other guarded menus
    /// until Resume3 closes this panel.
    /// </summary>
    public void HeartsMenu()
    {
        if (dead==true)
        {
            return;
        }

        Click();
        dead = true;
        menuHeartsAdd.SetActive(true);
        Time.timeScale = 0;
        paused = true;

        // GameObject.Find only finds active objects, so the crystal label inside the panel can be
        // found only after the panel is activated above.
        GameObject crystGUIObject = GameObject.Find("CrystalsTextInfo2");
        crystGUIObject.GetComponent<Text>().text = GameLocalization.GetString(20) + ": " + PlayerPrefs.GetInt("crystals", 0);
    }

    public void GoldMenu()
    {
        if (dead == true)
        {
            return;
        }

        Click();
        dead = true;
        menuGoldAdd.SetActive(true);
        Time.timeScale = 0;
        paused = true;

        GameObject crystGUIObject = GameObject.Find("CrystalsTextInfo3");
        crystGUIObject.GetComponent<Text>().text = GameLocalization.GetString(20) + ": " + PlayerPrefs.GetInt("crystals", 0);
    }
    /// <summary>
    /// Buys one heart for 25 crystals when the balance allows and fewer than 6 hearts are held;
    /// otherwise only the click sound plays.
    /// </summary>
    public void BuyHeart()
    {
        Click();

        int lastCrystals = PlayerPrefs.GetInt("crystals", 0);
        GameBase GB = Camera.main.GetComponent<GameBase>();
        if (lastCrystals >= 25 && GB.Hearts<6)
        {
            lastCrystals = lastCrystals - 25;
            PlayerPrefs.SetInt("crystals", lastCrystals);
            PlayerPrefs.Save();
            // The icon at index Hearts is switched on before the count rises: with 3 hearts,
            // hgrp[3] is shown and Hearts becomes 4.
            GB.hgrp[GB.Hearts].SetActive(true);
            GB.Hearts++;

            GameObject crystGUIObject = GameObject.Find("CrystalsTextInfo2");
            crystGUIObject.GetComponent<Text>().text = GameLocalization.GetString(20) + ": " + PlayerPrefs.GetInt("crystals", 0);
        }
    }

    /// <summary>
    /// Trades 25 crystals for 100 gold with no upper limit on gold; the new balance is saved before
    /// the gold is added.
    /// </summary>
    public void BuyGold()
    {
        Click();

        int lastCrystals = PlayerPrefs.GetInt("crystals", 0);
        GameBase GB = Camera.main.GetComponent<GameBase>();
        if (lastCrystals >= 25)
        {
            lastCrystals = lastCrystals - 25;
            PlayerPrefs.SetInt("crystals", lastCrystals);
            PlayerPrefs.Save();
            GB.AddGold(100);

            GameObject crystGUIObject = GameObject.Find("CrystalsTextInfo3");
            crystGUIObject.GetComponent<Text>().text = GameLocalization.GetString(20) + ": " + PlayerPrefs.GetInt("crystals", 0);

        }
    }


    /// <summary>
    /// Freezes play, shows the death panel with the crystal balance and saves a new best score.
    /// </summary>
    public void Death()
    {
        Time.timeScale = 0;
        paused = true;
        dead = true;
        deathMenu.SetActive(true);

        GameObject crystGUIObject = GameObject.Find("CrystalsTextInfo");
        crystGUIObject.GetComponent<Text>().text = GameLocalization.GetString(20) + ": " + PlayerPrefs.GetInt("crystals", 0);

        int record = PlayerPrefs.GetInt("game_record", 0);
        // Only a score above the stored game_record is saved locally and sent to the online
        // service through RALLEREX.SetData.
        if (Score > record)
        {
            PlayerPrefs.SetInt("game_record", Score);
            RALLEREX.SetData(Score);
        }

        // Random.Range with integer bounds excludes the upper bound, so it returns 0 or 1 and a
        // loaded ad shows about half the time.
        if (interstitial != null && interstitial.IsLoaded() && UnityEngine.Random.Range(0,2)==1)
        {
            interstitial.Show();
        }
    }
    /// <summary>
    /// Opens the skill panel for skillId, freezes play and remembers the id for UseSkill.
    /// </summary>
    public void SkillMenu(int skillId)
    {
        if (dead == true)
        {
            return;
        }

        Click();
        paused = true;
        Time.timeScale = 0;
        int skillTranslateIndex = 1000;
        // Skill descriptions use keys starting at 1000: skillId 2 reads key 1002.
        string skillInfoTxt = GameLocalization.GetString(skillTranslateIndex + skillId);

        skillMenu.SetActive(true);
        skillMenu.transform.FindChild("Text").GetComponent<Text>().text = skillInfoTxt;
        // The use button shows key 13 followed by the cost in parentheses, for example "(1000)"
        // for Stun.
        skillMenu.transform.FindChild("UseBtn").FindChild("Text").GetComponent<Text>().text = GameLocalization.GetString(13) + "(" + GetSkillCost(skillId) + ")";
        skillMenu.transform.FindChild("CancelBtn").FindChild("Text").GetComponent<Text>().text = GameLocalization.GetString(14);
        currentSkill = skillId;


    }

    public void SkillCancel()
    {
        if (dead == true)
        {
            return;
        }

        Click();
        paused = false;
        skillMenu.SetActive(false);
        Time.timeScale = normalTime;
    }

    /// <summary>
    /// Spends the skill's gold through GameBase.WithdrawGold and, if that returns true, applies the
    /// effect to each child of the "Mobs" object. Either way the panel is closed and play resumes
    /// at normalTime.
    /// </summary>
    public void UseSkill()
    {
        int skillCost = GetSkillCost(currentSkill);

        if (Camera.main.GetComponent<GameBase>().WithdrawGold(skillCost))
        {
            switch(currentSkill)
            {
                // Kill ends every creep and flashes the screen; Stun holds each one for 2 seconds;
                // Slow affects each one for 5 seconds.
                case (int)SkillType.Kill:
                    GameObject mobs = GameObject.Find("Mobs");
                    for (int i = 0; i < mobs.transform.childCount; i++)
                        mobs.transform.GetChild(i).GetComponent<CreepAI>().Kill(false);
                    Camera.main.GetComponent<ScreenFlash>().Flash();
                    break;
                case (int)SkillType.Stun:
                    GameObject mobs2 = GameObject.Find("Mobs");
                    for(int i=0;i< mobs2.transform.childCount; i++)
                            mobs2.transform.GetChild(i).GetComponent<CreepAI>().StunForTime(2.0f);
                    break;
                case (int)SkillType.Slow:
                    GameObject mobs3 = GameObject.Find("Mobs");
                    for (int i = 0; i < mobs3.transform.childCount; i++)
                        mobs3.transform.GetChild(i).GetComponent<CreepAI>().SlowForTime(5.0f);
                    break;
            }
            SkillCancel();
        }else
        {
            SkillCancel();
        }
    }

    /// <summary>
    /// Gold price per skill: Kill 1500, Stun 1000, Slow 500; any other id, including -1, costs 0.
    /// </summary>
    public int GetSkillCost(int skillId)
    {
        int cost = 0;
        switch (skillId)
        {
            case (int)SkillType.Kill:
                cost = 1500;
                break;
            case (int)SkillType.Stun:
                cost = 1000;
                break;
            case (int)SkillType.Slow:
                cost = 500;
                break;
        }
        return cost;
    }

/// <summary>
/// For 250 crystals, closes the death panel, clears dead, resumes at normalTime and restores the
/// full 6 hearts. With fewer crystals, only the click sound plays.
/// </summary>
public void RescueMe()
{
        Click();
    int lastCrystals = PlayerPrefs.GetInt("crystals", 0);
    if (lastCrystals >= 250)
    {
        lastCrystals = lastCrystals - 250;
        PlayerPrefs.SetInt("crystals", lastCrystals);
        PlayerPrefs.Save();
        Time.timeScale = normalTime;
        paused = false;
        deathMenu.SetActive(false);
        dead = false;
        GameBase GB = Camera.main.GetComponent<GameBase>();
        // Hearts is set to 6 first so the loop switches on icons 0 to 5.
        GB.Hearts = 6;
        for (int i = 0; i < GB.Hearts; i++)
        {
            GB.hgrp[i].SetActive(true);
        }
    }
}

    /// <summary>
    /// Reloads the current scene by build index, which starts the level over.
    /// </summary>
    public void TryAgain()
    {
        Click();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    
    public void Screenshot()
    {
        Click();
        // The file is named "TD year-month-day hour;minute.png" without zero padding. Two shots
        // taken in the same minute overwrite each other. A semicolon is used because some
        // platforms forbid ':' in file names. On phones the engine saves it under
        // Application.persistentDataPath itself.
        Application.CaptureScreenshot("TD " + System.DateTime.Now.Year.ToString()
            + "-" + System.DateTime.Now.Month.ToString()
            + "-" + System.DateTime.Now.Day.ToString()
            + " " + System.DateTime.Now.Hour.ToString()
            + ";" + System.DateTime.Now.Minute.ToString()
            + ".png");
    }

	
	/// <summary>
	/// Freezes play and opens the pause panel, with the same half chance as Death of showing a
	/// loaded interstitial.
	/// </summary>
	public void Pause ()
	{
        if (dead==true)
        {
            return;
        }

        Click();
        Time.timeScale = 0;
		  paused = true;
		  pauseMenu.SetActive(true);

        if (interstitial != null && interstitial.IsLoaded() && UnityEngine.Random.Range(0, 2) == 1)
        {
            interstitial.Show();
        }
    }
	
	
	/// <summary>
	/// Closes the pause panel and restores the chosen speed.
	/// </summary>
	public void Resume()
	{
        if (dead == true)
        {
            return;
        }

        Click();
		Time.timeScale = normalTime;
		paused = false;
		pauseMenu.SetActive(false);
	}

    /// <summary>
    /// Closes the heart-purchase panel and clears the dead flag that HeartsMenu set.
    /// </summary>
    public void Resume3()
    {
        Click();
        dead = false;
        Time.timeScale = normalTime;
        paused = false;
        menuHeartsAdd.SetActive(false);
    }

    /// <summary>
    /// Closes the gold-purchase panel and clears the dead flag that GoldMenu set.
    /// </summary>
    public void Resume4()
    {
        Click();
        dead = false;
        Time.timeScale = normalTime;
        paused = false;
        menuGoldAdd.SetActive(false);
    }

    public void MainMenu()
	{
        Click();
        SceneManager.LoadScene("MainMenu");
	}

    /// <summary>
    /// Opens the help panel and freezes play; HelpClose undoes both.
    /// </summary>
    public void Help()
    {
        if (dead == true)
        {
            return;
        }

        Click();
        helpMenu.SetActive(true);
        Time.timeScale=0;
        paused = true;
    }
    public void HelpClose()
    {
        if (dead == true)
        {
            return;
        }

        Click();
        helpMenu.SetActive(false);
        Time.timeScale=normalTime;
        paused = false;
    }


    /// <summary>
    /// The speed buttons store their factor in normalTime and apply it at once: 0.5, 0.1, 1.5, 2 or
    /// 1.
    /// </summary>
    public void Slower ()
	{
        if (dead == true)
        {
            return;
        }

        Click();
        normalTime=0.5f;
		Time.timeScale=normalTime;
	}
	public void SlowerX2()
	{
        if (dead == true)
        {
            return;
        }

        Click();
        normalTime = 0.1f;
        Time.timeScale = normalTime;
	}
	public void Faster ()
	{
        if (dead == true)
        {
            return;
        }

        Click();
        normalTime=1.5f;
		Time.timeScale=normalTime;
	}
	public void FasterX2 ()
	{
        if (dead == true)
        {
            return;
        }

        Click();
        normalTime = 2f;
        Time.timeScale = normalTime;
    }
	public void Normal ()
	{
        if (dead == true)
        {
            return;
        }

        Click();
        normalTime=1f;
		Time.timeScale=normalTime;
	}

	/// <summary>
	/// Stops time without opening a panel or setting paused; Resume2 restores normalTime.
	/// </summary>
	public void Pause2()
	{
        if (dead == true)
        {
            return;
        }

        Click();
        Time.timeScale=0;
	}
	
	public void Resume2() {
        if (dead == true)
        {
            return;
        }

        Click();
        Time.timeScale=normalTime;
	}
}
