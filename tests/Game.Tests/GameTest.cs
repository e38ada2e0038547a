/*
 * Base class for the game's tests: its constructor resets all shared static state, and its helpers
 * act through Commands, calling Commands.Settle after each action so that assertions see its
 * effects. Tests run one at a time because PlayerPrefs, Host, Input and the other engine classes
 * are static and shared by every test. StartServer starts a ScoreServer and points the kept
 * DataManager at it, and Dispose stops it. Board, Arrange and Drag work on the 6 by 6 grid: Board
 * maps tiles to cells by position, Arrange sets their kinds, and Drag turns cells back into
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the start does, from empty PlayerPrefs, at the main menu.
public abstract class GameTest : IDisposable
{
    protected ScoreServer server;

    protected GameTest()
    {
        // The order matters: the save is cleared before scenes are registered and the kept objects
        // are built, so those objects start from nothing; seed 3 makes Random.Range return the
        // same sequence in every test.
        Host.Reset();
        PlayerPrefs.DeleteAll();
        FacebookGraph.Clear();
        UnityEngine.Random.seed = 3;
        Scenes.Register();
        Scenes.CreateKeptObjects("");
    }

    public void Dispose()
    {
        // Only tests that called StartServer have a server to stop.
        if (server != null) server.Stop();
    }

    protected void StartServer()
    {
        // Port 0 lets the system pick a free loopback port; the probe is stopped at once so that
        // the ScoreServer can take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new ScoreServer(port);
        server.Start();
        // The address ends in a slash, so paths such as upload can be appended to it.
        GameObject.Find("DataManager").GetComponent<GlobalDataManager>().serverAddress = "http://127.0.0.1:" + port + "/";
    }

    protected static void Load(string scene)
    {
        Host.LoadScene(scene);
        Commands.Settle();
    }

    protected static void Click(string name)
    {
        // Fails the test, naming the button, when Commands.Click reports that it could not press
        // it.
        Assert.True(Commands.Click(name), "cannot press " + name);
        Commands.Settle();
    }

    protected static void Back()
    {
        Commands.Back();
        Commands.Settle();
    }

    protected static GameObject Find(string name) { return GameObject.Find(name); }

    protected static string TextOf(string name) { return Find(name).GetComponent<Text>().text; }

    protected static bool Shown(string name) { return Find(name) != null; }

    protected static bool Hidden(string name) { return Find(name).GetComponent<Animator>().GetBool("isHidden"); }

    protected static bool Locked(string name) { return !Find(name).GetComponent<Button>().interactable; }

    protected static bool Banner { get { return AdMobBannerController.bannerView.IsShown; } }

    /// <summary>
    /// Tells the scene by a marker object: UIManager means MainMenu and grid means main; anything
    /// else counts as ScoreBoardScene.
    /// </summary>
    protected static string Scene { get { return Find("UIManager") != null ? "MainMenu" : Find("grid") != null ? "main" : "ScoreBoardScene"; } }

    protected static void LogIn()
    {
        // Calls Init and then Login with the game's permissions directly, without going through
        // the board's button.
        FB.Init(() => { });
        FB.Login("email, user_friends publish_actions");
    }

    // From the menu into a game of that mode, past the tutorial.
    protected static void Play(string modeButton)
    {
        PlayerPrefs.SetInt("gamePlayTutorialKey", 0);
        Load("MainMenu");
        Click("playButtonObject");
        Click(modeButton);
    }

    // The board's tiles by row (0 at the bottom) and column, from their positions.
    protected static ObjectController[,] Board()
    {
        List<ObjectController> tiles = Commands.Tiles();
        // Positions are rounded to two decimals so that float noise cannot split one column into
        // two; the sorted distinct values become the column and row indices.
        List<float> xs = tiles.Select(t => (float)Math.Round(t.transform.position.x, 2)).Distinct().OrderBy(x => x).ToList();
        List<float> ys = tiles.Select(t => (float)Math.Round(t.transform.position.y, 2)).Distinct().OrderBy(y => y).ToList();
        // Any tile count other than 36 fails before the grid is filled.
        Assert.Equal(36, tiles.Count);
        ObjectController[,] board = new ObjectController[6, 6];
        foreach (ObjectController t in tiles)
            board[ys.IndexOf((float)Math.Round(t.transform.position.y, 2)), xs.IndexOf((float)Math.Round(t.transform.position.x, 2))] = t;
        return board;
    }

    // Sets every tile's kind; the pattern (2 row + column) mod 5 leaves no two neighbours alike.
    protected static ObjectController[,] Arrange(Func<int, int, int> kind = null)
    {
        ObjectController[,] board = Board();
        for (int r = 0; r < 6; r++)
            for (int c = 0; c < 6; c++)
                board[r, c].setObjectType((Helpers.ObjectType)(kind == null ? (2 * r + c) % 5 : kind(r, c)));
        return board;
    }

    protected static void Drag(ObjectController[,] board, params (int r, int c)[] cells)
    {
        // Cells are (row, column) pairs into the array from Board, and the drag passes through
        // their positions in the given order.
        Commands.Drag(cells.Select(p => board[p.r, p.c].transform.position).ToArray());
        Commands.Settle();
    }

    /// <summary>
    /// Expects scoreText to read "Score: " followed by a number, so "Score: 120" gives 120.
    /// </summary>
    protected static int Score { get { return int.Parse(TextOf("scoreText").Substring("Score: ".Length)); } }

    /// <summary>
    /// Takes the second space-separated word of modeText, which must be a whole number.
    /// </summary>
    protected static int Counter { get { return int.Parse(TextOf("modeText").Split(' ')[1]); } }
}
