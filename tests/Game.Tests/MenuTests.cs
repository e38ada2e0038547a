/*
 * Checks the main menu: that saved settings are shown and applied to the music at start, that the
 * settings panel writes name, volume, mute and graphics quality back to PlayerPrefs, and the
 * opening and closing of its panels, the double back press that quits, the about links and the
 * tutorial started from settings. Menu gives the loaded scene's UIManager for reading its fields,
 * and Sound gives an object's AudioSource through GameObject.audio. Each test seeds any prefs
 * before loading MainMenu itself, so the values are in place when the scene starts.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    static UIManager Menu { get { return Find("UIManager").GetComponent<UIManager>(); } }

    static AudioSource Sound(string name) { return GameObject.Find(name).audio; }

    [Fact]
    public void MenuStartShowsTheSavedSettingsAndPlaysTheMusic()
    {
        PlayerPrefs.SetString("username", "Ann");
        PlayerPrefs.SetFloat("volume", 0.3f);
        // mute is saved as 1, so the toggle starts on and the music plays muted at the saved
        // volume; no banner is shown on the menu.
        PlayerPrefs.SetInt("mute", 1);
        Load("MainMenu");
        Assert.Equal("Ann", Menu.nameField.text);
        Assert.Equal(0.3f, Menu.volumeSlider.value);
        Assert.True(Menu.volumeToggle.isOn);
        Assert.True(Sound("background_music").isPlaying);
        Assert.True(Sound("background_music").mute);
        Assert.Equal(0.3f, Sound("background_music").volume);
        Assert.False(Banner);
    }

    [Fact]
    public void SettingsSaveTheNameVolumeMuteAndGraphicsQuality()
    {
        Load("MainMenu");
        Click("settingsButtonObject");
        // Commands.Type reports whether the field could be typed into, and the name is saved as
        // typed.
        Assert.True(Commands.Type("nameField", "Bob"));
        Assert.Equal("Bob", PlayerPrefs.GetString("username"));
        // An empty name is not taken: the field keeps the last saved name.
        Assert.True(Commands.Type("nameField", ""));
        Assert.Equal("Bob", Menu.nameField.text);
        Assert.True(Commands.Slide("volumeSlider", 0.25f));
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("volume"));
        Assert.Equal(0.25f, Sound("background_music").volume);
        // Mute covers both the music and the click sound.
        Click("volumeToggle");
        Assert.Equal(1, PlayerPrefs.GetInt("mute"));
        Assert.True(Sound("background_music").mute && Sound("click_sound").mute);
        // Before any choice the quality already reads High, and choosing Low turns the High toggle
        // off.
        Assert.Equal("High", PlayerPrefs.GetString("graphics_quality"));
        Click("Low");
        Assert.Equal("Low", PlayerPrefs.GetString("graphics_quality"));
        Assert.False(Find("High").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void ClickingTheChosenQualityAgainKeepsIt()
    {
        PlayerPrefs.SetString("graphics_quality", "Low");
        Load("MainMenu");
        Click("settingsButtonObject");
        // Clicking the toggle that is already on must not turn it off or change the saved value.
        Click("Low");
        Assert.True(Find("Low").GetComponent<Toggle>().isOn);
        Assert.False(Find("High").GetComponent<Toggle>().isOn);
        Assert.Equal("Low", PlayerPrefs.GetString("graphics_quality"));
    }

    [Fact]
    public void PanelsOpenAndCloseAndTwoQuickBackPressesQuit()
    {
        Load("MainMenu");
        Click("playButtonObject");
        // An open panel locks the other menu buttons; pressing its own button again closes it.
        Assert.False(Hidden("playOptionsObject"));
        Assert.True(Locked("settingsButtonObject"));
        Click("playButtonObject");
        Assert.True(Hidden("playOptionsObject"));
        Click("scoresButtonObject");
        Assert.False(Hidden("scoresOptionsObject"));
        Assert.True(Locked("playButtonObject"));
        // The back key closes whichever panel is open, without quitting.
        Back();
        Assert.True(Hidden("scoresOptionsObject"));
        Click("settingsButtonObject");
        Assert.False(Hidden("settingsPanelObject"));
        Back();
        Assert.True(Hidden("settingsPanelObject"));
        Assert.False(Host.QuitCalled);

        // Commands is called directly here, so no Settle runs between presses. Presses 0.6 s apart
        // do not quit, but the next press 0.3 s after the second one does, so the allowed gap lies
        // between 0.3 and 0.6 s.
        Commands.Back();
        Commands.Wait(0.6f);
        Commands.Back();
        Assert.False(Host.QuitCalled);
        Commands.Wait(0.3f);
        Commands.Back();
        Assert.True(Host.QuitCalled);
    }

    [Fact]
    public void AboutLinksOpenMailAndPages()
    {
        Load("MainMenu");
        Click("aboutButtonObject");
        // Each link button records its address in Host.OpenedUrls in click order; the mail link
        // carries a URL-encoded subject and body.
        foreach (string link in new[] { "emailButton", "siteButton", "facebookPageButton", "twitterButton" }) Click(link);
        Assert.Equal(new[] {
            "mailto:support@connectme.example?subject=Connect%20Me%20Support&body=Hello%20Connect%20Me!%0D%0A",
            "http://connectme.example/#connect_me", "http://facebook.com/connectmegame", "http://twitter.com/connectmegame" }, Host.OpenedUrls);
    }

    [Fact]
    public void TutorialFromTheMenuStepsThroughAndReturns()
    {
        Load("MainMenu");
        Click("settingsButtonObject");
        Click("tutorialButton");
        // The tutorial started from settings runs in the main scene, without its skip button or
        // the pause button.
        Assert.Equal("main", Scene);
        Assert.False(Shown("SkipTutorialButton"));
        Assert.False(Shown("pauseButton"));
        string[] panels = { "Welcome", "First", "Second", "Third", "Fourth", "Fifth", "Sixth", "Seventh" };
        for (int i = 0; i < panels.Length; i++)
        {
            // Each panel's button hides that panel and shows the next; the last panel is named
            // Eigth, spelled as in the scene.
            Click(panels[i] + "Button");
            Assert.True(Hidden(panels[i] + "Object"));
            Assert.False(Hidden((i + 1 < panels.Length ? panels[i + 1] : "Eigth") + "Object"));
        }
        // After the last step, the Welcome object can no longer be found.
        Assert.False(Shown("WelcomeObject"));
        Assert.Equal("Ok, Thanks", TextOf("EndTutorialText"));
        Click("EigthButton");
        Assert.Equal("MainMenu", Scene);
        // GetInt is given a default of 1 here, so the test gets 0 only if finishing the tutorial
        // stored the key as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("gamePlayTutorialKey", 1));
    }
}
