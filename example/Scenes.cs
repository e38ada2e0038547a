// The game's three scenes and its kept objects, built in code as the Unity editor's scene files
// would hold them: every public and [SerializeField] field of the scripts is filled, each object
// is named after the field that points at it, and the buttons and toggles are joined to the
// handlers that the scenes call. Art is blank placeholder sprites.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the three scenes and the kept objects out of plain GameObjects. Each builder creates a
/// script first, sets the fields it wants to control by hand, and ends with Fill, which supplies
/// any field still left null.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// This one 1x1 sprite instance is shared by every object that Sprited makes.
    /// </summary>
    static readonly Sprite Blank = new Sprite(1, 1);

    public static void Register()
    {
        // Only hands the builder methods to Host under their scene names. Nothing is built here.
        Host.Register("MainMenu", MainMenu);
        Host.Register("main", Game);
        Host.Register("ScoreBoardScene", ScoreBoard);
    }

    // The objects that the first scene creates and that live across scene loads.
    public static void CreateKeptObjects(string serverAddress)
    {
        // The address is set after the constructor returns. Under the stub engine, a GameObject
        // made outside a scene build is woken at once, so GlobalDataManager's Awake sees the
        // address only if this runs while a scene is being built.
        Make("DataManager", null, typeof(GlobalDataManager)).GetComponent<GlobalDataManager>().serverAddress = serverAddress;
        // Each sound script shares its object with an AudioSource. The object names are what
        // GameObject.Find looks up; MainMenu finds "background_music" this way.
        Make("click_sound", null, typeof(ClickSound), typeof(AudioSource));
        Make("background_music", null, typeof(BackgroundMusic), typeof(AudioSource));
    }

    /// <summary>
    /// The object is created, and woken if no scene is being built, before it gets its parent. A
    /// null parent leaves it a root, which the stub's Load destroys on the next scene change unless
    /// it is kept.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.parent = parent == null ? null : parent.transform;
        return go;
    }

    /// <summary>
    /// isHidden is always the opposite of active, so the Animator's bool matches the panel's
    /// starting visibility. For example, Panel(x, p, false) stores isHidden = true and then
    /// switches the object off.
    /// </summary>
    static GameObject Panel(string name, GameObject parent, bool active)
    {
        GameObject go = Make(name, parent, typeof(Animator));
        go.GetComponent<Animator>().SetBool("isHidden", !active);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A null handler adds no listener (modeButton, fbLogButton and InvitationResultDoneButton are
    /// made this way). A non-null all list collects the button, which is how
    /// ContainerController.allButtons gets every button of the game scene.
    /// </summary>
    static Button ButtonTo(string name, GameObject parent, UnityAction handler, List<Button> all = null)
    {
        Button button = Make(name, parent, typeof(Button)).GetComponent<Button>();
        if (handler != null) button.onClick.AddListener(handler);
        if (all != null) all.Add(button);
        return button;
    }

    /// <summary>
    /// The bool from onValueChanged goes to the handler unchanged. A null handler leaves the toggle
    /// unwired.
    /// </summary>
    static Toggle ToggleTo(string name, GameObject parent, UnityAction<bool> handler)
    {
        Toggle toggle = Make(name, parent, typeof(Toggle)).GetComponent<Toggle>();
        if (handler != null) toggle.onValueChanged.AddListener(handler);
        return toggle;
    }

    /// <summary>
    /// Returns the GameObject rather than the Text, so the fields it fills must be
    /// GameObject-typed.
    /// </summary>
    static GameObject Label(string name, GameObject parent, string text)
    {
        GameObject go = Make(name, parent, typeof(Text));
        go.GetComponent<Text>().text = text;
        return go;
    }

    static GameObject Sprited(string name, GameObject parent)
    {
        GameObject go = Make(name, parent, typeof(SpriteRenderer));
        go.GetComponent<SpriteRenderer>().sprite = Blank;
        return go;
    }

    /// <summary>
    /// Reaches private fields declared on the script's own class. A misspelled name makes GetField
    /// return null, and SetValue then throws NullReferenceException.
    /// </summary>
    static void Set(object script, string field, object value)
    {
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
    }

    /// <summary>
    /// Calls the generic GetComponent&lt;T&gt; with a type known only at run time. The result is
    /// the first component on the object that is assignable to that type.
    /// </summary>
    static Component ComponentOf(GameObject go, Type type)
    {
        return (Component)typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(go, null);
    }

    // Fills every public or [SerializeField] field still empty with a new object named after it.
    static void Fill(object script, GameObject parent)
    {
        // Public fields are found on base classes too, but private ones only on the script's own
        // class.
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // GetValue returns a plain object, so this null test compares references and does not
            // use Unity's overloaded ==. Any field already assigned, even to a destroyed object,
            // is left alone. That is why every builder calls Fill last, after its own wiring.
            if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(script) != null) continue;
            // A GameObject field gets a bare object, and a Component field gets a new object
            // carrying that component type. A Material field gets a new Material. Fields of any
            // other type, such as strings, numbers and lists, stay as they are.
            if (f.FieldType == typeof(GameObject)) f.SetValue(script, Make(f.Name, parent));
            else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(script, ComponentOf(Make(f.Name, parent, f.FieldType), f.FieldType));
            else if (f.FieldType == typeof(Material)) f.SetValue(script, new Material());
        }
    }

    static void MainMenu()
    {
        UIManager ui = Make("UIManager", null, typeof(UIManager)).GetComponent<UIManager>();
        // Needs the kept background_music object to exist and be active. Otherwise Find returns
        // null and GetComponent throws, so CreateKeptObjects must run before this scene is built.
        ui.music = GameObject.Find("background_music").GetComponent<BackgroundMusic>();

        // The Animator goes on the button object itself, and ui.play points at it.
        ui.playButtonObject = ButtonTo("playButtonObject", null, ui.TogglePlay).gameObject;
        ui.play = ui.playButtonObject.AddComponent<Animator>();
        // The options panel starts hidden. Its two buttons differ only in the number passed to
        // StartGame: 0 from movesButton and 1 from timerButton.
        ui.playOptionsObject = Panel("playOptionsObject", null, false);
        ui.playOptions = ui.playOptionsObject.GetComponent<Animator>();
        ButtonTo("movesButton", ui.playOptionsObject, () => ui.StartGame(0));
        ButtonTo("timerButton", ui.playOptionsObject, () => ui.StartGame(1));

        ui.scoresButtonObject = ButtonTo("scoresButtonObject", null, ui.ToggleScores).gameObject;
        ui.scores = ui.scoresButtonObject.AddComponent<Animator>();
        ui.scoresOptionsObject = Panel("scoresOptionsObject", null, false);
        ui.scoresOptions = ui.scoresOptionsObject.GetComponent<Animator>();
        // The three scores buttons call the same ScoreBoard method, with "local", "global" or
        // "facebook".
        ButtonTo("localButton", ui.scoresOptionsObject, () => ui.ScoreBoard("local"));
        ButtonTo("globalButton", ui.scoresOptionsObject, () => ui.ScoreBoard("global"));
        ButtonTo("facebookButton", ui.scoresOptionsObject, () => ui.ScoreBoard("facebook"));

        ui.settingsButtonObject = ButtonTo("settingsButtonObject", null, ui.ToggleSettings).gameObject;
        ui.settings = ui.settingsButtonObject.AddComponent<Animator>();
        ui.settingsPanelObject = Panel("settingsPanelObject", null, false);
        ui.settingsPanel = ui.settingsPanelObject.GetComponent<Animator>();
        // The settings panel's controller points back at the settings button object made above.
        ui.settingsPanelObject.AddComponent<SettingPanelController>().settingsbutton = ui.settingsButtonObject;
        ui.nameField = Make("nameField", ui.settingsPanelObject, typeof(InputField)).GetComponent<InputField>();
        ui.volumeSlider = Make("volumeSlider", ui.settingsPanelObject, typeof(Slider)).GetComponent<Slider>();
        ui.volumeToggle = ToggleTo("volumeToggle", ui.settingsPanelObject, null);
        ButtonTo("tutorialButton", ui.settingsPanelObject, ui.StartTutorial);
        // The toggles become children of the graphicsQuality object. They are listed in the same
        // order as the names that Helpers.GraphicsQuality returns.
        RadioToggle quality = Make("graphicsQuality", ui.settingsPanelObject, typeof(RadioToggle)).GetComponent<RadioToggle>();
        quality.playerPrefsKey = "graphics_quality";
        quality.toggleButtons = new List<Toggle>();
        foreach (string name in Helpers.GraphicsQuality()) quality.toggleButtons.Add(ToggleTo(name, quality.gameObject, null));

        // The footer is a root with an Animator, and the five footer buttons are its children.
        ui.footer = Make("footer", null, typeof(Animator)).GetComponent<Animator>();
        ui.aboutButtonObject = ButtonTo("aboutButtonObject", ui.footer.gameObject, ui.toggleAbout).gameObject;
        ButtonTo("emailButton", ui.footer.gameObject, ui.SendEmail);
        ButtonTo("siteButton", ui.footer.gameObject, ui.VisitSite);
        ButtonTo("facebookPageButton", ui.footer.gameObject, ui.VisitFBPage);
        ButtonTo("twitterButton", ui.footer.gameObject, ui.VisitTwitterPage);
        // Fills the UIManager fields that were not wired above.
        Fill(ui, null);
    }

    static void Game()
    {
        // Camera.main in the stub returns the first enabled, active camera, which is this one.
        Make("Main Camera", null, typeof(Camera)).transform.position = new Vector3(0, 0, -10);
        Make("rightSide", null, typeof(RightSidePosition));

        GameObject tile = Sprited("tile", null);
        // The tile is the template that newObjectGenerator is given as objectPrefab. Its
        // ObjectController, sprite and particles child are what each copy carries.
        ObjectController tileController = tile.AddComponent<ObjectController>();
        Sprite[] sprites = new Sprite[10];
        // Ten separate instances, so each slot holds its own sprite rather than the shared Blank.
        for (int i = 0; i < sprites.Length; i++) sprites[i] = new Sprite(1, 1);
        Set(tileController, "sprites", sprites);
        // Five colours: red, green, blue, yellow and magenta. The stub's Instantiate copies
        // components memberwise, so every tile copy shares these two arrays.
        Set(tileController, "colors", new Color[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0), new Color(1, 0, 1) });
        Make("particles", tile, typeof(ParticleSystem));
        Host.MakePrefab(tile);

        ContainerController cc = Sprited("grid", null).AddComponent<ContainerController>();
        // The same list object is both the field and the local all. Every button passed all below
        // lands in cc.allButtons, including modeButton, which has no handler.
        List<Button> all = cc.allButtons = new List<Button>();
        cc.newObjectGenerator = Make("newObjectGenerator", null, typeof(NewObjectGenerator)).GetComponent<NewObjectGenerator>();
        cc.newObjectGenerator.objectPrefab = tile;
        cc.backgroundSprite = Sprited("backgroundSprite", null);
        cc.selectedPowerObject = Sprited("selectedPowerObject", null);
        // Each value is the GameObject holding the AudioSource, not the AudioSource itself. These
        // four private fields must therefore be GameObject-typed, or SetValue throws
        // ArgumentException.
        foreach (string name in new[] { "objectSelectAudio", "objectBoxSelectAudio", "objectDestroyAudio", "gameOverAudio" })
            Set(cc, name, Make(name, null, typeof(AudioSource)));

        cc.pauseButton = ButtonTo("pauseButton", null, cc.TogglePauseGame, all).gameObject;
        // The Image is added to the pause button object, next to its Button.
        cc.pauseImage = cc.pauseButton.AddComponent<Image>();
        cc.scoresButton = ButtonTo("scoresButton", null, cc.ScoreBoard, all).gameObject;
        cc.modeButton = ButtonTo("modeButton", null, null, all).gameObject;

        // All three panels start hidden and are roots, so the confirmations are not children of
        // the pause menu. The pause menu's restart and exit buttons and both No buttons pass 1;
        // only the Yes buttons pass 0.
        cc.pauseMenu = Panel("pauseMenu", null, false);
        cc.pauseMenuAnimator = cc.pauseMenu.GetComponent<Animator>();
        ButtonTo("resumeButton", cc.pauseMenu, cc.TogglePauseGame, all);
        ButtonTo("restartButton", cc.pauseMenu, () => cc.RestartConfirmationMessage(1), all);
        ButtonTo("exitButton", cc.pauseMenu, () => cc.ExitConfirmationMessage(1), all);
        cc.restartConfirmation = Panel("restartConfirmation", null, false);
        cc.restartConfirmationAnimator = cc.restartConfirmation.GetComponent<Animator>();
        ButtonTo("restartYesButton", cc.restartConfirmation, () => cc.RestartConfirmationMessage(0), all);
        ButtonTo("restartNoButton", cc.restartConfirmation, () => cc.RestartConfirmationMessage(1), all);
        cc.exitConfirmation = Panel("exitConfirmation", null, false);
        cc.exitConfirmationAnimator = cc.exitConfirmation.GetComponent<Animator>();
        ButtonTo("exitYesButton", cc.exitConfirmation, () => cc.ExitConfirmationMessage(0), all);
        ButtonTo("exitNoButton", cc.exitConfirmation, () => cc.ExitConfirmationMessage(1), all);

        cc.gameOverPanel = Panel("gameOverPanel", null, false);
        cc.gameOverAnimator = cc.gameOverPanel.GetComponent<Animator>();
        cc.shareButton = ButtonTo("shareButton", cc.gameOverPanel, cc.ShareScore, all).gameObject;
        ButtonTo("playAgainButton", cc.gameOverPanel, cc.SetGame, all);
        ButtonTo("homeButton", cc.gameOverPanel, cc.GameOver, all);
        cc.gameOverScoreLabel = Make("gameOverScoreLabel", cc.gameOverPanel, typeof(Text)).GetComponent<Text>();
        cc.gameOverNameLabel = Make("gameOverNameLabel", cc.gameOverPanel, typeof(Text)).GetComponent<Text>();
        cc.newHighScorelabel = Label("newHighScorelabel", cc.gameOverPanel, "New High Score!");
        // noMoreMovesLabel is a root, not part of gameOverPanel. It is a Label rather than a
        // Panel, so it has no Animator and is simply switched off.
        cc.noMoreMovesLabel = Label("noMoreMovesLabel", null, "No More Moves");
        cc.noMoreMovesLabel.SetActive(false);

        cc.tutorialPnael = Make("tutorialPnael", null);
        cc.tutorials = Make("tutorials", cc.tutorialPnael, typeof(TutorialManager)).GetComponent<TutorialManager>();
        // Each name must match two fields on TutorialManager: the name itself for the Animator and
        // the name plus "Object" for the GameObject. This includes the spelling "Eigth"; a
        // mismatch makes Set throw.
        string[] panels = { "Welcome", "First", "Second", "Third", "Fourth", "Fifth", "Sixth", "Seventh", "Eigth" };
        TutorialManager t = cc.tutorials;
        // next[i] is the handler of panel i's button, so Welcome's button calls FirstView and the
        // last panel's button calls EndTutorial. Both arrays must hold nine entries, or the loop
        // indexes past next.
        UnityAction[] next = { t.FirstView, t.SecondView, t.ThirdView, t.FourthView, t.FifthView, t.SixthView, t.SeventhView, t.EightView, cc.EndTutorial };
        Button last = null;
        for (int i = 0; i < panels.Length; i++)
        {
            // Unlike the other panels, the tutorial panels start active with isHidden false.
            GameObject panel = Panel(panels[i] + "Object", cc.tutorialPnael, true);
            Set(t, panels[i], panel.GetComponent<Animator>());
            Set(t, panels[i] + "Object", panel);
            last = ButtonTo(panels[i] + "Button", panel, next[i], all);
        }
        // After the loop, last is EigthButton, so EndTutorialText becomes a child of the final
        // tutorial button.
        cc.EndTutorialText = Make("EndTutorialText", last.gameObject, typeof(Text)).GetComponent<Text>();
        // The skip button sits on the tutorial root and calls the same EndTutorial as the last
        // panel's button.
        cc.SkipTutorialButton = ButtonTo("SkipTutorialButton", cc.tutorialPnael, cc.EndTutorial, all).gameObject;
        Fill(cc, null);
    }

    static void ScoreBoard()
    {
        ScoreBoardController sb = Make("ScoreBoardController", null, typeof(ScoreBoardController)).GetComponent<ScoreBoardController>();
        sb.ranksRows = new List<GameObject>();
        // Rows rank1 to rank11 are roots. Each has Text children named Rank, Name and Score, in
        // that order, and the rows are added to ranksRows in rank order.
        for (int i = 1; i <= 11; i++)
        {
            GameObject row = Make("rank" + i, null);
            foreach (string part in new[] { "Rank", "Name", "Score" }) Make(part, row, typeof(Text));
            sb.ranksRows.Add(row);
        }
        // The out arguments write the left and right toggle objects straight into the controller's
        // fields.
        sb.row1Container = RadioRow("row1", sb.Row1Update, out sb.row1Left, out sb.row1Right);
        sb.row2Container = RadioRow("row2", sb.Row2Update, out sb.row2Left, out sb.row2Right);
        sb.logMessage = Make("logMessage", null, typeof(Text));
        // fbLogButton and InvitationResultDoneButton are made without handlers.
        sb.fbLogButton = ButtonTo("fbLogButton", null, null).gameObject;
        sb.invitationButton = ButtonTo("invitationButton", null, sb.InviteFriends).gameObject;
        sb.fbBackButton = ButtonTo("fbBackButton", null, sb.GoToHome).gameObject;
        sb.otherBackButton = ButtonTo("otherBackButton", null, sb.GoToHome).gameObject;
        sb.InvitationResultObject = Panel("InvitationResultObject", null, false);
        sb.InvitationResultAnimator = sb.InvitationResultObject.GetComponent<Animator>();
        sb.InvitationResultDoneButton = ButtonTo("InvitationResultDoneButton", sb.InvitationResultObject, null);
        sb.InvitationResultText = Make("InvitationResultText", sb.InvitationResultObject, typeof(Text)).GetComponent<Text>();
        Fill(sb, null);
    }

    // A container with two toggles, the left one first, kept as a radio pair that saves nothing.
    static GameObject RadioRow(string name, UnityAction handler, out GameObject left, out GameObject right)
    {
        GameObject container = Make(name + "Container", null, typeof(RadioToggle));
        RadioToggle radio = container.GetComponent<RadioToggle>();
        radio.playerPrefsKey = "None";
        // Both listeners drop the bool and call the same handler, so any change on either toggle,
        // whether on or off, triggers it.
        radio.toggleButtons = new List<Toggle> { ToggleTo(name + "Left", container, v => handler()), ToggleTo(name + "Right", container, v => handler()) };
        // Index 0 is always the left toggle and 1 the right, matching the list order above.
        left = radio.toggleButtons[0].gameObject;
        right = radio.toggleButtons[1].gameObject;
        return container;
    }
}
