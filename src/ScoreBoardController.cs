/*
 * Shows a ranked scoreboard from one of three sources picked by the static source field: scores
 * saved on the device, scores downloaded through GlobalDataManager, or Facebook scores read
 * through the Graph API. Start normalises source and mode, destroys the controls that source does
 * not use, and starts loading. Global results arrive through four delegates that each fill one
 * dictionary, and Update redraws the rows every frame from the dictionary that matches the current
 * mode and audience. The Facebook path goes from init to login or a permissions check, then
 * OnLoggedIn sets facebookUpdateRequire, and Update sends the scores request that APICallback
 * turns into rows. The static loaded flag is set in Awake and cleared in GoToHome, and every
 * Facebook callback returns early while it is false.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Facebook;
using MiniJSON;

/// <summary>
/// Every child of a row in ranksRows must carry a Text: the one named "Rank" gets the rank, "Name"
/// gets the shortened name, and any other child gets the score.
/// </summary>
public class ScoreBoardController : MonoBehaviour
{
    public Text ModeLabel;
    /// <summary>
    /// The Facebook path writes rows up to index 10 and puts the player's own score in the last
    /// row, so it relies on the list's length and order.
    /// </summary>
    public List<GameObject> ranksRows;
    public GameObject row1Left;
    public GameObject row1Right;
    public GameObject row2Left;
    public GameObject row2Right;
    public GameObject headerLabel;
    public GameObject row2Container;
    public GameObject row1Container;
    public GameObject logMessage;
    public GameObject fbLogButton;
    public GameObject invitationButton;

    public GameObject fbBackButton;
    public GameObject otherBackButton;

    /// <summary>
    /// Set before this scene loads; only "global", "local" and "facebook" are recognised, and Start
    /// turns any other value into "local".
    /// </summary>
    public static string source;

    public GameObject InvitationResultObject;
    public Animator InvitationResultAnimator;
    public Button InvitationResultDoneButton;
    public Text InvitationResultText;
    

    /// <summary>
    /// Either "week" or "all"; only the global branch of Update reads it, and Row2Update changes
    /// it.
    /// </summary>
    private string audience;
    /// <summary>
    /// Anything other than "moves", null included, becomes "timer" in Start, which then copies it
    /// into currentMode.
    /// </summary>
    public static string mode;
    private string currentMode;
    /// <summary>
    /// Local score lists cached per mode by UpdateLocal, so switching the mode toggle back and
    /// forth reads saved scores only once per mode.
    /// </summary>
    private List<List<string>> LocalTimer;
    private List<List<string>> LocalMoves;
    /// <summary>
    /// Static, so it outlives this object; Facebook callbacks that arrive after GoToHome cleared it
    /// do nothing.
    /// </summary>
    private static bool loaded = false;
    /// <summary>
    /// Set by OnLoggedIn once the permissions check passes, and cleared by Update as it sends the
    /// scores request, so that request is made once per login.
    /// </summary>
    private bool facebookUpdateRequire;
    private ClickSound clickSound;
    private BackgroundMusic music;

    /// <summary>
    /// Each of the four global dictionaries stays null until its delegate runs; Update treats null
    /// as still loading.
    /// </summary>
    private Dictionary<string, object> GlobalMovesAllData;
    private Dictionary<string, object> GlobalMovesWeekData;

    private Dictionary<string, object> GlobalTimerAllData;
    private Dictionary<string, object> GlobalTimerWeekData;
    private GlobalDataManager DataManager;
    /// <summary>
    /// While true, Update makes the back buttons and the invite button non-interactable.
    /// </summary>
    private bool invitationInProgress = false;

    /// <summary>
    /// Both objects are looked up by name, so the scene must contain "click_sound" and
    /// "background_music" with those components, or GetComponent is called on null.
    /// </summary>
    void Awake()
    {
        invitationInProgress = false;
        AdMobBannerController.BannerViewLoad();
        AdMobBannerController.bannerView.Hide();
        loaded = true;
        clickSound = GameObject.Find("click_sound").GetComponent<ClickSound>();
        music = GameObject.Find("background_music").GetComponent<BackgroundMusic>();
        music.Play();
    }
    
    void Start()
    {
        facebookUpdateRequire = false;
        headerLabel.SetActive(false);
        logMessage.SetActive(false);
        row1Left.SetActive(true);
        row1Right.SetActive(true);
        row2Left.SetActive(true);
        row2Right.SetActive(true);
        row1Container.SetActive(true);
        row2Container.SetActive(true);
        invitationButton.GetComponent<Button>().onClick.AddListener(clickSound.click);
        fbBackButton.GetComponent<Button>().onClick.AddListener(clickSound.click);
        otherBackButton.GetComponent<Button>().onClick.AddListener(clickSound.click);
        fbLogButton.GetComponent<Button>().onClick.AddListener(clickSound.click);
        // Normalises the static selectors first, because every branch below and Update compare
        // them against exact strings.
        if (source != "global" && source != "local" && source != "facebook")
        {
            source = "local";
        }
        if (mode != "moves")
        {
            mode = "timer";
        }
        currentMode = mode;
        audience = "week";
        row1Left.GetComponent<Toggle>().interactable = true;
        row1Right.GetComponent<Toggle>().interactable = true;
        // The left toggle of the first row stands for timer and the right one for moves, matching
        // how Row1Update reads them.
        row1Right.GetComponent<Toggle>().isOn = (currentMode == "moves");
        row1Left.GetComponent<Toggle>().isOn = (currentMode == "timer");
        row2Left.GetComponent<Toggle>().interactable = true;
        // The audience starts at "week", and Row2Update maps the left toggle being on to "week",
        // so this keeps the toggle and the field in step.
        row2Left.GetComponent<Toggle>().isOn = true;
        row2Right.GetComponent<Toggle>().interactable = true;
        // Rows stay hidden until one of the Map methods or the Facebook callbacks fill them.
        for (int i = 0; i < ranksRows.Count; i++)
        {
            ranksRows[i].SetActive(false);
        }
        fbBackButton.SetActive(true);
        otherBackButton.SetActive(true);
        invitationButton.SetActive(true);

        // The device path uses only the mode toggles, so the audience toggles, the invitation
        // popup and the Facebook controls are destroyed, and the rows are filled straight away.
        if (source == "local")
        {
            Destroy(InvitationResultObject);
            // The references are cleared because Destroy only takes effect later; InviteFriends
            // and InvitationSent test InvitationResultAnimator for null to skip the popup.
            InvitationResultAnimator = null;
            InvitationResultText = null;
            InvitationResultDoneButton = null;

            Destroy(headerLabel);
            Destroy(row2Left);
            Destroy(row2Right);
            Destroy(row2Container);
            Destroy(invitationButton);
            Destroy(fbBackButton);
            ModeLabel.text = "Local";
            logMessage.SetActive(false);
            Destroy(fbLogButton);
            UpdateLocal();
        }
        else if (source == "global")
        {

            Destroy(InvitationResultObject);
            InvitationResultAnimator = null;
            InvitationResultText = null;
            InvitationResultDoneButton = null;

             Destroy(headerLabel);
            Destroy(invitationButton);
            Destroy(fbBackButton);
            logMessage.GetComponent<Text>().text = "Loading...";
            // If no object named "DataManager" exists, nothing is downloaded, the four
            // dictionaries stay null and Update keeps showing "Loading...".
            GameObject dataManagerObject = GameObject.Find("DataManager");
            if (dataManagerObject != null)
            {
                DataManager = dataManagerObject.GetComponent<GlobalDataManager>();
                if (dataManagerObject != null)
                {
                    string[] details = null;
                    // A score saved for later upload is sent first, with timer data taking
                    // precedence over moves data; elements 0 and 2 are parsed as integers and 1, 3
                    // and 4 are passed as strings.
                    if (PlayerPrefs.HasKey("updateHighScoreRequire") && PlayerPrefs.GetInt("updateHighScoreRequire") == 1)
                    {
                        if (PlayerPrefs.HasKey("updateHighScoreTimerData"))
                        {
                            details = PlayerPrefsX.GetStringArray("updateHighScoreTimerData");
                        }
                        else if (PlayerPrefs.HasKey("updateHighScoreMovesData"))
                        {
                            details = PlayerPrefsX.GetStringArray("updateHighScoreMovesData");
                        }
                    }

                    if (details != null)
                    {
                        DataManager.UploadData(int.Parse(details[0]), details[1], int.Parse(details[2]), details[3], details[4], UploadResult);
                    }
                    else
                    {
                        // With nothing pending, UploadResult is called directly so the download of
                        // global scores still starts.
                        UploadResult(false);
                    }
                }
            }
            ModeLabel.text = "Global";
            audience = "week";
            Destroy(fbLogButton);

        }
        else if (source == "facebook")
        {
             Destroy(otherBackButton);
            InvitationResultObject.SetActive(false);
            invitationButton.GetComponent<Button>().interactable = false;
            headerLabel.SetActive(true);

            Destroy(row2Left);
            Destroy(row2Right);
            Destroy(row1Left);
            Destroy(row1Right);
            Destroy(row2Container);
            Destroy(row1Container);
            ModeLabel.text = "Facebook";
            fbLogButton.SetActive(false);
            logMessage.GetComponent<Text>().text = "Loading...";
            logMessage.SetActive(true);
            if (!FB.IsInitialized)
            {
                // SetInit runs when initialisation completes, and OnHideUnity runs when Facebook
                // hides or shows the game.
                FB.Init(this.SetInit, this.OnHideUnity, null);
            }
            else
            {
                this.SetInit();
            }
        }
    }

    /// <summary>
    /// The upload result is only logged; the four-part download starts whether or not the upload
    /// succeeded.
    /// </summary>
    private void UploadResult(bool res)
    {
        Debug.Log("SC Upload: " + res);
        DataManager.DownloadGlobalData(GlobalTimerAllDataDelegate, GlobalTimerWeekDataDelegate, GlobalMovesAllDataDelegate, GlobalMovesWeekDataDelegate);
    }

    /// <summary>
    /// A null response is stored as an empty dictionary, so Update stops showing "Loading..." and
    /// MapGlobal reports that no scores are available; the other three delegates follow the same
    /// rule for their own dictionaries.
    /// </summary>
    private void GlobalMovesWeekDataDelegate(Dictionary<string, object> data)
    {
        if (data != null)
        {
            GlobalMovesWeekData = data;
        }
        else
        {
            GlobalMovesWeekData = new Dictionary<string, object>();
        }
    }

    private void GlobalMovesAllDataDelegate(Dictionary<string, object> data)
    {
        if (data != null)
        {
            GlobalMovesAllData = data;
        }
        else
        {
            GlobalMovesAllData = new Dictionary<string, object>();
        }
    }

    private void GlobalTimerAllDataDelegate(Dictionary<string, object> data)
    {
        if (data != null)
        {
            GlobalTimerAllData = data;
        }
        else
        {
            GlobalTimerAllData = new Dictionary<string, object>();
        }
    }

    private void GlobalTimerWeekDataDelegate(Dictionary<string, object> data)
    {
        if (data != null)
        {
            GlobalTimerWeekData = data;
        }
        else
        {
            GlobalTimerWeekData = new Dictionary<string, object>();
        }
    }

    /// <summary>
    /// The popup is shown first; the request and the in-progress flag only happen when Facebook is
    /// initialised and logged in.
    /// </summary>
    public void InviteFriends()
    {
        InvitationResultObject.SetActive(true);
        if(InvitationResultAnimator != null)
        {
            InvitationResultAnimator.SetBool("isHidden",false);
            InvitationResultText.text = "Sending Invitations...";
            InvitationResultDoneButton.interactable = false;
        }
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FacebookDelegate callback = this.InvitationSent;
            FB.AppRequest(
            "Hey! Come play 'Connect Me!', Its really an Addictive Game.",
            null,null,null,null,string.Empty,string.Empty,
            callback
            );
            invitationInProgress = true;
        }
    }

    /// <summary>
    /// Parses the response JSON: a non-empty "to" list counts as sent, a "cancelled" key counts as
    /// cancelled, and everything else, errors included, keeps the failure text. For example a "to"
    /// list with 3 entries gives "Invitation Successfully sent to 3 friends."
    /// </summary>
    void InvitationSent(FBResult result) 
    {
        Debug.Log(result.Text);
        bool sent = false;
        bool cancel = false;
        int size = 0;
        if(result.Error == null) {
           Dictionary<string,object> dict = (Dictionary<string,object>) MiniJSON.Json.Deserialize(result.Text);
           if(dict != null && dict.ContainsKey("to")){
               Debug.Log(dict["to"].GetType());
               List<object> list = (List<object>) dict["to"];
               if(list.Count > 0){
                   sent = true;
                   size = list.Count;
                }
            }
        else if(dict != null && dict.ContainsKey("cancelled"))
			{
					cancel = true;
			}
        }
        string text = "Failed to send invitations! Please try again later.";
        if(cancel) {
            text = "Invitations Cancelled";
        }else if(sent){
            text = "Invitation Successfully sent to " + size + " friends.";
        }
        if(InvitationResultAnimator != null)
        {
            InvitationResultText.text = text;
            InvitationResultDoneButton.interactable = true;
            InvitationResultDoneButton.onClick.AddListener(InvitationPopupDone);
        }
        else{
            // Without the popup there is no Done button to press, so the in-progress flag is
            // cleared at once.
            InvitationPopupDone();
        }

    }

    /// <summary>
    /// Clearing the flag lets Update make the back and invite buttons interactable again on the
    /// next frame.
    /// </summary>
    private void InvitationPopupDone()
    {
        invitationInProgress = false;
         if(InvitationResultAnimator != null)
        {
           InvitationResultAnimator.SetBool("isHidden",true);
        }
    }

    /// <summary>
    /// Expects a JSON object whose every value is a list of entries with "permission" and "status"
    /// strings; only entries with status "granted" count.
    /// </summary>
    bool VerifyPermissions(string text)
    {
        Dictionary<string,object> dict = (Dictionary<string,object>) MiniJSON.Json.Deserialize(text);
        List<string> grantedPermissions = new List<string>();
        foreach(string key in dict.Keys){
            List<object> list = (List<object>) dict[key];
            foreach(object data in list){
                Dictionary<string,object> JsonData = (Dictionary<string,object>) data;
                string permission = (string)JsonData["permission"];
                string status = (string)JsonData["status"];
                if(status == "granted"){
                    grantedPermissions.Add(permission);
                }
            }
        }

        bool publish = false;
        bool friends = false;
        bool profile = false;
        bool email = false;


        for(int i=0;i<grantedPermissions.Count;i++){
            if(grantedPermissions[i] == "public_profile"){
                profile = true;
            }else if(grantedPermissions[i] == "email"){
                email = true;
            }else if(grantedPermissions[i] == "publish_actions"){
                publish = true;
            }else if(grantedPermissions[i] == "user_friends"){
                friends = true;
            }
        }
        // email is recorded but not required. For example, with public_profile and user_friends
        // granted but not publish_actions, the result is false.
        if(publish && friends && profile){
            return true;
        }else{
            return false;
        }
    }

    /// <summary>
    /// Receives the "/me/permissions" response from SetInit or LoginCallback.
    /// </summary>
    private void OnLoggedIn(FBResult result)
    {
        facebookUpdateRequire = false;
        if (!loaded)
        {
            return;
        }
        logMessage.GetComponent<Text>().text = "Loading...";
        logMessage.SetActive(true);
        Debug.Log("Logged in. ID: " + FB.UserId + " With Permissions: " + result.Text);

        if (result.Error == null && VerifyPermissions(result.Text))
        {
            facebookUpdateRequire = true;
            // The device's rank 1 timer entry is read, and its third element, the score, is parsed
            // as an integer and uploaded; without such an entry nothing is uploaded but the scores
            // request still follows through Update.
            List<string> data = Helpers.GetScoreOf(1, Helpers.GameMode.TimeMode);
            ServerDataExchanger.isFb = false;
            if(data != null)
            {
                string time = data[2];
                ServerDataExchanger.UploadFacebook(int.Parse(time));
            }
        }
        else
        {
            FB.Logout();
            // LoginCallback only reads FB.IsLoggedIn, so passing null is not dereferenced; it
            // shows either the login prompt or a fresh permissions check.
            this.LoginCallback(null);
        }

    }

    /// <summary>
    /// Keeps the first word, capped at 10 characters or 9 for the player's own name before "(you)"
    /// is added. The space search starts at index 1. For example "Alexandria Smith" gives
    /// "Alexandria", or "Alexandri(you)" for the player; null or one-character names come back
    /// unchanged.
    /// </summary>
    private string SetName(string name,bool self)
    {
        int index = 1;
        if (name == null || name.Length < 2)
        {
            return name;
        }
        for (; index < name.Length; index++)
        {
            if (name[index] == ' ')
            {
                break;
            }
        }
        int len = 10;
        if (self)
        {
            len = 9;
        }
        if (index>len)
        {
            index = len;
        }
        name = name.Substring(0, index);
        if (self)
        {
            name += "(you)";
        }
        return name;
    }

    /// <summary>
    /// Handles the app scores response: each top-level list holds entries with user.id, user.name
    /// and score, and the rank shown is the entry's position in the response, counting from 1.
    /// </summary>
    private void APICallback(FBResult result)
    {

        if (!loaded)
        {
            return;
        }
        Debug.Log(result.Text);
        if (result.Error != null)
        {
            logMessage.GetComponent<Text>().text = "Unable to Load scores...";
            logMessage.SetActive(true);
            return;
        }
        Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(result.Text);
        int count = 1;
        bool hasData = false;
        bool showedSelfRow = false;

        foreach (string key in dict.Keys)
        {
            List<object> data = dict[key] as List<object>;
            if (data == null)
            {
                continue;
            }
            foreach (object row in data)
            {

                // After 11 entries the loop stops only once the player has been seen; until then
                // later entries keep coming and rankPos is clamped to 10 below, so they overwrite
                // the last row. For example, if the player is 15th, entries 11 to 15 all land in
                // row 10, which ends up holding rank 15 and the player.
                if (count > 11 && showedSelfRow)
                {
                    break;
                }
                hasData = true;
                Dictionary<string, object> JsonData = (Dictionary<string, object>)row;
                Dictionary<string, object> userData = (Dictionary<string, object>)JsonData["user"];
                string id = (string)userData["id"];
                string name = (string)userData["name"];
                Debug.Log(JsonData["score"].ToString());
                string time = JsonData["score"].ToString();
                string crtRank = "" + count;
                bool self = false;
                if (id == FB.UserId)
                {
                    self = true;
                    showedSelfRow = true;
                }
                name = SetName(name, self);

                int rankPos = count - 1;
                if (rankPos > 10)
                {
                    rankPos = 10;
                }

                foreach (Transform x in ranksRows[rankPos].transform)
                {
                    Text txt = x.GetComponent<Text>();
                    if (txt.name == "Rank")
                    {
                        txt.text = crtRank;
                    }
                    else if (txt.name == "Name")
                    {
                        txt.text = name;
                    }
                    else
                    {
                        txt.text = time;
                    }
                }
                count++;
            }
        }
        // count is now the number of entries written, so rows from that index on are blanked; for
        // example 4 entries leave rows 4 and up showing "--", and an empty response blanks every
        // row.
        count--;
        for (; count < ranksRows.Count; count++)
        {
            foreach (Transform x in ranksRows[count].transform)
            {
                Text txt = x.GetComponent<Text>();
                if (txt.name == "Rank")
                {
                    txt.text = "--";
                }
                else if (txt.name == "Name")
                {
                    txt.text = "--";
                }
                else
                {
                    txt.text = "--";
                }
            }
        }

        // When the player was not among the entries, their own score is fetched into the last row,
        // and that callback shows the rows and hides the message instead.
        if (!showedSelfRow && hasData)
        {
            //self
            FB.API("/me/scores", HttpMethod.GET, this.APICallbackUserScore);
            return;
        }
        // Rows are shown only when at least one entry was read.
        count = 0;
        for (; count < ranksRows.Count; count++)
        {
            ranksRows[count].SetActive(hasData);
        }
        logMessage.SetActive(false);

    }

    /// <summary>
    /// Takes the name and score of the last entry found across the response's lists and writes them
    /// into the last row with "N/A" as the rank; on an error the rows are still shown as
    /// APICallback left them.
    /// </summary>
    private void APICallbackUserScore(FBResult result)
    {
        if (!loaded)
        {
            return;
        }
        if (result.Error == null)
        {
            Debug.Log(result.Text);
            Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(result.Text);
            string crtTime = null;
            string name = null;
            foreach (string key in dict.Keys)
            {
                List<object> data = dict[key] as List<object>;
                if (data == null)
                {
                    continue;
                }
                foreach (object row in data)
                {
                    Dictionary<string, object> JsonData = (Dictionary<string, object>)row;
                    Dictionary<string, object> userData = (Dictionary<string, object>)JsonData["user"];
                    name = (string)userData["name"];
                    crtTime = JsonData["score"].ToString();
                }
            }
            name = SetName(name, true);
            foreach (Transform x in ranksRows[ranksRows.Count - 1].transform)
            {
                Text txt = x.GetComponent<Text>();
                if (txt.name == "Rank")
                {
                    txt.text = "N/A";
                }
                else if (txt.name == "Name")
                {
                    txt.text = name;
                }
                else
                {
                    txt.text = crtTime;
                }
            }
        }
        for (int i = 0; i < ranksRows.Count; i++)
        {
            ranksRows[i].SetActive(true);
        }
        logMessage.SetActive(false);
    }

    /// <summary>
    /// Runs as the FB.Init callback or directly from Start when Facebook is already initialised.
    /// </summary>
    private void SetInit()
    {
        if (!loaded)
        {
            return;
        }
        if (logMessage != null)
        {
            logMessage.GetComponent<Text>().text = "Loading...";
            logMessage.SetActive(true);
        }
        Debug.Log("SetInit");
        // Re-enables this component so its Update keeps running.
        enabled = true;

        if (FB.IsLoggedIn)
        {
            Debug.Log("Already logged in");
            FB.API("/me/permissions", HttpMethod.GET, this.OnLoggedIn);
        }
        else
        {
            LoginToFBMenu();
        }

    }

    /// <summary>
    /// The login listener is added each time this runs, after any earlier one is removed, so one
    /// tap starts one login.
    /// </summary>
    private void LoginToFBMenu()
    {
        if (!loaded)
        {
            return;
        }
        logMessage.GetComponent<Text>().text = "You are Not Connected with facebook.";
        logMessage.SetActive(true);
        fbLogButton.SetActive(true);
        fbLogButton.GetComponent<Button>().onClick.RemoveListener(LoginToFB);
        fbLogButton.GetComponent<Button>().onClick.AddListener(LoginToFB);
    }

    /// <summary>
    /// The button is hidden so a second tap cannot start another login while this one is pending.
    /// </summary>
    private void LoginToFB()
    {
        if (!loaded)
        {
            return;
        }
        logMessage.GetComponent<Text>().text = "Loading";
        logMessage.SetActive(true);
        fbLogButton.SetActive(false);
        FB.Login("email, user_friends publish_actions", this.LoginCallback);
    }

    private void LoginCallback(FBResult result)
    {
        if (!loaded)
        {
            return;
        }
        // A successful login goes through the same permissions check as an existing session;
        // otherwise the button is armed again, using the same remove-then-add as LoginToFBMenu.
        if (FB.IsLoggedIn)
        {
            logMessage.GetComponent<Text>().text = "Loading...";
            logMessage.SetActive(true);
            fbLogButton.SetActive(false);
            FB.API("/me/permissions", HttpMethod.GET, this.OnLoggedIn);
        }
        else
        {
            logMessage.GetComponent<Text>().text = "Failed to connect with facebook.\nYou need to login to facebook and confirm all permissions to get connected";
            logMessage.SetActive(true);
            fbLogButton.SetActive(true);
            fbLogButton.GetComponent<Button>().onClick.RemoveListener(LoginToFB);
            fbLogButton.GetComponent<Button>().onClick.AddListener(LoginToFB);
        }
    }

    /// <summary>
    /// Freezes game time while Facebook's own interface covers the game and restores normal speed
    /// when it returns.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        Debug.Log("OnHideUnity");
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    public void GoToHome()
    {
        // loaded is cleared before the scene change so Facebook callbacks that arrive afterwards
        // return early.
        loaded = false;
        Application.LoadLevel("MainMenu");
    }

    /// <summary>
    /// On first use for a mode, reads device ranks 1 to 11 until the first missing one; for example
    /// 3 saved scores give a list of 3 and MapLocal blanks the other rows. Each entry is read as
    /// rank, name and score.
    /// </summary>
    private void UpdateLocal()
    {
        List<List<string>> data;
        Helpers.GameMode crtMode = Helpers.GameMode.TimeMode;
        if (currentMode == "timer")
        {
            data = LocalTimer;
        }
        else
        {
            data = LocalMoves;
            crtMode = Helpers.GameMode.MovesMode;
        }

        if (data == null)
        {
            data = new List<List<string>>();
            for (int i = 0; i < 11; i++)
            {
                List<string> crt = Helpers.GetScoreOf(i + 1, crtMode);
                if (crt != null)
                {
                    data.Add(crt);
                }
                else
                {
                    break;
                }
            }
        }
        if (currentMode == "timer")
        {
            LocalTimer = data;
        }
        else
        {
            LocalMoves = data;
        }
        MapLocal(data);
    }

    /// <summary>
    /// Called every frame by Update while a global dictionary is loaded, so the rows are rebuilt
    /// each frame. Each value holds "rank", "name", "id" and "score" strings; the rank comes from
    /// the data, and rows follow the dictionary's enumeration order.
    /// </summary>
    private void MapGlobal(Dictionary<string, object> data)
    {
        logMessage.GetComponent<Text>().text = "Loading...";
        logMessage.SetActive(true);
        bool hasData = false;
        for (int i = 0; i < ranksRows.Count; i++)
        {
            ranksRows[i].SetActive(hasData);
        }
        int count = 0;
        // The player is recognised by comparing the parsed "id" with the saved user id, or with -1
        // when none is stored.
        int currentUserId = PlayerPrefs.HasKey("user_id_key") ? PlayerPrefs.GetInt("user_id_key") : -1;
        bool showedSelfRow = false;

        foreach (string key in data.Keys)
        {
            // Once the rows run out and the player has not been seen, count is stepped back, so
            // each further entry overwrites the last row until the player's entry lands there. For
            // example, with 11 rows, entries 1 to 11 fill rows 0 to 10, and entries from the 12th
            // on all rewrite row 10.
            if (count >= ranksRows.Count)
            {
                if (showedSelfRow)
                {
                    break;
                }
                count--;
            }
            hasData = true;
            Dictionary<string, object> JsonData = (Dictionary<string, object>)data[key];
            List<string> items = new List<string>(3);
            items.Add((string)JsonData["rank"]);
            string name = (string)JsonData["name"];
            bool self = false;
            if (int.Parse((string)JsonData["id"]) == currentUserId)
            {
                self = true;
                showedSelfRow = true;
            }
            name = SetName(name, self);
            items.Add(name);
            items.Add((string)JsonData["score"]);
            foreach (Transform x in ranksRows[count].transform)
            {
                Text txt = x.GetComponent<Text>();
                if (txt.name == "Rank")
                {
                    txt.text = items[0];
                }
                else if (txt.name == "Name")
                {
                    txt.text = items[1];
                }
                else
                {
                    txt.text = items[2];
                }
            }
            count++;
        }
        // Rows left over after the data run out show "--" in every field.
        for (; count < ranksRows.Count; count++)
        {
            foreach (Transform x in ranksRows[count].transform)
            {
                Text txt = x.GetComponent<Text>();
                txt.text = "--";
            }
        }
        count = 0;
        for (; count < ranksRows.Count; count++)
        {
            ranksRows[count].SetActive(hasData);
        }
        // With no entries the rows stay hidden and the message remains visible with this text
        // instead of "Loading...".
        if (!hasData)
        {
            logMessage.GetComponent<Text>().text = "No Scores Available in this section...Please Check Your Internet Connection and try again.\nIf Problem Continues report us a bug by clicking Mail icon at Home Screen ";
        }
        else
        {
            logMessage.SetActive(false);
        }
    }

    /// <summary>
    /// An empty list shows only the message; otherwise every row is filled, missing ranks become
    /// "--", and names are shortened as for other players.
    /// </summary>
    private void MapLocal(List<List<string>> data)
    {
        bool hasData = false;
        if (data.Count < 1)
        {
            hasData = false;
            logMessage.SetActive(true);
            logMessage.GetComponent<Text>().text = "No Scores Available in this section.";
        }
        else
        {
            hasData = true;
            for (int i = 0; i < ranksRows.Count; i++)
            {
                List<string> crt = null;
                if (data.Count > i)
                {
                    crt = data[i];
                }
                if (crt == null)
                {
                    crt = new List<string>();
                    crt.Add("--");
                    crt.Add("--");
                    crt.Add("--");
                }
                foreach (Transform x in ranksRows[i].transform)
                {
                    Text txt = x.GetComponent<Text>();
                    if (txt.name == "Rank")
                    {
                        txt.text = crt[0];
                    }
                    else if (txt.name == "Name")
                    {
                        txt.text = SetName(crt[1], false);
                    }
                    else
                    {
                        txt.text = crt[2];
                    }
                }
            }
        }
        for (int i = 0; i < ranksRows.Count; i++)
        {
            ranksRows[i].SetActive(hasData);
        }
        logMessage.SetActive(!hasData);
    }

    private void DeactivateRows()
    {
        for (int i = 0; i < ranksRows.Count; i++)
        {
            ranksRows[i].SetActive(false);
        }
    }

    /// <summary>
    /// Button states are refreshed every frame from invitationInProgress; the invite button is
    /// touched only while logged in, so before login it keeps the state set by Start.
    /// </summary>
    void Update()
    {
        if(fbBackButton != null && fbBackButton.activeSelf)
        {
            fbBackButton.GetComponent<Button>().interactable = !invitationInProgress;
        }
         if(otherBackButton != null && otherBackButton.activeSelf)
        {
            otherBackButton.GetComponent<Button>().interactable = !invitationInProgress;
        }
        if (FB.IsLoggedIn && invitationButton != null && invitationButton.activeSelf)
        {
            invitationButton.GetComponent<Button>().interactable = !invitationInProgress;
        }

        if (Input.GetKey(KeyCode.Escape))
        {
            clickSound.click();
            GoToHome();
        }
        // The global view picks its dictionary from currentMode and audience, and shows
        // "Loading..." with hidden rows until that dictionary has arrived.
        if (source == "global")
        {
            if (currentMode == "timer")
            {
                if (audience == "all")
                {
                    if (GlobalTimerAllData != null)
                    {
                        MapGlobal(GlobalTimerAllData);
                    }
                    else
                    {
                        DeactivateRows();
                        logMessage.GetComponent<Text>().text = "Loading...";
                        logMessage.SetActive(true);
                    }
                }
                else
                {
                    if (GlobalTimerWeekData != null)
                    {
                        MapGlobal(GlobalTimerWeekData);
                    }
                    else
                    {
                        DeactivateRows();
                        logMessage.GetComponent<Text>().text = "Loading...";
                        logMessage.SetActive(true);
                    }
                }
            }
            else if (currentMode == "moves")
            {
                if (audience == "all")
                {
                    if (GlobalMovesAllData != null)
                    {
                        MapGlobal(GlobalMovesAllData);
                    }
                    else
                    {
                        DeactivateRows();
                        logMessage.GetComponent<Text>().text = "Loading...";
                        logMessage.SetActive(true);
                    }
                }
                else
                {
                    if (GlobalMovesWeekData != null)
                    {
                        MapGlobal(GlobalMovesWeekData);
                    }
                    else
                    {
                        DeactivateRows();
                        logMessage.GetComponent<Text>().text = "Loading...";
                        logMessage.SetActive(true);
                    }
                }
            }
        }
        // Sends the Facebook scores request once after a verified login, and makes the invite
        // button usable at that point.
        if (facebookUpdateRequire && !ServerDataExchanger.isFb)
        {
            facebookUpdateRequire = false;
            invitationButton.GetComponent<Button>().interactable = true;
            FB.API("/YOUR_FACEBOOK_APP_ID/scores?fields=score", HttpMethod.GET, this.APICallback);
        }
    }



    /// <summary>
    /// Left toggle on means timer; only the device view redraws here, while the global view picks
    /// up the new mode in the next Update.
    /// </summary>
    public void Row1Update()
    {
        if (row1Left.GetComponent<Toggle>().isOn)
        {
            currentMode = "timer";
        }
        else
        {
            currentMode = "moves";
        }
        if (source == "local")
        {
            UpdateLocal();
        }
    }

    /// <summary>
    /// Left toggle on means "week", anything else "all"; Update reads the new value on the next
    /// frame for the global view.
    /// </summary>
    public void Row2Update()
    {
        audience = "all";
        if (row2Left.GetComponent<Toggle>().isOn)
        {
            audience = "week";
        }
    }
}
