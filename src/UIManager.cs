/*
 * Drives the main menu by restoring the saved name, volume and mute settings into the UI on Awake
 * and saving them back as the controls change. It toggles the settings, play options, scores and
 * about panels by flipping Animator bools and playing the matching show or hide clips. The toggle
 * methods read each flag before writing it, so the chosen clip reflects the state before the
 * click. Escape closes whichever panel is open, and with nothing open two presses within half a
 * second quit. Starting a game or the scoreboard passes choices through static fields on other
 * controllers before loading the next scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {
	public Animator title;
	public Animator play;
	public Animator settings;
	public Animator settingsPanel;
	public Animator scores;
	public Animator footer;
	public Animator playOptions;
	public Animator scoresOptions;

	public GameObject settingsPanelObject;
	public GameObject settingsButtonObject;
	public GameObject aboutButtonObject;
	public GameObject playOptionsObject;
	public GameObject scoresOptionsObject;
	public GameObject scoresButtonObject;
	public GameObject playButtonObject;

	public Slider volumeSlider;
	public Toggle volumeToggle;
	public InputField nameField;

	private ClickSound clickSound;
	public BackgroundMusic music;

	/// <summary>
	/// Escape-press state for the double-press quit: First marks that a press is pending, and
	/// Second marks that another press came while one was pending.
	/// </summary>
	private bool isBackButtonPressedFirst = false;
	private bool isBackButtonPressedSecond = false;

	/// <summary>
	/// Seconds since the pending press, advanced in Update only while First is set and zeroed
	/// otherwise.
	/// </summary>
	private float timeTillLastBackButtonPressed = 0.0f;

	public void Click() {
		clickSound.click();
	}

	// Use this for initialization
	void Awake () {
		// Both objects are found by name, so they must exist when this runs, or GetComponent is
		// called on null.
		music = GameObject.Find("background_music").GetComponent<BackgroundMusic>();
		clickSound = GameObject.Find("click_sound").GetComponent<ClickSound>();
		music.Play();

		settingsPanelObject.SetActive(false);

		// The banner is loaded and then hidden straight away, so it is not shown on this menu.
		AdMobBannerController.BannerViewLoad();
		AdMobBannerController.bannerView.Hide();

		nameField.onEndEdit.AddListener(delegate(string value){NameFieldValueChanged(value);});

		// Names are capped at 10 alphanumeric characters, and the onEndEdit listener above saves
		// them only when editing ends, not on each keystroke.
		nameField.characterLimit = 10;
		nameField.characterValidation = InputField.CharacterValidation.Alphanumeric;

		if (PlayerPrefs.HasKey("username")) {
			nameField.text = PlayerPrefs.GetString("username");
		}

		if (PlayerPrefs.HasKey("volume")) {
			float val = PlayerPrefs.GetFloat("volume");
			volumeSlider.value = val;
			music.audio.volume = val;
		}

		if (PlayerPrefs.HasKey("mute")) {
			// Mute is stored as an int, 1 for muted and 0 otherwise, and is applied to both the
			// click sound and the music.
			bool isMute = PlayerPrefs.GetInt("mute") == 1;
			volumeToggle.isOn = isMute;
			clickSound.audio.mute = isMute;
			music.audio.mute = isMute;
		}

		// Listeners are attached only after the saved values are written into the slider and
		// toggle, so restoring those values does not save them again.
		volumeToggle.onValueChanged.AddListener(VolumeToggle);
		volumeToggle.onValueChanged.AddListener(VolumeToggle);
		volumeSlider.onValueChanged.AddListener(VolumeSlide);
	}
	
	// Use this for initialization
	void Start () {
		// Every panel starts hidden and the about panel closed, matching the settings panel
		// deactivated in Awake.
		footer.SetBool("aboutOn", false);
		settingsPanel.SetBool("isHidden", true);
		playOptions.SetBool("isHidden", true);
		scoresOptions.SetBool("isHidden", true);
	}

	/// <summary>
	/// The timer advances before the key is checked, so on the frame of a second press it already
	/// includes that frame's delta.
	/// </summary>
	void Update() {
		if (isBackButtonPressedFirst) {
			timeTillLastBackButtonPressed += Time.deltaTime;
		} else {
			timeTillLastBackButtonPressed = 0.0f;
		}
		// Trace: a press at 0 s sets First, and if no panel closes, a second press at 0.3 s sets
		// Second and BackButtonPressed quits. A second press at 0.8 s instead resets the timer, so
		// it counts as a new first press.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (isBackButtonPressedFirst) {
				isBackButtonPressedSecond = true;
			}
			isBackButtonPressedFirst = true;
			BackButtonPressed ();
		}
	}

	void BackButtonPressed() {
		clickSound.click();
		Debug.Log("Back");
		Debug.Log("Time: " + timeTillLastBackButtonPressed);
		Debug.Log ("Settings: " + settingsPanel.GetBool ("isHidden"));
		Debug.Log ("Scores: " + scoresOptions.GetBool ("isHidden"));
		Debug.Log ("Play: " + playOptions.GetBool ("isHidden"));
		Debug.Log ("Footer: " + footer.GetBool ("aboutOn")); 
		// An open about panel takes priority: it is closed, both flags are cleared so this press
		// never counts toward quitting, and nothing else runs.
		if (footer.GetBool ("aboutOn")) {
			toggleAbout();
			isBackButtonPressedFirst = false;
			isBackButtonPressedSecond = false;
			return;
		} 
		// These three checks are separate ifs, so one press closes every panel among settings,
		// play options and scores that is both active and shown, and each one closed clears the
		// quit flags.
		if (settingsPanelObject.activeSelf && !settingsPanel.GetBool ("isHidden")) {
			Debug.Log("Settings");
			ToggleSettings ();
			isBackButtonPressedFirst = false;
			isBackButtonPressedSecond = false;
		} if (playOptionsObject.activeSelf && !playOptions.GetBool ("isHidden")) {
			Debug.Log("Play");
			TogglePlay ();
			isBackButtonPressedFirst = false;
			isBackButtonPressedSecond = false;
		} if (scoresOptionsObject.activeSelf && !scoresOptions.GetBool ("isHidden")) {
			Debug.Log("Scores");
			ToggleScores ();
			isBackButtonPressedFirst = false;
			isBackButtonPressedSecond = false;
		}
		// Quitting needs Second set and under half a second elapsed. Once half a second has
		// passed, Second is dropped and the timer restarts from this press.
		if (isBackButtonPressedSecond && timeTillLastBackButtonPressed < 0.5f) {
			isBackButtonPressedFirst = false;//double true
			isBackButtonPressedSecond = false;
			Debug.Log("Quit: " + timeTillLastBackButtonPressed);
			Application.Quit ();
		} else if (isBackButtonPressedFirst && timeTillLastBackButtonPressed >= 0.5f) {
			isBackButtonPressedSecond = false;
			timeTillLastBackButtonPressed = 0.0f;
		}
	}

	/// <summary>
	/// val is the toggle's isOn, so on means muted, and it is saved and applied to both audio
	/// sources.
	/// </summary>
	void VolumeToggle(bool val) {
		PlayerPrefs.SetInt("mute", val ? 1 : 0);
		clickSound.audio.mute = val;
		music.audio.mute = val;
	}
	
	/// <summary>
	/// Volume is saved and applied to the music only, so the click sound keeps its own volume.
	/// </summary>
	void VolumeSlide(float val) {
		PlayerPrefs.SetFloat("volume", val);
		music.audio.volume = val;
	}

	public void StartTutorial() {
		ContainerController.isOnlyTutorial = true;
		Application.LoadLevel ("main");
	}

	/// <summary>
	/// Mode 0 selects moves mode and any other value selects time mode, and the choice reaches the
	/// main scene through static fields on ContainerController.
	/// </summary>
	public void StartGame(int mode) {
		if(mode == 0) {
			ContainerController.type = Helpers.GameMode.MovesMode;
		} else {
			ContainerController.type = Helpers.GameMode.TimeMode;
		}
		ContainerController.isOnlyTutorial = false;
		Application.LoadLevel ("main");
	}

	public void ScoreBoard(string source) {
		ScoreBoardController.source = source;
		// The scoreboard mode is fixed to timer here, and only the source varies with the caller.
		ScoreBoardController.mode = "timer";
		Application.LoadLevel ("ScoreBoardScene");
	}

	/// <summary>
	/// Each call reverses the previous one: the play, scores and settings buttons flip
	/// interactability, and the title, play, scores and footer upsideOut flags flip after the clips
	/// are chosen from their old values.
	/// </summary>
	public void ToggleSettings() {
		settingsPanelObject.SetActive (true);
		playButtonObject.GetComponent<Button> ().interactable = !playButtonObject.GetComponent<Button> ().interactable;
		scoresButtonObject.GetComponent<Button> ().interactable = !scoresButtonObject.GetComponent<Button> ().interactable;
		aboutButtonObject.GetComponent<Button> ().interactable = !aboutButtonObject.GetComponent<Button> ().interactable;

		bool isTitleUpsidedOut = title.GetBool ("upsideOut");
		bool isPlayUpsidedOut = play.GetBool ("upsideOut");
		bool isScoresUpsidedOut = scores.GetBool ("upsideOut");
		bool isFooterUpsidedOut = footer.GetBool ("upsideOut");
		
		bool isSettingsHidden = settings.GetBool ("isHidden");
		bool isSettingsPanelHidden = settingsPanel.GetBool ("isHidden");
	
		// Clips are chosen from the flags read above, before those flags are flipped, so a footer
		// that is currently out plays the in clip and otherwise plays the out clip.
		if (isFooterUpsidedOut) {
			footer.Play("pnlUpsideInAnimation");
		} else {
			footer.Play("pnlUpsideOutAnimation");
		}
		if (isScoresUpsidedOut) {
			scores.Play("scoresUpsideInAnimation");
		} else {
			scores.Play("scoresUpsideOutAnimation");
		}
		if (isPlayUpsidedOut) {
			play.Play("playUpsideInAnimation");
		} else {
			play.Play("playUpsideOutAnimation");
		}

		title.SetBool ("upsideOut", !isTitleUpsidedOut);
		play.SetBool ("upsideOut", !isPlayUpsidedOut);
		scores.SetBool ("upsideOut", !isScoresUpsidedOut);
		footer.SetBool ("upsideOut", !isFooterUpsidedOut);
		// Opening or closing settings always clears the about flag, and the about button ends up
		// interactable in both directions because this assignment follows the earlier flip.
		footer.SetBool ("aboutOn", false);

		settings.SetBool ("isHidden", !isSettingsHidden);
		settingsPanel.SetBool ("isHidden", !isSettingsPanelHidden);
		aboutButtonObject.GetComponent<Button> ().interactable = true;
		settingsButtonObject.GetComponent<Button> ().interactable = !settingsButtonObject.GetComponent<Button> ().interactable;
	}

	/// <summary>
	/// Shows or hides the game-mode options while moving the play, settings and scores buttons the
	/// opposite way, and flips the settings and scores buttons' interactability on each call.
	/// </summary>
	public void TogglePlay() {
		settingsButtonObject.GetComponent<Button> ().interactable = !settingsButtonObject.GetComponent<Button> ().interactable;
		scoresButtonObject.GetComponent<Button> ().interactable = !scoresButtonObject.GetComponent<Button> ().interactable;
		playOptionsObject.SetActive (true);

		bool isScoresHidden = scores.GetBool ("isHidden");
		bool isSettingsHidden = settings.GetBool ("isHidden");
		bool isPlayHidden = play.GetBool ("isHidden");

		// All four flags are read before any is written, so each clip matches the state before
		// this click, and a hidden element plays its show clip.
		bool isPlayOptionHidden = playOptions.GetBool ("isHidden");

		playOptions.SetBool ("isHidden", !isPlayOptionHidden);
		settings.SetBool ("isHidden", !isSettingsHidden);
		play.SetBool ("isHidden", !isPlayHidden);
		scores.SetBool ("isHidden", !isScoresHidden);

		if (isScoresHidden) {
			scores.Play("ScoresBtnShowAnimation");
		} else {
			scores.Play("ScoresBtnHideAnimation");
		}
		if (isSettingsHidden) {
			settings.Play("settingsBtnShowAnimation");
		} else {
			settings.Play("settingsBtnHideAnimation");
		}
		if (isPlayHidden) {
			play.Play("PlayBtnShowAnimation");
		} else {
			play.Play("PlayBtnHideAnimation");
		}
		if (isPlayOptionHidden) {
			playOptions.Play("gameModeShowAnimation");
		} else {
			playOptions.Play("gameModeHideAnimation");
		}
	}

	public void ToggleScores() {
		scoresOptionsObject.SetActive (true);
		// After the negation this variable holds the new hidden state of the scores options. Trace
		// from Start: the flag is true and becomes false, so the settings and play buttons are
		// disabled, the three main buttons are marked hidden and play their hide clips, and the
		// options are marked shown; the next call reverses this.
		bool isScoresOptionsHidden = scoresOptions.GetBool ("isHidden");
		isScoresOptionsHidden = !isScoresOptionsHidden;
		settingsButtonObject.GetComponent<Button> ().interactable = isScoresOptionsHidden;
		playButtonObject.GetComponent<Button> ().interactable = isScoresOptionsHidden;

		scores.SetBool ("isHidden", !isScoresOptionsHidden);
		play.SetBool ("isHidden", !isScoresOptionsHidden);
		settings.SetBool ("isHidden", !isScoresOptionsHidden);
		scoresOptions.SetBool ("isHidden", isScoresOptionsHidden);

		if (isScoresOptionsHidden) {
			scores.Play("ScoresBtnShowAnimation");
			settings.Play("settingsBtnShowAnimation");
			play.Play("PlayBtnShowAnimation");
		} else {
			scores.Play("ScoresBtnHideAnimation");
			settings.Play("settingsBtnHideAnimation");
			play.Play("PlayBtnHideAnimation");
		}
	}

	public void Active(GameObject obj, bool state) {
		obj.SetActive (state);
	}

	/// <summary>
	/// Flips the about panel with the matching clip and resets upsideOut on the footer, and the
	/// settings button is re-enabled whether about opens or closes.
	/// </summary>
	public void toggleAbout() {
		bool aboutOn = footer.GetBool ("aboutOn");
		if (!aboutOn)
			footer.Play ("aboutShowAnimation");
		else
			footer.Play ("aboutHideAnimation");
		footer.SetBool ("aboutOn", !aboutOn);
		footer.SetBool ("upsideOut", false);
		settingsButtonObject.GetComponent<Button> ().interactable = true;
	}

	public void SendEmail() {
		string email = "support@connectme.example";
		// Subject and body are escaped so they can sit in the mailto query string.
		string subject = MyEscapeURL("Connect Me Support");
		string body = MyEscapeURL("Hello Connect Me!\r\n");
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	/// <summary>
	/// Non-empty input is saved, and empty input puts back the saved name; with no name saved,
	/// GetString returns an empty string, so the field stays empty.
	/// </summary>
	public void NameFieldValueChanged(string value) {
		if (value.Length > 0) {
			PlayerPrefs.SetString ("username", value);
		} else {
			string prevName = PlayerPrefs.GetString ("username");
			if (prevName.Length > 0) {
				nameField.text = prevName;
			}
		}
	}

	public void VisitSite() {
		Debug.Log ("A");
		Application.OpenURL ("http://connectme.example/#connect_me");
	}

	public void VisitFBPage() {
		Application.OpenURL ("http://facebook.com/connectmegame");
	}

	public void VisitTwitterPage() {
		Application.OpenURL ("http://twitter.com/connectmegame");
	}

	private string MyEscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}
	
}
