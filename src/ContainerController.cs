/*
 * Runs one round of a 6 by 6 tile-linking game. Start reads stored settings and either opens the
 * tutorial or calls SetGame, which resets the counters and has ResizeGrid build and fill the grid.
 * Each frame, Update counts down, refreshes the labels and background tint, and routes presses to
 * TouchDown and releases to TouchUp. TouchDown grows a chain of adjacent same-type tiles, or a
 * closed loop that adds every tile of that type. TouchUp scores, destroys, refills and re-checks
 * the grid. Grid moves only change cells and queue AnimationObject entries, and FixedUpdate then
 * slides each tile to its cell.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook;
/// <summary>
/// The grid is indexed grid[row][column] with row 0 at the bottom; Position.x holds the row and
/// Position.y the column throughout.
/// </summary>
public class ContainerController : MonoBehaviour
{
    // Animation
    const float MINIMUM_DISTANCE = 0.01f;

    public GameObject backgroundSprite;

    public Animator pauseMenuAnimator;
    public GameObject pauseMenu;
    public Animator restartConfirmationAnimator;
    public GameObject restartConfirmation;
    public Animator exitConfirmationAnimator;
    public GameObject exitConfirmation;
    public Text scoreText;
    public Text modeText;
    public Image pauseImage;
    public GameObject scoresButton;
    public GameObject modeButton;
    public GameObject shareButton;
    public GameObject pauseButton;
    public Animator gameOverAnimator;
    public GameObject gameOverPanel;
    public GameObject newHighScorelabel;
    public Text gameOverScoreLabel;
    public Text gameOverNameLabel;



    public GameObject noMoreMovesMaskObject;
    public GameObject noMoreMovesLabel;
    public GameObject selectedPowerObject;

    /// <summary>
    /// pause also stays true after gameOverMenu, which is what stops Update from reaching the
    /// game-over branch a second time.
    /// </summary>
    private bool pause = false;
    /// <summary>
    /// gameOverInProgress marks that the counter ran out; gameOver is set only once the press is
    /// released and no tile animation remains.
    /// </summary>
    private bool gameOverInProgress = false;
    private bool gameOver = false;

    /// <summary>
    /// Grid size in world units, centred on the origin; set by ResizeGrid and used by the
    /// cell/position conversions and the touch bounds test.
    /// </summary>
    private float width;
    private float height;
    private float boxWidth;
    private float boxHeight;

    /// <summary>
    /// Six rows of six cells; a null cell is a hole waiting for RefillDestroyedObjectsInCol.
    /// </summary>
    private List<List<GameObject>> grid;
    /// <summary>
    /// The drawn chain in order of selection; when it is closed, its first cell also appears as its
    /// last entry.
    /// </summary>
    private List<Position> selectedObjects;
    /// <summary>
    /// Non-null only while the chain is a closed loop: every other cell of the same type, which
    /// TouchUp destroys as a bonus.
    /// </summary>
    private List<Position> extraObjects;

    public NewObjectGenerator newObjectGenerator;
    private bool isPressed = false;

    /// <summary>
    /// Pending slides, keyed by destination cell; while any remain, Update ignores new presses and
    /// releases.
    /// </summary>
    private List<AnimationObject> objectsToBeAnimate;

    //Line assets for line drawing
    private List<LineRenderer> lines;
    /// <summary>
    /// Parallel to lines: each entry owns the GameObject of the segment at the same index, and
    /// vertices holds one more point than there are segments.
    /// </summary>
    private List<GameObject> linesObjs;
    private List<Vector3> vertices;
    private Color currentColor = Color.white;
    public Material lineMaterial;

    //Responsive Related Things
    private Vector2 screenSize;
    /// <summary>
    /// True while ResizeGrid rebuilds the grid, so ValidateGrid does not raise the no-more-moves
    /// notice for the first fill and Update skips gameplay.
    /// </summary>
    private bool resizing = false;

    /// <summary>
    /// Static so the chosen mode carries across scene loads.
    /// </summary>
    public static Helpers.GameMode type;
    private float time;
    private int moves;
    private int scores;

    // Infobar strings
    private string modeString;
    private string scoreString;

    /// <summary>
    /// swappingTime is when the no-more-moves reshuffle began; swapping keeps input blocked and the
    /// notice up; validated records that ValidateGrid has found a playable pair.
    /// </summary>
    private float swappingTime = 0;
    private bool swapping = false;
    private bool validated = false;
    /// <summary>
    /// Fraction of screen height used for the power bar, recomputed by ResizeGrid from the grid
    /// height.
    /// </summary>
    private float powerObjectHeight = 0.94f;

    private string quality;

    ClickSound clickSound;

    public GameObject objectSelectAudio;
    public GameObject objectBoxSelectAudio;
    public GameObject objectDestroyAudio;
    public GameObject gameOverAudio;

    public List<Button> allButtons;


    public TutorialManager tutorials;
    public GameObject tutorialPnael;
    public GameObject SkipTutorialButton;

    public Text EndTutorialText;

    /// <summary>
    /// Static so it can be set before this scene loads; when true, the tutorial runs and ending it
    /// returns to the main menu instead of starting a game.
    /// </summary>
    public static bool isOnlyTutorial;

    bool isTutorial = false;

    bool isMuted;
    bool isTouchDevice;

    void Start()
    {

        if (isOnlyTutorial) {
            Destroy (SkipTutorialButton);
            EndTutorialText.text = "Ok, Thanks";
        }

        // Only Android and iOS players read touch input; every other platform reads the mouse.
        isTouchDevice = false;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            isTouchDevice = true;
        }
        Debug.Log ("Touch Device: " + isTouchDevice);

        isMuted = false;
        if (PlayerPrefs.HasKey ("mute") && PlayerPrefs.GetInt ("mute") == 1) {
            isMuted = true;
        }
        GameObject soundObject = GameObject.Find ("click_sound");

        if (soundObject != null) {
            clickSound = soundObject.GetComponent<ClickSound> ();

            if (clickSound != null) {
                // Every button in allButtons plays the shared click sound, provided an object
                // named click_sound with a ClickSound component exists.
                foreach (Button button in	allButtons) {
                    button.onClick.AddListener (clickSound.click);
                }
            }
        }


        AdMobBannerController.BannerViewLoad ();
        AdMobBannerController.bannerView.Show ();

        // The share button stays hidden until gameOverMenu; without a logged-in Facebook session
        // it is removed, and later code checks it for null.
        shareButton.SetActive (false);
        if (!FB.IsInitialized || !FB.IsLoggedIn) {
            Destroy (shareButton);
        }

        // Quality defaults to the first entry of Helpers.GraphicsQuality, which is also stored
        // when no preference exists yet.
        quality = Helpers.GraphicsQuality () [0];
        if (PlayerPrefs.HasKey ("graphics_quality")) {
            quality = PlayerPrefs.GetString ("graphics_quality");
        } else {
            PlayerPrefs.SetString ("graphics_quality", Helpers.GraphicsQuality () [0]);
        }

        // Visible world size of the orthographic camera: orthographicSize 5 and aspect 0.5625 give
        // 10 by 5.625 units.
        screenSize.y = Camera.main.orthographicSize * 2f;
        screenSize.x = screenSize.y * Camera.main.aspect;

        // The first quality entry gets white HUD text and icon; any other gets black.
        if (quality == Helpers.GraphicsQuality () [0]) {
            modeText.color = new Color (1, 1, 1);
            scoreText.color = new Color (1, 1, 1);
            pauseImage.color = new Color (1, 1, 1);
        } else {
            modeText.color = new Color (0, 0, 0);
            scoreText.color = new Color (0, 0, 0);
            pauseImage.color = new Color (0, 0, 0);
        }


        // A missing tutorial key means the tutorial has never been finished, so it runs;
        // EndTutorial stores 0 so later starts skip it.
        isTutorial = PlayerPrefs.HasKey ("gamePlayTutorialKey") ? PlayerPrefs.GetInt ("gamePlayTutorialKey") == 1 : true;
        isTutorial = isTutorial || isOnlyTutorial;
        if (isTutorial) {
            SetupTutorial ();
        } else {
            SetGame ();
        }

    }

    /// <summary>
    /// Hides the HUD buttons and makes this grid sprite fully transparent while TutorialManager
    /// shows its welcome view; Update returns early while isTutorial is set.
    /// </summary>
    void SetupTutorial ()
    {
        modeButton.SetActive (false);
        pauseButton.SetActive (false);
        scoresButton.SetActive (false);

        backgroundSprite.GetComponent<SpriteRenderer> ().color = new Color (0.1f, 1, 1, 1.0f);
        GetComponent<SpriteRenderer> ().color = new Color (0, 0, 0, 0);


        tutorials.WelcomeView ();

    }

    /// <summary>
    /// Passes the mode and the list to show to ScoreBoardController through its static fields, then
    /// loads that scene. The Facebook list is chosen for a logged-in timer game, the local list
    /// when this game set a new high score, and the global list otherwise.
    /// </summary>
    public void ScoreBoard ()
    {
        if (type == Helpers.GameMode.MovesMode) {
            ScoreBoardController.mode = "moves";
        } else {
            ScoreBoardController.mode = "timer";
        }

        if (FB.IsInitialized && FB.IsLoggedIn && type == Helpers.GameMode.TimeMode) {
            ScoreBoardController.source = "facebook";
        } else if (newHighScorelabel.activeSelf) {
            ScoreBoardController.source = "local";
        } else {
            ScoreBoardController.source = "global";
        }
        Application.LoadLevel ("ScoreBoardScene");
    }

    public void EndTutorial ()
    {

        // End tutorial
        PlayerPrefs.SetInt ("gamePlayTutorialKey", 0);

        // With isOnlyTutorial the scene returns to the menu; otherwise play starts at once.
        if (isOnlyTutorial) {
            Application.LoadLevel ("MainMenu");
        } else {
            SetGame ();
        }

    }

    /// <summary>
    /// Resets every per-game value and rebuilds the grid; used for the first game, after the
    /// tutorial and by the restart confirmation.
    /// </summary>
    public void SetGame ()
    {


        if (tutorialPnael != null) {
            tutorialPnael.SetActive (false);
            Destroy (tutorialPnael);
        }

        // Getting back to game
        GetComponent<SpriteRenderer> ().color = new Color (0, 0, 0, 220);

        isTutorial = false;

        if (gameOverAnimator != null) {
            gameOverAnimator.SetBool ("isHidden", true);
        }
        scoresButton.SetActive (true);
        modeButton.SetActive (true);
        pauseButton.SetActive (true);
        newHighScorelabel.SetActive (false);
        noMoreMovesLabel.SetActive (false);

        if (pauseMenuAnimator != null) {
            pauseMenuAnimator.SetBool ("isHidden", true);
        }
        if (restartConfirmationAnimator != null) {
            restartConfirmationAnimator.SetBool ("isHidden", true);
        }
        if (exitConfirmationAnimator != null) {
            exitConfirmationAnimator.SetBool ("isHidden", true);
        }

        // Timer mode starts at 60 seconds and moves mode at 40 moves, with the other counter at 0,
        // so Update's game-over test depends only on the active one.
        time = 0;
        moves = 0;
        if (type == Helpers.GameMode.TimeMode) {
            time = 60f;
        } else {
            moves = 40;
        }
        pause = false;
        gameOverInProgress = false;
        gameOver = false;
        lines = null;
        vertices = null;
        scores = 0;
        isPressed = false;
        objectsToBeAnimate = new List<AnimationObject> ();
        swapping = false;
        noMoreMovesMaskObject.SetActive (false);

        ResizeGrid ();

        // The power bar starts with zero width, so no bar shows before a chain is drawn.
        selectedPowerObject.transform.position = new Vector3 (-1 * (screenSize.x / 2), screenSize.y * powerObjectHeight / 2, 0);
        Helpers.ResizeGameObjectTo (selectedPowerObject, 0, powerObjectHeight);
    }

    /// <summary>
    /// Destroys all 36 tile objects; the lists themselves are not emptied, so ResizeGrid replaces
    /// them right after.
    /// </summary>
    private void ClearGrid ()
    {
        if (grid != null) {
            for (int i = 0; i < 6; i++) {
                for (int j = 0; j < 6; j++) {
                    Destroy (grid [i] [j]);
                }
            }
        }
    }

    /// <summary>
    /// Fits a square grid: in portrait its height is 73% of screen height, capped so its width
    /// stays within 95% of screen width; landscape swaps the two ratios. For a 10 by 5.625 screen,
    /// height 7.3 gives width 7.3, whose 1.30 share of the width exceeds 0.95, so width becomes
    /// 5.344, each box 0.891 and height 5.344.
    /// </summary>
    private void ResizeGrid ()
    {
        resizing = true;
        float scoreAreaRatio = 0.73f;
        float gridSizeRatio = 0.95f;
        if (screenSize.x > screenSize.y) {
            scoreAreaRatio = gridSizeRatio;
            gridSizeRatio = 0.73f;
        }
        if (grid != null) {
            ClearGrid ();
        }
        grid = null;
        grid = new List<List<GameObject>> ();
        height = screenSize.y * scoreAreaRatio;
        float targetBoxSize = height / 6;
        width = targetBoxSize * 6;
        if (width / screenSize.x > gridSizeRatio) {
            width = screenSize.x * gridSizeRatio;
            targetBoxSize = width / 6;
            height = targetBoxSize * 6;
        }
        Helpers.ResizeGameObjectTo (gameObject, width, height);
        // The bar height follows the grid: 5.344 / 10 + 0.08 gives 0.614 in the example above.
        powerObjectHeight = height / screenSize.y;
        powerObjectHeight += 0.08f; // A supportive fraction,
        
        Debug.Log ("Width: " + width);
        boxWidth = width / 6;
        boxHeight = height / 6;
        // Every cell starts null, so each column refill below spawns six tiles above the grid and
        // drops them into rows 0 to 5.
        for (int i = 0; i < 6; i++) {
            grid.Add (new List<GameObject> ());
            for (int j = 0; j < 6; j++) {
                grid [i].Add (null);
            }
        }
        for (int i = 0; i < 6; i++) {
            RefillDestroyedObjectsInCol (i);
        }
        // Runs while resizing is true, so an unplayable first fill is reshuffled without showing
        // the no-more-moves notice.
        ValidateGrid ();

        resizing = false;
    }

    /// <summary>
    /// Flips pause and animates the pause menu in or out; unpausing also hides both confirmations
    /// so none stays over the board.
    /// </summary>
    public void TogglePauseGame ()
    {
        pauseMenu.SetActive (true);

        pause = !pause;
        pauseMenu.SetActive (true);
        pauseMenuAnimator.SetBool ("isHidden", !pause);
        if (!pause) {
            restartConfirmationAnimator.SetBool ("isHidden", true);
            exitConfirmationAnimator.SetBool ("isHidden", true);
        }
    }

    /// <summary>
    /// Works only while paused. Each call toggles the restart dialog. Action 0 confirms: it
    /// unpauses, which closes the dialogs, and starts a new game through SetGame. Any other action
    /// only shows or hides the dialog.
    /// </summary>
    public void RestartConfirmationMessage (int action)
    {
        if (!pause) {
            return;
        }
        restartConfirmation.SetActive (true);
        bool isHidden = restartConfirmationAnimator.GetBool ("isHidden");
        restartConfirmationAnimator.SetBool ("isHidden", !isHidden);
        if (action == 0) {
            TogglePauseGame ();
            SetGame ();
        }
    }

    /// <summary>
    /// Same toggle as the restart dialog; action 0 leaves to the main menu through GameOver.
    /// </summary>
    public void ExitConfirmationMessage (int action)
    {
        if (!pause) {
            return;
        }
        exitConfirmation.SetActive (true);
        bool isHidden = exitConfirmationAnimator.GetBool ("isHidden");
        exitConfirmationAnimator.SetBool ("isHidden", !isHidden);
        if (action == 0) {
            GameOver ();
        }   
    }

    /// <summary>
    /// Shows the end panel and records the score. Update calls it only once, because setting pause
    /// here makes later frames return before the gameOver test.
    /// </summary>
    public void gameOverMenu ()
    {
        if (!isMuted) {
            gameOverAudio.audio.Play ();
        }

        scoresButton.SetActive (false);
        modeButton.SetActive (false);
        pauseButton.SetActive (false);
        pause = true;
        gameOverPanel.SetActive (true);
        if (shareButton != null) shareButton.SetActive (true);
        gameOverAnimator.SetBool ("isHidden", false);
        gameOverScoreLabel.text = "" + scores;
        // A missing or an empty stored name both show as Guest.
        string userName = PlayerPrefs.HasKey ("username") ? PlayerPrefs.GetString ("username") : "Guest";
        if (userName.Length == 0) {
            userName = "Guest";
        }
        gameOverNameLabel.text = userName;
        // The result turns on the new-high-score label, which ScoreBoard later reads to choose the
        // local list.
        bool isNewHighScores = Helpers.UpdateScoresWith (scores, type);
        if (isNewHighScores) {
            newHighScorelabel.SetActive (true);
        }

        Helpers.PrintScoreTables ();
        string mode = "Timer";
        if (type == Helpers.GameMode.MovesMode) {
            mode = "Moves";
        } 
        string quality = "Low";
        // The first quality entry is reported as High, any other as Low.
        if (this.quality == Helpers.GraphicsQuality () [0]) {
            quality = "High";
        }

        int userId = -1;
        if (PlayerPrefs.HasKey ("user_id_key")) {
            userId = PlayerPrefs.GetInt ("user_id_key");
        }
        if (isNewHighScores) {
            // A new high score is also saved with a pending flag, as user id, name, score, quality
            // and mode under a separate key per mode, apart from the upload attempt below.
            string[] serverData = { (userId + ""), userName, ("" + scores), quality, mode };
    
            PlayerPrefs.SetInt ("updateHighScoreRequire", 1);
            if (type == Helpers.GameMode.TimeMode) {
                PlayerPrefsX.SetStringArray ("updateHighScoreTimerData", serverData);
            } else {
                PlayerPrefsX.SetStringArray ("updateHighScoreMovesData", serverData);
            }
                
        }
        // The upload runs only when a DataManager object with a GlobalDataManager exists in the
        // scene; UploadResult just logs the outcome.
        GameObject serverConnector = GameObject.Find ("DataManager");
        if (serverConnector != null) {
            GlobalDataManager manager = serverConnector.GetComponent<GlobalDataManager> ();
            if (manager != null) {
                manager.UploadData (userId, userName, scores, quality, mode, UploadResult);
            }
        }

        // The Facebook score upload is made only for timer games with a logged-in session.
        if (type == Helpers.GameMode.TimeMode && FB.IsInitialized && FB.IsLoggedIn) {
            ServerDataExchanger.UploadFacebook (scores);
        }
    }

    void UploadResult (bool result) {
        Debug.Log ("Upload Result " + result);
    }

    /// <summary>
    /// Posts a feed story with the score and mode only when Facebook is initialised and logged in.
    /// It then opens the score board without waiting for the post; ScoreShareCallBack only logs the
    /// result.
    /// </summary>
    public void ShareScore ()
    {
        if (FB.IsInitialized && FB.IsLoggedIn) {
            string mode = "Timer Mode";
            if (type == Helpers.GameMode.MovesMode) {
                mode = "Moves Mode";
            } 
            FacebookDelegate whenFinishedPosting = ScoreShareCallBack;
            FB.Feed (
                toId: "",
                link: "http://studio.example/#connect_me",
                linkName: "Connect Me!",
                linkCaption: "",
                linkDescription: "I Just did " + scores + " in " + mode + ".\nCan you do better?",
                picture: "",
                mediaSource: "",
                actionName: "",
                actionLink: "",
                reference: "",
                callback: whenFinishedPosting
            );
            if (type == Helpers.GameMode.TimeMode) {
                newHighScorelabel.SetActive (false);
            }


            ScoreBoard ();
        }
    }

    private void ScoreShareCallBack (FBResult result)
    {
        if (result.Error == null) {
            Debug.Log (result.Text);
        } else {
            Debug.Log (result.Error);
        }
    }

    /// <summary>
    /// Leaves the game by loading the main menu scene; end-of-game scoring happens in gameOverMenu.
    /// </summary>
    public void GameOver ()
    { 
        Application.LoadLevel ("MainMenu");
    }

    /// <summary>
    /// Handles Escape, the Android back key. In the tutorial it leaves. While playing, it pauses
    /// and opens the exit dialog. While paused, it leaves from a visible game-over panel, closes
    /// whichever dialog is open, or else opens the exit dialog.
    /// </summary>
    void BackButtonPressed ()
    {
        if (clickSound != null) {
            clickSound.click ();
        }
        if (isTutorial) {
            GameOver ();
        }

        if (!pause) {
            TogglePauseGame ();
            ExitConfirmationMessage (1);
        } else if (gameOverPanel.activeSelf && !gameOverAnimator.GetBool ("isHidden")) {
            GameOver ();
        } else if (exitConfirmation.activeSelf && !exitConfirmationAnimator.GetBool ("isHidden")) {
            ExitConfirmationMessage (1);
        } else if (restartConfirmation.activeSelf && !restartConfirmationAnimator.GetBool ("isHidden")) {
            RestartConfirmationMessage (1);
        } else {
            ExitConfirmationMessage (1);
        }
    }

// Update is called once per frame
    void Update ()
    {
        // Escape is handled before everything else, so the back key works during the tutorial,
        // pause and reshuffles.
        if (Input.GetKeyDown (KeyCode.Escape)) {
            BackButtonPressed ();
            return;
        }

        if (isTutorial) {
            return;
        }

        // While a reshuffle is flagged, the notice and mask stay up and the menu buttons are
        // disabled. This lasts until ValidateGrid has found a pair and at least one second has
        // passed since swappingTime.
        if (swapping) {
            if ((validated && Time.timeSinceLevelLoad - swappingTime < 1) || !validated) {
                noMoreMovesLabel.SetActive (true);
                noMoreMovesMaskObject.SetActive (true);
                modeButton.GetComponent<Button> ().interactable = false;
                scoresButton.GetComponent<Button> ().interactable = false;
            } else {
                noMoreMovesLabel.SetActive (false);
                modeButton.GetComponent<Button> ().interactable = true;
                scoresButton.GetComponent<Button> ().interactable = true;
                swapping = false;
                noMoreMovesMaskObject.SetActive (false);
            }
        }
        if (resizing) {
            return;
        }

        // Pause keeps the mask over the board and stops timing and input; the mask is cleared here
        // only when no reshuffle is showing.
        if (pause) {
            noMoreMovesMaskObject.SetActive (true);
            return;
        }
        else if (!swapping && !pause) {
            noMoreMovesMaskObject.SetActive (false);
        }

        if (gameOver) {
            gameOverMenu ();
            return;
        }

        // Only timer mode counts down, and not during a reshuffle or after time has run out.
        if(!gameOverInProgress && !swapping && type == Helpers.GameMode.TimeMode) {
            time -= Time.deltaTime;
        }

        // In each mode the other counter stays 0, so this fires when the active counter reaches
        // zero; TouchUp settles any chain still held.
        if (time <= 0 && moves <= 0) {
            gameOverInProgress = true;
            swapping = false;
            TouchUp ();
        }

        // Setting Texts
        if (type == Helpers.GameMode.TimeMode) {
            // The cast truncates, so 0.9 seconds left shows as Time: 0.
            modeString = "Time: " + (int)time;
        } else {
            modeString = "Moves: " + moves;
        }

        scoreString = "Score: " + scores;

        modeText.text = modeString;
        scoreText.text = scoreString;

        // At any quality but the first, the background shows what is left: green above half the
        // start value, yellow above a quarter, red below that. For 60 seconds, 45 is green, 20
        // yellow and 10 red; 40 moves give the thresholds 20 and 10.
        if (quality == Helpers.GraphicsQuality () [0]) {
            backgroundSprite.GetComponent<SpriteRenderer> ().color = new Color (0.4f, 0.4f, 0.4f, 0.6f);
        } else {
            int timeState = 0;
            int maxCap = 0;
            if (type == Helpers.GameMode.TimeMode) {
                timeState = (int)time;
                maxCap = 60;
            } else {
                timeState = moves;
                maxCap = 40;
            }
            if (timeState > (maxCap / 2)) {
                backgroundSprite.GetComponent<SpriteRenderer> ().color = new Color (0, 1.0f, 0, 0.4f);
            } else if (timeState > (maxCap / 4)) {
                backgroundSprite.GetComponent<SpriteRenderer> ().color = new Color (1, 1.0f, 0, 0.4f);
            } else {
                backgroundSprite.GetComponent<SpriteRenderer> ().color = new Color (1, 0, 0, 0.4f);
            }
        }
        int totalAnimation = 0;
        if (objectsToBeAnimate != null) {
            totalAnimation = objectsToBeAnimate.Count; 
        }

        // Game over waits until the press is released and every slide has finished, so the final
        // board is shown settled.
        if (gameOverInProgress && !isPressed && totalAnimation == 0) {
            gameOver = true;
            return;
        }

        // Touch devices read the phase of the first touch; other platforms read the left mouse
        // button.
        bool mouseDown = isTouchDevice ? (
            (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began)) : Input.GetMouseButtonDown (0);
        bool mouseUp = isTouchDevice ? (
            (Input.touchCount > 0 && (Input.GetTouch (0).phase == TouchPhase.Ended || Input.GetTouch (0).phase == TouchPhase.Canceled))) : Input.GetMouseButtonUp (0);

        if (mouseUp || mouseDown) {
            Debug.Log ("Down: " + mouseDown + " UP: " + mouseUp);
        }

        // A release counts only when no reshuffle or slide is running. Otherwise TouchDown runs on
        // the press and again on every frame the press is held, so dragging extends the chain.
        if (mouseUp && !swapping && totalAnimation <= 0) {
            TouchUp ();
        } else if (mouseDown || isPressed) {
            if (!gameOverInProgress && !swapping && totalAnimation <= 0) {
                TouchDown ();
            }
        }

        // Bar width is the chain's share of all tiles of its type: 3 chained out of 9 fills a
        // third of the screen width. A closed loop adds its extras to both counts, giving the full
        // width.
        if (selectedObjects != null && selectedObjects.Count >= 2) {
            int selectedObjectCount = selectedObjects.Count;
            int allOfThisTypeCount = 0;
            GameObject selectedPrototype = grid [selectedObjects [0].x] [selectedObjects [0].y];
            if (extraObjects != null) {
                selectedObjectCount += extraObjects.Count;
                allOfThisTypeCount = selectedObjectCount;
            } else {
                for (int i = 0; i < 6; i++) {
                    for (int j = 0; j < 6; j++) {
                        if (isEquals (selectedPrototype, grid [i] [j])) {
                            allOfThisTypeCount++;
                        }
                    }
                }
            }
            selectedPowerObject.GetComponent<SpriteRenderer> ().color = selectedPrototype.GetComponent<ObjectController> ().getColor ();
            float ratio = (float)selectedObjectCount / allOfThisTypeCount;
            Helpers.ResizeGameObjectTo (selectedPowerObject, screenSize.x * ratio, screenSize.y * powerObjectHeight);
        } else {
            // With no chain, the bar shrinks to 75% of its width every frame, decaying toward
            // zero.
            Helpers.ResizeGameObjectTo (selectedPowerObject, selectedPowerObject.renderer.bounds.size.x * 0.75f, screenSize.y * powerObjectHeight);
        }
    }

    /// <summary>
    /// Moves each queued tile a fixed share of its remaining distance per physics step;
    /// Time.deltaTime here returns the fixed step, so at 0.02 s each step covers 30%. Entries are
    /// looked up by destination cell, so each step moves whatever tile the grid now holds there.
    /// </summary>
    void FixedUpdate ()
    {
        if (objectsToBeAnimate == null)
            return;

        int totalAnimation = objectsToBeAnimate.Count;
        if (totalAnimation > 0) {
            for (int i = 0; i < totalAnimation; i++) {	
                AnimationObject animObj = objectsToBeAnimate [i];
                Position indx = animObj.objectGridPosition;

                Vector3 tPos = new Vector3 (animObj.realWorldTargetPosition.x, animObj.realWorldTargetPosition.y);
                GameObject obj = grid [indx.x] [indx.y];

                // Removing at i and then decrementing i and the count keeps the loop from skipping
                // the next entry.
                if (Vector3.Distance (obj.transform.position, tPos) < MINIMUM_DISTANCE) {
                    obj.transform.position = tPos;
                    objectsToBeAnimate.RemoveAt (i);
                    i--;
                    totalAnimation--;
                } else {
                    obj.transform.position = Vector3.Lerp (obj.transform.position, tPos, Time.deltaTime * 15);
                }
            }
        }
    }

    void ScreenSizeChanged ()
    {
        Debug.Log ("bdjbnc ");
    }

    /// <summary>
    /// Centre of cell (row x, column y): the column runs along world x and the row along world y,
    /// with row 0 at the bottom. Rows 6 and above lie above the grid and serve as spawn points.
    /// With box size 1 and width 6, cell (0,0) maps to (-2.5, -2.5).
    /// </summary>
    Vector3 RealWorldPositionForIndex (int x, int y)
    {
        Vector3 position = new Vector3 (0, 0, 0);
        position.x = -1 * width / 2 + (y * boxWidth + boxWidth / 2);
        position.y = -1 * height / 2 + (x * boxHeight + boxHeight / 2);
        return position;
    }

    /// <summary>
    /// Inverse of RealWorldPositionForIndex for points inside the grid. The int cast rounds toward
    /// zero, so negative coordinates take an offset of 2 instead of 3. With box size 1, x = -0.5
    /// gives column 2, x = 0.5 gives column 3 and x = -2.5 gives column 0.
    /// </summary>
    Position IndexForRealWorldPosition (Vector3 position)
    {
        int xOffset = 3;
        int yOffset = 3;
        if (position.x < 0)
            xOffset--;
        if (position.y < 0)
            yOffset--;
        Position loc = new Position (0, 0);
        loc.y = (int)(position.x / boxWidth);
        loc.x = (int)(position.y / boxHeight);
        loc.x = loc.x + yOffset;
        loc.y = loc.y + xOffset;

        return loc;
    }

    void DeselectObjectsInList (List<Position> objects, bool isLine)
    {
        foreach (Position p in objects) {
            DeselectObjectAt (p.x, p.y, isLine);
        }
    }

    void DestroyObjectsInList (List<Position> objects)
    {
        foreach (Position p in objects) {
            DestroyObjectAt (p.x, p.y);
        }
    }

    /// <summary>
    /// Ends a press: a chain of two or more entries is destroyed and scored, while a single tile is
    /// deselected; lines and selections are then cleared.
    /// </summary>
    void TouchUp ()
    {
        isPressed = false;
        if (selectedObjects == null)
            return;
        bool canDestroy = true;
        if (selectedObjects.Count < 2) {
            canDestroy = false;
        }
        int totalObjectDestroyed = 0;
        if (canDestroy) {
            if (!isMuted) {
                objectDestroyAudio.audio.Stop ();
                objectDestroyAudio.audio.Play ();
            }
            totalObjectDestroyed += selectedObjects.Count;
            DestroyObjectsInList (selectedObjects);
        } else {
            DeselectObjectsInList (selectedObjects, true);
        }
        // A closed loop adds 2 seconds or one move. Its extras join the count, and one is taken
        // off because the loop's first cell is listed twice in selectedObjects.
        if (extraObjects != null) {
            if (type == Helpers.GameMode.TimeMode) {
                time += 2;
            } else {
                moves++;
            }
            totalObjectDestroyed += extraObjects.Count;
            DestroyObjectsInList (extraObjects);
            totalObjectDestroyed--;
            Debug.Log (totalObjectDestroyed);
        }
        // Score grows faster than chain length through integer division: 4 tiles give 4, 5 give
        // 10, 12 give 36.
        scores += totalObjectDestroyed * (totalObjectDestroyed / 5 + 1);

        if (canDestroy) {
            // The refill reads selectedObjects and extraObjects to find the emptied columns, so it
            // must run before they are cleared below.
            RefillDestroyedObjects ();
            ValidateGrid ();

            // A move is spent only when something was destroyed, so in moves mode a closed loop's
            // extra move offsets this one.
            if (type == Helpers.GameMode.MovesMode) {
                moves--;
            }
        }

        if (linesObjs != null) {
            foreach (GameObject obj in linesObjs) {
                Destroy (obj);
            }
        }
        lines = null;
        linesObjs = null;
        vertices = null;
        selectedObjects = null;
        extraObjects = null;
    }

    /// <summary>
    /// Tiles match when NewObjectGenerator reports the same type for both.
    /// </summary>
    bool isEquals (GameObject a, GameObject b)
    {
        return newObjectGenerator.getTypeOf (a) == newObjectGenerator.getTypeOf (b);
    }

    /// <summary>
    /// Collects each emptied column once from both lists and refills it; columns are kept as floats
    /// but always hold whole numbers taken from Position.y.
    /// </summary>
    void RefillDestroyedObjects ()
    {
        List<float> cols = new List<float> ();
        if (selectedObjects != null) {
            foreach (Position pos in selectedObjects) {
                if (!cols.Contains (pos.y)) {
                    cols.Add (pos.y);
                }
            }
        }
        if (extraObjects != null) {
            foreach (Position pos in extraObjects) {
                if (!cols.Contains (pos.y)) {
                    cols.Add (pos.y);
                }
            }
        }
        foreach (int col in cols) {
            RefillDestroyedObjectsInCol (col);
        }
    }

    /// <summary>
    /// Spawns one new tile per hole in the column at rows 6, 7 and so on above the grid, with its
    /// particle effects stopped.
    /// </summary>
    void RefillDestroyedObjectsInCol (int col)
    {
        int toBeFilled = 0;
        for (int i = 0; i < 6; i++) {
            if (grid [i] [col] == null) {
                toBeFilled++;
            }
        }

        List<GameObject> newObjects = new List<GameObject> ();
        for (int i = 0; i < toBeFilled; i++) {
            Vector3 spawnLoc = RealWorldPositionForIndex (6 + i, col);
            newObjects.Add (nextObject (boxWidth * 0.7f, spawnLoc));
            ParticleSystem parts = newObjects [i].GetComponentInChildren<ParticleSystem> ();
            if (parts != null) {
                parts.Stop ();
            }
        }

        // Single upward pass: each hole takes the nearest tile above it, leaving a hole that a
        // higher row fills in turn. Column A, -, B, -, C, - becomes A, B, C, -, -, -.
        for (int j = 0; j < 6; j++) {
            if (grid [j] [col] == null) {
                for (int k = j+1; k < 6; k++) {
                    if (grid [k] [col]) {
                        MoveObjectTo (new Position (k, col), new Position (j, col));
                        break;
                    }
                }
            }
        }

        // New tiles fill the top holes in spawn order, so each falls exactly toBeFilled rows: with
        // 3 holes, the tile at row 6 goes to row 3 and the tile at row 8 goes to row 5.
        int upperStart = 6 - toBeFilled;
        for (int i = 0; i < toBeFilled; i++) {
            MoveObjectTo (newObjects [i], new Position (i + upperStart, col));
        }
    }

    /// <summary>
    /// Moves a tile in the grid at once, clearing its old cell, and queues its slide. The
    /// destination's tile is overwritten, and the only caller moves tiles into holes.
    /// </summary>
    void MoveObjectTo (Position from, Position to)
    {
        grid [to.x] [to.y] = grid [from.x] [from.y];
        grid [from.x] [from.y] = null;
        AnimationObject animObj;
        animObj.objectGridPosition = to;
        animObj.realWorldTargetPosition = RealWorldPositionForIndex (to.x, to.y);
        objectsToBeAnimate.Add (animObj);
    }

    /// <summary>
    /// Places a given tile, which may come from outside the grid, and queues its slide; any source
    /// cell is left as it was.
    /// </summary>
    void MoveObjectTo (GameObject obj, Position to)
    {
        grid [to.x] [to.y] = obj;
        AnimationObject animObj;
        animObj.objectGridPosition = to;
        animObj.realWorldTargetPosition = RealWorldPositionForIndex (to.x, to.y);
        objectsToBeAnimate.Add (animObj);
    }

    /// <summary>
    /// True only for an in-bounds, orthogonally adjacent pair of the same type.
    /// </summary>
    bool isEqual (Position a, Position b)
    {
        if (ValidMove (a, b)) {
            return isEquals (grid [a.x] [a.y], grid [b.x] [b.y]);
        }
        return false;
    }

    /// <summary>
    /// Checks the four orthogonal neighbours for a match; neighbours off the grid fail the bounds
    /// test in ValidMove.
    /// </summary>
    bool canDestroyFrom (Position pos)
    {
        Position possiblePartner = pos;
        possiblePartner.x -= 1;
        if (isEqual (pos, possiblePartner)) {
            return true;
        }
        possiblePartner = pos;
        possiblePartner.x += 1;
        if (isEqual (pos, possiblePartner)) {
            return true;
        }
        possiblePartner = pos;
        possiblePartner.y += 1;
        if (isEqual (pos, possiblePartner)) {
            return true;
        }
        possiblePartner = pos;
        possiblePartner.y -= 1;
        if (isEqual (pos, possiblePartner)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops at the first cell with a matching neighbour, since any such pair is a legal two-tile
    /// chain. Otherwise it raises the reshuffle notice, unless one is already showing or the grid
    /// is being built. It then makes ten random swaps and checks again, repeating until a pair
    /// exists.
    /// </summary>
    void ValidateGrid ()
    {
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 6; j++) {
                Position p = new Position (i, j);
                if (canDestroyFrom (p)) {
                    validated = true;
                    return;
                }
            }
        }
        if (!swapping && !resizing) {
            noMoreMovesMaskObject.SetActive (true);
            swappingTime = Time.timeSinceLevelLoad;
            swapping = true;
            validated = false;
        }
        for (int j = 0; j < 10; j++) {
            SwapTheGrid ();
        }
        ValidateGrid ();
    }

    /// <summary>
    /// Swaps two random cells; each call queues two slide entries.
    /// </summary>
    void SwapTheGrid ()
    {
        Position a;
        // Random.Range with int arguments excludes the upper bound, so each coordinate is 0 to 5.
        a.y = Random.Range (0, 6); 
        a.x = Random.Range (0, 6); 
        Position b;
        b.y = Random.Range (0, 6); 
        b.x = Random.Range (0, 6); 
        // This draw does not replace the first one: after the recursive call, this frame still
        // swaps a with b. When the two are the same cell, that swap moves the tile onto itself.
        if (a.Equals (b)) {
            SwapTheGrid ();
        }
        SwapObjects (a, b);
    }

    /// <summary>
    /// Both tiles are read before either cell is written, so neither is lost.
    /// </summary>
    void SwapObjects (Position a, Position b)
    {
        GameObject aObj = grid [a.x] [a.y];
        GameObject bObj = grid [b.x] [b.y];
        MoveObjectTo (aObj, b);
        MoveObjectTo (bObj, a);
    }

    /// <summary>
    /// Runs on the press and on each held frame; it maps the pointer to a cell and extends, trims
    /// or closes the chain. Points outside the grid and empty cells are ignored.
    /// </summary>
    void TouchDown ()
    {
        isPressed = true;
        Vector3 position;
        if (isTouchDevice) {
            position = Input.GetTouch (0).position;
        } else {
            position = Input.mousePosition;
        }
        Vector3 target = Camera.main.ScreenToWorldPoint (position);

        if (target.x < width / 2 && target.x > (-width / 2) && target.y < height / 2 && target.y > (-height / 2)) {
            if (selectedObjects == null) {
                selectedObjects = new List<Position> ();
            }

            Position index = IndexForRealWorldPosition (target);
            if (grid [index.x] [index.y] == null) {
                return;
            }

            int totalSelected = selectedObjects.Count;
            if (totalSelected == 0) {
                selectedObjects.Add (new Position (index.x, index.y));
                SelectObjectAt (index.x, index.y, true);
            } else {
                Position lastObjectIndex = selectedObjects [totalSelected - 1];

                // Moving back onto the second-to-last cell undoes the last step. If that step had
                // closed the loop, the extras are dropped and the first cell is highlighted again,
                // because deselecting its duplicate entry cleared its highlight.
                if (totalSelected > 1) {
                    Position secondLastObjectIndex = selectedObjects [totalSelected - 2];
                    if (secondLastObjectIndex.Equals (index)) {
                        selectedObjects.RemoveAt (totalSelected - 1);
                        DeselectObjectAt (lastObjectIndex.x, lastObjectIndex.y, true);
                        if (lastObjectIndex.Equals (selectedObjects [0])) {
                            DeselectObjectsInList (extraObjects, false);
                            extraObjects = null;
                            SelectObjectAt (lastObjectIndex.x, lastObjectIndex.y, false);
                        }
                        return;
                    }
                }

                // A closed loop accepts nothing more except the undo above.
                if (totalSelected >= 2) {
                    if (selectedObjects [0].Equals (selectedObjects [selectedObjects.Count - 1])) {
                        return;
                    }
                }

                // Any cell already in the chain is rejected except the first, which is how a loop
                // closes.
                foreach (Position pos in selectedObjects) {
                    if (pos.Equals (index) && !pos.Equals (selectedObjects [0])) {
                        return;
                    }
                }
                
                Position first = selectedObjects [0];
                // Appends only a tile of the first tile's type that is orthogonally next to the
                // last entry.
                if (isEquals (grid [index.x] [index.y], grid [first.x] [first.y]) && ValidMove (index, lastObjectIndex)) {
                    selectedObjects.Add (index);
                    SelectObjectAt (index.x, index.y, true);
                }

                totalSelected = selectedObjects.Count;
                // Closing needs more than two entries. Returning to the first cell from two
                // entries counts as an undo, so the smallest loop is a 2 by 2 square: A, B, C, D,
                // A. Every other tile of that type is then highlighted, without lines, as an
                // extra.
                if (totalSelected > 2) {
                    if (selectedObjects [0].Equals (selectedObjects [totalSelected - 1])) {
                        GameObject selectedObjectOfAKind = grid [selectedObjects [0].x] [selectedObjects [0].y];
                        extraObjects = new List<Position> ();
                        for (int i = 0; i < 6; i++) {
                            for (int j = 0; j < 6; j++) {
                                if (isEquals (selectedObjectOfAKind, grid [i] [j]) && !selectedObjects.Contains (new Position (i, j))) {
                                    extraObjects.Add (new Position (i, j));
                                    SelectObjectAt (i, j, false);
                                }
                            }
                        }
                        return;
                    }
                }
                // Extras belong only to a closed loop, so they are cleared whenever the chain ends
                // this step open.
                if (extraObjects != null) {
                    DeselectObjectsInList (extraObjects, false);
                    extraObjects = null;
                }
            }
        }
    }

    /// <summary>
    /// True when both cells are on the 6 by 6 grid and differ by one step in exactly one
    /// coordinate; diagonal cells and the same cell fail.
    /// </summary>
    bool ValidMove (Position current, Position last)
    {
        if (current.x < 0 || current.x >= 6 || current.y < 0 || current.y >= 6) {
            return false;
        }
        if (last.x < 0 || last.x >= 6 || last.y < 0 || last.y >= 6) {
            return false;
        }
        return (current.x == last.x && current.y - 1 == last.y) ||
        (current.x == last.x && current.y + 1 == last.y) ||
        (current.y == last.y && current.x - 1 == last.x) ||
        (current.y == last.y && current.x + 1 == last.x);
    }

    /// <summary>
    /// Highlights a tile and, for chain tiles, extends the drawn line. The first vertex only fixes
    /// the line colour from that tile; each later one adds a two-point segment from the previous
    /// vertex, so n chain entries give n - 1 segments.
    /// </summary>
    void SelectObjectAt (int i, int j, bool isLine)
    {
        if (!isMuted) {
            // Once extras exist, the box sound plays instead of the normal select sound.
            if (extraObjects != null) {
                objectSelectAudio.audio.Stop ();
                objectBoxSelectAudio.audio.Play ();
            } else {
                objectBoxSelectAudio.audio.Stop ();
                objectSelectAudio.audio.Stop ();
                objectSelectAudio.audio.Play ();
            }
        }
        
        if (grid [i] [j]) {
            newObjectGenerator.select (grid [i] [j]);
            if (!isLine)
                return;
            Vector3 current = RealWorldPositionForIndex (i, j);
            if (vertices == null || vertices.Count == 0) {
                if (vertices == null) {
                    vertices = new List<Vector3> ();
                }
                currentColor = newObjectGenerator.getColorOf (grid [i] [j]);
                vertices.Add (current);
                return;
            }
            GameObject lineObj = new GameObject ();
            LineRenderer lineRenderer = lineObj.AddComponent ("LineRenderer") as LineRenderer;
            lineRenderer.SetVertexCount (2);
            lineRenderer.SetPosition (1, current);
            lineRenderer.SetPosition (0, vertices [vertices.Count - 1]);
            lineRenderer.SetColors (currentColor, currentColor);
            lineRenderer.useWorldSpace = true;
            lineRenderer.material = lineMaterial;
            lineRenderer.sortingLayerName = "Lines";
            if (lines == null) {
                lines = new List<LineRenderer> ();
                linesObjs = new List<GameObject> ();
            }
            lineRenderer.SetWidth (.2f, .2f);
            lines.Add (lineRenderer);
            linesObjs.Add (lineObj);
            vertices.Add (current);
        }
    }

    /// <summary>
    /// Removes the highlight and, for chain tiles, the last vertex and last segment. It therefore
    /// undoes only the most recent line-drawing SelectObjectAt, so a chain must be unwound from its
    /// end.
    /// </summary>
    void DeselectObjectAt (int i, int j, bool isLine)
    {
        if (!isMuted) {
            objectSelectAudio.audio.Stop ();
            objectSelectAudio.audio.Play ();
        }

        if (grid [i] [j]) {
            newObjectGenerator.Deselect (grid [i] [j]);
            if (!isLine)
                return;
            if (vertices == null) {
                return;
            }
            int totalVertices = vertices.Count;
            if (totalVertices > 0) {
                vertices.RemoveAt (totalVertices - 1);
            }
            if (lines == null) {
                return;
            }
            int totalLines = lines.Count;
            if (totalLines > 0) {
                Destroy (linesObjs [totalLines - 1]);
                lines.RemoveAt (totalLines - 1);
                linesObjs.RemoveAt (totalLines - 1);
            }
        }
    }

    /// <summary>
    /// Destroys only a tile that is still selected; a cell listed twice, such as a loop's first
    /// cell, is null on its second visit and skipped.
    /// </summary>
    void DestroyObjectAt (int i, int j)
    {
        if (grid [i] [j] && newObjectGenerator.isSelected (grid [i] [j])) {
            newObjectGenerator.DestroySweet (grid [i] [j]);
            grid [i] [j] = null;
        }   
    }

    /// <summary>
    /// Scales the object from NewObjectGenerator so its longer side equals size, then clones it at
    /// point; a 2 by 1 tile with size 0.7 becomes 0.7 by 0.35, and the clone takes that scale. At
    /// any quality but the first, the clone's child objects are removed.
    /// </summary>
    GameObject nextObject (float size, Vector3 point)
    {
        GameObject obj = newObjectGenerator.NextObject ();

        // Resizing the objects
        float xSize = obj.renderer.bounds.size.x;
        float ySize = obj.renderer.bounds.size.y;
        if (xSize > ySize) {
            Helpers.ResizeGameObjectTo (obj, size, size / xSize * ySize);
        } else {
            Helpers.ResizeGameObjectTo (obj, size / ySize * xSize, size);
        }
        GameObject tObj = (GameObject)Instantiate (obj, point, Quaternion.identity);

        if (quality != Helpers.GraphicsQuality () [0]) {
            foreach (Transform child in tObj.transform) {
                Destroy (child.gameObject);
            }
        }

        return tObj;
    }

    /// <summary>
    /// Same longer-side scaling as nextObject, applied to the given object in place.
    /// </summary>
    void resizeObject (GameObject obj, float size)
    {
        float xSize = obj.renderer.bounds.size.x;
        float ySize = obj.renderer.bounds.size.y;
        if (xSize > ySize) {
            Helpers.ResizeGameObjectTo (obj, size, size / xSize * ySize);
        } else {
            Helpers.ResizeGameObjectTo (obj, size / ySize * xSize, size);
        }
    }

    // Animation Struct
    struct AnimationObject
    {
        /// <summary>
        /// Destination cell and its world centre; FixedUpdate turns the centre into a Vector3 with
        /// z = 0.
        /// </summary>
        public Position objectGridPosition;
        public Vector2 realWorldTargetPosition;
    }

    struct Position
    {
        /// <summary>
        /// x is the grid row and y the column.
        /// </summary>
        public int x;
        public int y;

        public Position(int i, int j)
        {
            x = i;
            y = j;
        }

        /// <summary>
        /// Compares both fields; List.Contains uses the default struct equality, which also
        /// compares both fields.
        /// </summary>
        public bool Equals(Position o)
        {
            return x == o.x && y == o.y;
        }
    }
}
