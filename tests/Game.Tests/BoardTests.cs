/*
 * Drives the score board scene from the main menu and checks its three boards: local tables kept
 * in PlayerPrefs, a global board fed by a ScoreServer on loopback, and a Facebook board fed by
 * FacebookGraph. Each test first seeds state (PlayerPrefs, server uploads, graph players), then
 * opens a board with Open and reads rows with Row. Clicks and back presses go through GameTest,
 * which settles the game after each one, so the assertions right after Open expect the board
 * already filled.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoardTests : GameTest
{
    /// <summary>
    /// Always starts from a fresh MainMenu load, so it works even after a test has left the board;
    /// the prefix picks localButton, globalButton or facebookButton.
    /// </summary>
    static void Open(string board)
    {
        Load("MainMenu");
        Click("scoresButtonObject");
        Click(board + "Button");
    }

    // A row's rank, name and score.
    static string Row(int n)
    {
        List<string> parts = new List<string>();
        // Cells are joined in child order; an empty row reads "-- -- --", and the player's own row
        // has "(you)" after the name, as the tests below expect.
        foreach (Transform cell in Find("rank" + n).transform) parts.Add(cell.GetComponent<Text>().text);
        return string.Join(" ", parts);
    }

    [Fact]
    public void LocalBoardListsEachModesTable()
    {
        // Two players save into the time table under different names; the eleven-letter name shows
        // cut to its first ten letters on the board.
        PlayerPrefs.SetString("username", "Alexandrina");
        Helpers.UpdateScoresWith(30, Helpers.GameMode.TimeMode);
        PlayerPrefs.SetString("username", "Bo");
        Helpers.UpdateScoresWith(50, Helpers.GameMode.TimeMode);
        // This moves score is saved after the second name is set, so it belongs to that player.
        Helpers.UpdateScoresWith(7, Helpers.GameMode.MovesMode);
        Open("local");
        Assert.Equal("Local", TextOf("ModeLabel"));
        Assert.Equal("1 Bo 50", Row(1));
        Assert.Equal("2 Alexandrin 30", Row(2));
        Assert.Equal("-- -- --", Row(3));
        // row1Right switches the board to the moves table and row1Left back to the time table.
        Click("row1Right");
        Assert.Equal("1 Bo 7", Row(1));
        Assert.Equal("-- -- --", Row(2));
        Click("row1Left");
        Assert.Equal("1 Bo 50", Row(1));
        Assert.False(PlayerPrefs.HasKey("None"));

        // With every table gone, the board shows the empty message and creates no row objects at
        // all.
        PlayerPrefs.DeleteAll();
        Open("local");
        Assert.Equal("No Scores Available in this section.", TextOf("logMessage"));
        Assert.False(Shown("rank1"));
    }

    [Fact]
    public void LocalTableKeepsTheElevenBest()
    {
        // Scores 10 to 110 fill the eleven places of the table, and each one is accepted.
        for (int score = 1; score <= 11; score++) Assert.True(Helpers.UpdateScoresWith(score * 10, Helpers.GameMode.TimeMode));
        // A full table refuses a score equal to its lowest (10), but takes 15, which pushes 10 out
        // and becomes rank 11; with no username set, the name is Guest.
        Assert.False(Helpers.UpdateScoresWith(10, Helpers.GameMode.TimeMode));
        Assert.True(Helpers.UpdateScoresWith(15, Helpers.GameMode.TimeMode));
        Assert.Equal(new List<string> { "11", "Guest", "15" }, Helpers.GetScoreOf(11, Helpers.GameMode.TimeMode));
        // There is never a twelfth rank, and an untouched mode has no rank 1.
        Assert.Null(Helpers.GetScoreOf(12, Helpers.GameMode.TimeMode));
        Assert.Null(Helpers.GetScoreOf(1, Helpers.GameMode.MovesMode));
    }

    [Fact]
    public async Task GlobalBoardSendsTheWaitingScoreAndShowsTheServersBoards()
    {
        StartServer();
        // The server clock is set eight days back for this one upload only; the first board then
        // leaves the old score out, and the second board lists it.
        server.Clock = () => DateTime.UtcNow.AddDays(-8);
        string address = Find("DataManager").GetComponent<GlobalDataManager>().serverAddress;
        FormUrlEncodedContent old = new FormUrlEncodedContent(new Dictionary<string, string> { { "id", "-1" }, { "name", "Old Timer" }, { "score", "900" }, { "quality", "High" }, { "mode", "Timer" } });
        (await new HttpClient().PostAsync(address + "upload", old)).EnsureSuccessStatusCode();
        server.Clock = () => DateTime.UtcNow;
        // A score waiting to be sent: the require flag plus its fields, stored as a string array
        // through PlayerPrefsX.
        PlayerPrefs.SetInt("updateHighScoreRequire", 1);
        PlayerPrefsX.SetStringArray("updateHighScoreTimerData", new[] { "-1", "Ann", "40", "High", "Timer" });

        Open("global");
        Assert.Equal("Global", TextOf("ModeLabel"));
        // Opening the board sends the waiting score: the test expects id 2 stored for the player
        // and the require flag cleared.
        Assert.Equal(2, PlayerPrefs.GetInt("user_id_key"));
        Assert.Equal(0, PlayerPrefs.GetInt("updateHighScoreRequire"));
        Assert.Equal("1 Ann(you) 40", Row(1));
        Assert.Equal("-- -- --", Row(2));
        Click("row2Right");
        // Names show only their first word, so the two-word name of the old upload reads Old.
        Assert.Equal("1 Old 900", Row(1));
        Assert.Equal("2 Ann(you) 40", Row(2));
        Click("row1Right");
        Assert.StartsWith("No Scores Available", TextOf("logMessage"));

        // With an empty server address, the reopened board shows the no-scores message instead of
        // rows.
        Find("DataManager").GetComponent<GlobalDataManager>().serverAddress = "";
        Back();
        Open("global");
        Assert.StartsWith("No Scores Available", TextOf("logMessage"));
    }

    [Fact]
    public void FacebookBoardLogsInPostsTheBestScoreAndInvites()
    {
        FacebookGraph.AddPlayer("2", "Kim Lee", 80);
        FacebookGraph.Friends.Add("2");
        // The best local time score, 50, is what logging in from the board is expected to post to
        // the graph.
        Helpers.UpdateScoresWith(50, Helpers.GameMode.TimeMode);
        Open("facebook");
        Assert.Equal("You are Not Connected with facebook.", TextOf("logMessage"));
        // After login the rows list the friend above the player, and the message is no longer
        // shown.
        Click("fbLogButton");
        Assert.Equal(50, FacebookGraph.scores[FacebookGraph.PlayerId]);
        Assert.Equal("1 Kim 80", Row(1));
        Assert.Equal("2 Sam(you) 50", Row(2));
        Assert.False(Shown("logMessage"));
        // The graph holds one friend, so the invitation reports 1.
        Click("invitationButton");
        Assert.Equal("Invitation Successfully sent to 1 friends.", TextOf("InvitationResultText"));
        Click("InvitationResultDoneButton");
        // Done hides the result panel through its Animator's isHidden flag rather than removing
        // it.
        Assert.True(Find("InvitationResultObject").GetComponent<Animator>().GetBool("isHidden"));
    }

    [Fact]
    public void FacebookKeepsAStoredScoreThatIsNotLower()
    {
        // A stored score of 60 beats the local 50, so opening the board leaves 60 in place and
        // shows it.
        FacebookGraph.AddPlayer(FacebookGraph.PlayerId, FacebookGraph.PlayerName, 60);
        Helpers.UpdateScoresWith(50, Helpers.GameMode.TimeMode);
        LogIn();
        Open("facebook");
        Assert.Equal(60, FacebookGraph.scores[FacebookGraph.PlayerId]);
        Assert.Equal("1 Sam(you) 60", Row(1));
    }

    [Fact]
    public void FacebookBoardShowsThePlayerLastWhenNotAmongTheScores()
    {
        FacebookGraph.AddPlayer("2", "Kim Lee", 80);
        // The player has no stored score here, so only the friend fills rank 1, and the player
        // appears in the last row, 11, with N/A as rank.
        LogIn();
        Open("facebook");
        Assert.Equal("1 Kim 80", Row(1));
        Assert.Equal("-- -- --", Row(2));
        Assert.StartsWith("N/A", Row(11));
    }

    [Fact]
    public void FacebookLoginWithoutAPermissionLogsOut()
    {
        // Declining publish_actions counts as a failed login: the game logs out and shows the
        // login button again.
        FacebookGraph.Declined.Add("publish_actions");
        Open("facebook");
        Click("fbLogButton");
        Assert.False(FB.IsLoggedIn);
        Assert.StartsWith("Failed to connect with facebook.", TextOf("logMessage"));
        Assert.True(Shown("fbLogButton"));
        FacebookGraph.Declined.Clear();
        LogIn();
        // An unreachable graph makes an existing login fail when the board opens, with the same
        // message.
        FacebookGraph.Unreachable = true;
        Open("facebook");
        Assert.False(FB.IsLoggedIn);
        Assert.StartsWith("Failed to connect with facebook.", TextOf("logMessage"));
    }

    [Fact]
    public void BackButtonAndBackKeyLeaveTheBoard()
    {
        Open("local");
        Click("otherBackButton");
        Assert.Equal("MainMenu", Scene);
        Open("global");
        Back();
        Assert.Equal("MainMenu", Scene);
        Open("facebook");
        Click("fbBackButton");
        Assert.Equal("MainMenu", Scene);
    }
}
