/*
 * Runs the account panel for an online service and offers static calls to it used elsewhere in the
 * game. Requests are built from path segments under BuildConfig.STApi and sent with BestHTTP; most
 * replies are XML whose /api_result/error node reads "false" on success. Login stores the display
 * name and token in PlayerPrefs (st_name, st_token), and UpdateAccountData refreshes the name,
 * saves the avatar file name (st_avatar) and downloads the image into the static STUserAvatar,
 * which GameUI also reads. InitializeAccountView starts the panel: a saved name leads to a profile
 * refresh that picks the panel from the reply, otherwise the login form is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BestHTTP;
using System.IO;
using System.Xml;
using System.Collections.Generic;

public class RALLEREX : MonoBehaviour {

    /// <summary>
    /// authStage holds the login form and accountStage the signed-in view; the methods below switch
    /// between them with SetActive.
    /// </summary>
    public GameObject authStage;
    public Text sysWelcome;
    public Text loginFieldText;
    public Text passFieldText;
    public Text loginButton;
    public Text backButton;
    public Text regNota;
    public InputField loginField;
    public InputField passField;
    public GameObject loginMsgBox;
    public Text loginMsgTxt;
    public Text newsContent;
    public GameObject accountStage;
    public GameObject commonStage;
    public Text lastNews;
    public Text backButton2Text;
    public Text signoutText;
    public Text memberText;
    public Image avatar;

    /// <summary>
    /// Fills the panel's static labels from GameLocalization keys 2000 to 2009.
    /// </summary>
    void Start()
    {
        sysWelcome.text = GameLocalization.GetString(2000);
        lastNews.text = GameLocalization.GetString(2001);
        loginFieldText.text = GameLocalization.GetString(2002);
        passFieldText.text = GameLocalization.GetString(2003);
        backButton.text = GameLocalization.GetString(2004);
        loginButton.text = GameLocalization.GetString(2005);
        regNota.text = GameLocalization.GetString(2006);
        backButton2Text.text = GameLocalization.GetString(2004);
        signoutText.text = GameLocalization.GetString(2009);
    }

    /// <summary>
    /// Static, so only the first RALLEREX to wake in the running game refreshes account data from
    /// Awake.
    /// </summary>
    private static bool awakedOnce = false;
    /// <summary>
    /// Avatar sprite shared with other scripts; it is set only after a successful avatar download.
    /// </summary>
    public static Sprite STUserAvatar = null;

    /// <summary>
    /// Refreshes stored account data in the background with JustData true, so the panels are not
    /// chosen here; the avatar callback still calls UpdateAccountDataDisplay once the image
    /// arrives.
    /// </summary>
    void Awake()
    {

        if (!awakedOnce)
        {
            awakedOnce = true;
            UpdateAccountData(true);
        }

    }

    void Update ()
    {

    }

    /// <summary>
    /// Sends a score for the signed-in user; without a saved token nothing is sent, and the reply
    /// is ignored.
    /// </summary>
    public static void SetData(int data)
    {
        string token = PlayerPrefs.GetString("st_token", string.Empty);
        if (token!=string.Empty)
        {
            HTTPRequest request = new HTTPRequest(new Uri(BuildConfig.STApi + "OpenData/" + BuildConfig.STAppId + "/" + token + "/" + data.ToString() + "/xml"), false, true, (request2, response2) =>
            {

            });
            request.Send();
        }
    }

    /// <summary>
    /// Logs in with the typed name and the password as hashed by SNetCrypto.getHashSha256, then
    /// stores the returned display name and token.
    /// </summary>
    public void Auth()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        // EscapeDataString keeps characters such as "/" in the login name inside a single path
        // segment of the URL.
        HTTPRequest request = new HTTPRequest(new Uri(BuildConfig.STApi + "UserAuth/" + Uri.EscapeDataString(loginField.text) + "/" + SNetCrypto.getHashSha256(passField.text) + "/xml"), false, true, (request2, response2) =>
        {
            try
            {
                // The callback also runs for states other than Finished, such as errors or
                // timeouts; those are ignored here without a message.
                if (request2.State != HTTPRequestStates.Finished)
                {
                    return;
                }

                if (response2.IsSuccess)
                {
                    var apiResult = response2.DataAsText;
                    var xdoc = new XmlDocument();
                    // With no XmlResolver, the parser does not fetch external resources named in
                    // the reply.
                    xdoc.XmlResolver = null;
                    xdoc.LoadXml(apiResult);

                    // SelectSingleNode returns null for a missing node, so reading InnerText then
                    // throws and the catch below shows the generic error.
                    XmlNode root = xdoc.SelectSingleNode("/api_result/error");
                    string err = root.InnerText;

                    if (err == "false")
                    {
                        root = xdoc.SelectSingleNode("/api_result/display_name");
                        string username = root.InnerText;
                        root = xdoc.SelectSingleNode("/api_result/token");
                        string token = root.InnerText;
                        PlayerPrefs.SetString("st_name", username);
                        PlayerPrefs.SetString("st_token", token);
                        authStage.SetActive(false);
                        accountStage.SetActive(true);
                        // The profile refresh runs in data-only mode so it does not switch panels
                        // again; the display is updated at once with the saved name, and again
                        // when the avatar arrives.
                        UpdateAccountData(true);
                        UpdateAccountDataDisplay();

                    }
                    else
                    {
                        root = xdoc.SelectSingleNode("/api_result/desc");
                        string err_desc = root.InnerText;
                        loginMsgBox.SetActive(true);
                        // A rejected login shows key 2007; a non-success HTTP status shows no
                        // message at all.
                        loginMsgTxt.text = GameLocalization.GetString(2007);
                    }
                }


            }
            catch (Exception)
            {
                // Any exception while handling the reply shows key 2008.
                loginMsgBox.SetActive(true);
                loginMsgTxt.text = GameLocalization.GetString(2008);
            }

        });
        request.Send();
    }

    public void CloseAuthErrorMessage()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        loginMsgBox.SetActive(false);
    }

    /// <summary>
    /// Hides both the login form and the account view.
    /// </summary>
    public void HideMain()
    {
        authStage.SetActive(false);
        accountStage.SetActive(false);
    }

    /// <summary>
    /// Entry point for showing the panel: with a saved name the profile request decides which stage
    /// appears, otherwise the login form is shown immediately.
    /// </summary>
    public void InitializeAccountView()
    {
        HideMain();
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("st_name", string.Empty)))
        {
            UpdateAccountData(false);
        }
        else
        {
            PostInitialize(true);
        }


    }

    /// <summary>
    /// Loads the latest news item into newsContent; a failed request or malformed reply leaves the
    /// text unchanged.
    /// </summary>
    private void DisplayNews()
    {

         HTTPRequest request = new HTTPRequest(new Uri(BuildConfig.STApi + "LastNews/xml"), true, false, (request2, response2) =>
        {
            try
            {
                if (request2.State != HTTPRequestStates.Finished)
                {
                    return;
                }

                if (response2.IsSuccess)
                {
                    var apiResult = response2.DataAsText;
                    var xdoc = new XmlDocument();
                    xdoc.XmlResolver = null;
                    xdoc.LoadXml(apiResult);

                    XmlNode root = xdoc.SelectSingleNode("/api_result/error");
                    string err = root.InnerText;

                    if (err == "false")
                    {
                        root = xdoc.SelectSingleNode("/api_result/date");
                        string date = root.InnerText;
                        root = xdoc.SelectSingleNode("/api_result/title");
                        string title = SNetCrypto.DecodeString(root.InnerText);
                        root = xdoc.SelectSingleNode("/api_result/short_content");
                        // Title and content pass through SNetCrypto.DecodeString, then each "<br>"
                        // becomes a line break: "a<br>b" turns into "a", a new line, then "b".
                        string content = SNetCrypto.DecodeString(root.InnerText).Replace("<br>", "\r\n");
                        string newsStr = date + " - " + title + "\r\n\r\n" + content;
                        newsContent.text = newsStr;
                    }

                }


            }
            catch (Exception)
            {
                
            }

        });
        request.Send();
    }

    /// <summary>
    /// Always loads the news; AuthRequired selects the login form (true) or the account view with
    /// the saved name (false).
    /// </summary>
    private void PostInitialize(bool AuthRequired = true)
    {
        DisplayNews();
        if (AuthRequired)
        {
            authStage.SetActive(true);
            accountStage.SetActive(false);
        }
        else
        {
            HideMain();
            accountStage.SetActive(true);
            UpdateAccountDataDisplay();
        }

    }

    public void UpdateAccountDataDisplay()
    {
        authStage.SetActive(false);
        accountStage.SetActive(true);
        if (STUserAvatar!=null)
        {
            avatar.sprite = STUserAvatar;
        }
        // Key 2010 is followed directly by the stored display name.
        memberText.text = GameLocalization.GetString(2010) + PlayerPrefs.GetString("st_name");
    }

    /// <summary>
    /// Removes the stored name, token and avatar file name and returns to the login form.
    /// </summary>
    public void SignOut()
    {
        GameObject.Find("Click").GetComponent<AudioSource>().Play();
        HideMain();
        PlayerPrefs.DeleteKey("st_name");
        PlayerPrefs.DeleteKey("st_token");
        PlayerPrefs.DeleteKey("st_avatar");
        authStage.SetActive(true);
    }

    /// <summary>
    /// Requires a RALLEREXBridge in the scene, because FindObjectOfType returns null without one.
    /// </summary>
    public void CommonBack()
    {
        RALLEREXBridge BridgeInstance =
         GameObject.FindObjectOfType<RALLEREXBridge>();

        // The bridge restores the main menu before this panel's own object is deactivated.
        BridgeInstance.BackFunction();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fetches the profile for the saved token, saves name and avatar file name, then downloads the
    /// avatar image. When JustData is false, the reply also decides the panel: the account view on
    /// success, the login form on an error reply or exception.
    /// </summary>
    public void UpdateAccountData(bool JustData = false)
    {
        string token = PlayerPrefs.GetString("st_token", string.Empty);
        HTTPRequest request = new HTTPRequest(new Uri(BuildConfig.STApi + "UserInfo/" + token + "/xml"), false, true, (request2, response2) =>
        {
            try
            {
                if (request2.State != HTTPRequestStates.Finished)
                {
                    return;
                }

                if (response2.IsSuccess)
                {
                    var apiResult = response2.DataAsText;
                    var xdoc = new XmlDocument();
                    xdoc.XmlResolver = null;
                    xdoc.LoadXml(apiResult);

                    XmlNode root = xdoc.SelectSingleNode("/api_result/error");
                    string err = root.InnerText;

                    if (err == "false")
                    {
                        root = xdoc.SelectSingleNode("/api_result/display_name");
                        string username = root.InnerText;
                        PlayerPrefs.SetString("st_name", username);
                        root = xdoc.SelectSingleNode("/api_result/avatar");
                        string ava = root.InnerText;
                        PlayerPrefs.SetString("st_avatar", ava);
                        // The account view is opened before the avatar request, so it appears with
                        // the name while the image is still loading.
                        if (!JustData)
                        {
                            PostInitialize(false);
                        }

                        // The avatar URL is BuildConfig.STAvatars plus the saved file name, or
                        // "default" if none is stored.
                        HTTPRequest request_ava = new HTTPRequest(new Uri(BuildConfig.STAvatars + PlayerPrefs.GetString("st_avatar", "default")), true, false, (request3, response3) =>
                        {
                            try
                            {
                                if (request3.State != HTTPRequestStates.Finished)
                                {
                                    return;
                                }

                                if (response3.IsSuccess)
                                {
                                    Texture2D result_tex = response3.DataAsTexture2D;
                                    // The sprite covers the whole downloaded texture with its
                                    // pivot at the centre.
                                    STUserAvatar = Sprite.Create(result_tex, new Rect(0, 0, result_tex.width, result_tex.height), new Vector2(0.5f, 0.5f));
                                    UpdateAccountDataDisplay();

                                }
                            }
                            catch (Exception)
                            {

                            }
                        });
                        // Up to 5 redirects are followed, and BestHTTP's alternate SSL handler is
                        // used for this request.
                        request_ava.MaxRedirects = 5;
                        request_ava.UseAlternateSSL = true;
                        request_ava.Send();

                        if (!JustData)
                        {
                            UpdateAccountDataDisplay();
                        }
                    }
                    else
                    {
                        root = xdoc.SelectSingleNode("/api_result/desc");
                        string err_desc = root.InnerText;
                        if (!JustData)
                        {
                            PostInitialize(true);
                        }
                    }
                }


            }
            catch (Exception)
            {
                if (!JustData)
                {
                    PostInitialize(true);
                }
            }
        });
        request.Send();
    }

    /// <summary>
    /// One leaderboard row as parsed by GetRecordData.
    /// </summary>
    public class IRecordInfo
    {
        public int    place;
        public string display_name;
        public int    score;
    }

    /// <summary>
    /// Callbacks receive the parsed leaderboard or the raw cloud data text.
    /// </summary>
    public delegate void RecordsCallback(List<IRecordInfo> records);
    public delegate void CloudCallback(string cloudData);

    /// <summary>
    /// Fetches the leaderboard as plain text and hands the parsed rows to recordCallback, which is
    /// called only when the whole reply parses.
    /// </summary>
    public static void GetRecordData(RecordsCallback recordCallback)
    {
        HTTPRequest request = new HTTPRequest(new Uri(BuildConfig.STApi + "OpenDataList/" + BuildConfig.STAppId + "/plain2"), false, true, (request2, response2) =>
        {
            try
            {
                if (request2.State != HTTPRequestStates.Finished)
                {
                    return;
                }

                if (response2.IsSuccess)
                {

                    List<IRecordInfo> records = new List<IRecordInfo>();

                    string plainResult = response2.DataAsText;
                    // Rows are separated by ";" and fields by ",": "1,abc,500;2,def,300;" gives
                    // two rows, and the empty piece after the final ";" is skipped.
                    string[] res = plainResult.Split(';');
                    foreach (var s in res)
                    {
                        if (s!= string.Empty)
                        {
                            IRecordInfo recordInstance = new IRecordInfo();
                            string[] record = s.Split(',');
                            // A non-numeric place or score, or a row with fewer than three fields,
                            // throws; the empty catch then drops the whole list.
                            recordInstance.place = int.Parse(record[0]);
                            recordInstance.display_name = record[1];
                            recordInstance.score = int.Parse(record[2]);
                            records.Add(recordInstance);
                        }
                           
                    }
                    recordCallback(records);
                }
            }
            catch
            {

            }
        });
        request.Send();
    }

    /// <summary>
    /// Fetches the signed-in user's cloud data; without a token it returns without calling
    /// cloudCallback.
    /// </summary>
    public static void GetCloudData(CloudCallback cloudCallback)
    {
        string token = PlayerPrefs.GetString("st_token", string.Empty);
        if (token== string.Empty)
        {
            return;
        }
        HTTPRequest request = new HTTPRequest(new Uri(BuildConfig.STApi + "CloudData/" + BuildConfig.STAppId + "/" + token +"/xml"), false, true, (request2, response2) =>
        {
            try
            {
                if (request2.State != HTTPRequestStates.Finished)
                {
                    return;
                }

                if (response2.IsSuccess)
                {
                    var apiResult = response2.DataAsText;
                    var xdoc = new XmlDocument();
                    xdoc.XmlResolver = null;
                    xdoc.LoadXml(apiResult);

                    XmlNode root = xdoc.SelectSingleNode("/api_result/error");
                    string err = root.InnerText;

                    if (err == "false")
                    {

                        root = xdoc.SelectSingleNode("/api_result/data");
                        string data = root.InnerText;
                        // The callback receives the text of /api_result/data only when the error
                        // node reads "false".
                        cloudCallback(data);
                    }
                        
                }


            }
            catch
            {

            }
        });
        request.Send();
    }

}
