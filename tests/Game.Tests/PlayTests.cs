/*
 * Plays the game scene end to end through timer and moves modes, checking scoring, the clock or
 * move counter, shuffling, pausing, game-over uploads, sharing and display settings. Each test
 * starts a round with Play or Load, fixes tile kinds with Arrange, then drags across board
 * coordinates and reads the score, counter and panels. Pair finds the first matching neighbours on
 * a live board, so tests can make a legal move without knowing the layout. Server and Facebook
 * state is read back after Commands.Wait and Settle have let the round end.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Read fresh on every access, so it follows colour changes made as the clock runs.
    /// </summary>
    static Color Background { get { return Find("backgroundSprite").GetComponent<SpriteRenderer>().color; } }

    // The first two neighbouring tiles of one kind.
    static (int, int)[] Pair(ObjectController[,] b)
    {
        for (int r = 0; r < 6; r++)
            for (int c = 0; c < 6; c++)
            {
                if (r < 5 && b[r, c].Mtype == b[r + 1, c].Mtype) return new[] { (r, c), (r + 1, c) };
                if (c < 5 && b[r, c].Mtype == b[r, c + 1].Mtype) return new[] { (r, c), (r, c + 1) };
            }
        return null;
    }

    static bool HasPair() { return Pair(Board()) != null; }

    /// <summary>
    /// A tile counts as cleared when it is destroyed or when its sprite is hidden.
    /// </summary>
    static bool Cleared(ObjectController tile) { return !tile || !tile.GetComponent<SpriteRenderer>().enabled; }

    [Fact]
    public void FirstGameShowsTheTutorialThenAFullTimedBoard()
    {
        Load("MainMenu");
        Click("playButtonObject");
        Click("timerButton");
        Assert.True(Shown("WelcomeObject"));
        Assert.False(Shown("pauseButton") || Shown("noMoreMovesLabel"));
        Click("SkipTutorialButton");
        Assert.False(Shown("tutorialPnael"));
        Assert.True(Shown("pauseButton"));
        Assert.Equal("Time: 59", TextOf("modeText"));
        Assert.NotNull(Board());
        // 5 * 0.6 + 0.1 = 3.1, compared to three decimal places.
        Assert.Equal(5 * 0.6f + 0.1f, GameObject.Find("rightSide").transform.position.x, 3);
    }

    [Fact]
    public void TimerRoundScoresClearedTilesAndEndsWithTheGameOverPanel()
    {
        Play("timerButton");
        // Row 0 is all kind 4. Other rows use (2r+c)%5, so row 1 reads 2,3,4,0,1,2.
        ObjectController[,] b = Arrange((r, c) => r == 0 ? 4 : (2 * r + c) % 5);
        Drag(b, (0, 0));
        Assert.Equal(0, Score);
        Assert.False(Cleared(b[0, 0]));
        // Stepping back to (0,1) drops (0,2) from the chain, so only two tiles score.
        Drag(b, (0, 0), (0, 1), (0, 2), (0, 1));
        Assert.Equal(2, Score);
        Assert.False(Cleared(b[0, 2]));
        Assert.True(Cleared(b[0, 1]));
        b = Arrange((r, c) => r == 0 ? 4 : (2 * r + c) % 5);
        Drag(b, (0, 0), (0, 1), (0, 2), (0, 3), (0, 4));
        // A five-tile chain scores 5 * 2 = 10 on top of the earlier 2.
        Assert.Equal(2 + 5 * 2, Score);
        Assert.NotNull(Board());

        Commands.Wait(60);
        Commands.Settle();
        Assert.False(Hidden("gameOverPanel"));
        Assert.Equal("12", TextOf("gameOverScoreLabel"));
        Assert.Equal("Guest", TextOf("gameOverNameLabel"));
        Assert.True(Shown("newHighScorelabel"));
        // Index 2 of the stored entry holds the score, matching the array checked next.
        Assert.Equal("12", Helpers.GetScoreOf(1, Helpers.GameMode.TimeMode)[2]);
        Assert.Equal(new[] { "-1", "Guest", "12", "High", "Timer" }, PlayerPrefsX.GetStringArray("updateHighScoreTimerData"));
    }

    [Fact]
    public void MovesRoundCountsClearingMovesAndEndsAtZero()
    {
        LogIn();
        Play("movesButton");
        Assert.Equal(40, Counter);
        // The 2x2 block forms a closed loop. A loop is expected to leave the move count at 40.
        ObjectController[,] b = Arrange((r, c) => r < 2 && c < 2 ? 4 : (2 * r + c) % 5);
        Drag(b, (0, 0), (0, 1), (1, 1), (1, 0), (0, 0));
        Assert.Equal(40, Counter);
        // Under (2r+c)%5, horizontal neighbours differ by 1 and vertical ones by 2 mod 5. The only
        // pair is (5,0) with (5,1). Dragging (0,0) to (1,0) joins kinds 0 and 2, which must not
        // use a move.
        b = Arrange((r, c) => r == 5 && c == 0 ? 1 : (2 * r + c) % 5);
        Drag(b, (0, 0), (1, 0));
        Assert.Equal(40, Counter);
        Assert.False(Cleared(b[0, 0]));
        // The counter is only checked while moves remain, because the last move ends the round.
        for (int moves = 40; moves > 0; moves--)
        {
            while (Shown("noMoreMovesLabel")) Commands.Wait(0.1f);
            Drag(Board(), Pair(Board()));
            if (moves > 1) Assert.Equal(moves - 1, Counter);
        }
        Assert.False(Hidden("gameOverPanel"));

        // After a new high score in moves mode, sharing opens the local board.
        Click("shareButton");
        Assert.Contains("in Moves Mode.", FacebookGraph.Posts.Single());
        Assert.Equal("Local", TextOf("ModeLabel"));
    }

    [Fact]
    public void ClosingALoopClearsEveryTileOfThatKindAndAddsTwoSeconds()
    {
        Play("timerButton");
        ObjectController[,] b = Arrange((r, c) => r < 2 && c < 2 ? 4 : (2 * r + c) % 5);
        // Besides the 2x2 block, (2r+c)%5 gives seven more kind-4 tiles, so kind is 11 and the
        // expected score is 11 * (11/5 + 1) = 33.
        int kind = b.Cast<ObjectController>().Count(t => t.Mtype == 4);
        int before = Counter;
        Drag(b, (0, 0), (0, 1), (1, 1), (1, 0), (0, 0));
        Assert.Equal(kind * (kind / 5 + 1), Score);
        Assert.True(b.Cast<ObjectController>().All(t => t.Mtype != 4 || Cleared(t)));
        // The range allows the clock to tick once during the drag.
        Assert.InRange(Counter, before + 1, before + 2);
    }

    [Fact]
    public void BoardWithoutPairsIsShuffledBehindTheNoMoreMovesLabel()
    {
        Play("timerButton");
        // Clearing the only pair, (5,0) with (5,1), leaves a board with no moves.
        ObjectController[,] b = Arrange((r, c) => r == 5 && c == 0 ? 1 : (2 * r + c) % 5);
        // A fixed seed makes the shuffle repeatable.
        UnityEngine.Random.seed = 1;
        Commands.Drag(b[5, 0].transform.position, b[5, 1].transform.position);
        Commands.Wait(0.5f);
        Assert.True(Shown("noMoreMovesLabel"));
        Assert.True(Locked("scoresButton"));
        Commands.Wait(0.6f);
        Assert.False(Shown("noMoreMovesLabel"));
        Assert.False(Locked("scoresButton"));
        Assert.True(HasPair());
    }

    [Fact]
    public void PauseStopsTheClockAndAsksBeforeRestartOrExit()
    {
        Play("timerButton");
        Drag(Board(), Pair(Board()));
        Assert.True(Score > 0);
        Click("pauseButton");
        int time = Counter;
        // A paused clock must not move over two seconds.
        Commands.Wait(2);
        Assert.Equal(time, Counter);
        Click("restartButton");
        Assert.False(Hidden("restartConfirmation"));
        Click("restartNoButton");
        Assert.True(Hidden("restartConfirmation"));
        Click("restartButton");
        Click("restartYesButton");
        Assert.True(Hidden("pauseMenu"));
        Assert.Equal(0, Score);
        Assert.Equal(59, Counter);
        Assert.True(HasPair());

        // Back while playing is expected to open the exit confirmation on top of the pause menu.
        Back();
        Assert.False(Hidden("pauseMenu"));
        Assert.False(Hidden("exitConfirmation"));
        Click("exitNoButton");
        Assert.True(Hidden("exitConfirmation"));
        Click("exitButton");
        Click("exitYesButton");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public async Task GameOverUploadsTheScoreToTheServer()
    {
        StartServer();
        Play("timerButton");
        Drag(Board(), Pair(Board()));
        Commands.Wait(60);
        Commands.Settle();
        // The stored user id and a cleared require flag show that the upload finished.
        Assert.Equal(1, PlayerPrefs.GetInt("user_id_key"));
        Assert.Equal(0, PlayerPrefs.GetInt("updateHighScoreRequire"));
        // Reads the all-time Timer board from the configured server address.
        string board = await new HttpClient().GetStringAsync(Find("DataManager").GetComponent<GlobalDataManager>().serverAddress + "scores?mode=Timer&period=all");
        Assert.Contains("\"score\":\"" + Score + "\"", board);
    }

    [Fact]
    public void ShareWhenLoggedInPostsTheScoreAndOpensTheFacebookBoard()
    {
        LogIn();
        Play("timerButton");
        Drag(Board(), Pair(Board()));
        Commands.Wait(60);
        Commands.Settle();
        string score = TextOf("gameOverScoreLabel");
        Click("shareButton");
        Assert.Equal("I Just did " + score + " in Timer Mode.\nCan you do better?", FacebookGraph.Posts.Single());
        Assert.Equal("Facebook", TextOf("ModeLabel"));
    }

    [Fact]
    public void LowQualityDropsParticlesAndColoursTheBackgroundByTimeLeft()
    {
        Play("timerButton");
        Assert.All(Commands.Tiles(), t => Assert.NotNull(t.GetComponentInChildren<ParticleSystem>()));
        // At normal quality the background colour is fixed. At low quality it is green at the
        // start, yellow after 29 seconds and red after 44.
        Assert.Equal(new Color(0.4f, 0.4f, 0.4f, 0.6f), Background);

        PlayerPrefs.SetString("graphics_quality", "Low");
        Play("timerButton");
        Assert.All(Commands.Tiles(), t => Assert.Null(t.GetComponentInChildren<ParticleSystem>()));
        Assert.Equal(new Color(0, 1, 0, 0.4f), Background);
        Commands.Wait(29);
        Assert.Equal(new Color(1, 1, 0, 0.4f), Background);
        Commands.Wait(15);
        Assert.Equal(new Color(1, 0, 0, 0.4f), Background);
    }

    [Fact]
    public void ScoresButtonOpensFacebookWhenLoggedInElseGlobal()
    {
        // Logged out, the scores button opens the Global board. After logging in it opens the
        // Facebook board.
        Play("timerButton");
        Click("scoresButton");
        Assert.Equal("Global", TextOf("ModeLabel"));
        LogIn();
        Play("timerButton");
        Click("scoresButton");
        Assert.Equal("Facebook", TextOf("ModeLabel"));
    }

    [Fact]
    public void BannerShowsOnlyInTheGame()
    {
        Load("MainMenu");
        Assert.False(Banner);
        Play("timerButton");
        Assert.True(Banner);
        Click("scoresButton");
        Assert.False(Banner);
    }
}
