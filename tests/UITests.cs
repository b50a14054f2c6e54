/*
 * Drives the UI handlers through typed command scripts and checks the options, sound, leaderboard,
 * cross-promotion, save-me and score screens. The race tests use race: it waits out the start,
 * presses Play, then repeats a command chunk for about RaceSeconds. That lets the test catch the
 * save-me panel or the end of the race whenever it comes, and then appends a tail. The checks read
 * numbers and labels from show blocks, audio state and saved prefs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// The UI handlers' jobs, each driven with typed commands (see Host). A race ends on its own, in some 75 to
// 140 game seconds whatever the seed; the race tests repeat their commands for RaceSeconds.
public class UITests
{
    /// <summary>
    /// Well beyond the longest race, so the repeated commands still run when it ends.
    /// </summary>
    private const float RaceSeconds = 300;

    private static string repeat(string commands, float seconds)
    {
        // The count is truncated: 300 / 3.5 = 85.7 gives 85 repetitions, about 297.5 s; 2.5 gives
        // 120 and 0.5 gives 600.
        return string.Concat(Enumerable.Repeat(commands, (int)(RaceSeconds / seconds)));
    }

    /// A race without the tutorial, the commands repeated while it lasts, then the tail.
    private static string race(string commands, float seconds, string file, string tail = "")
    {
        // Waits 4.5 s before Play so the start is over.
        string output = Host.Run("wait 4.5\nclick Play\n" + repeat(commands, seconds) + tail, new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = file });
        Assert.DoesNotContain("[error]", output);
        return output;
    }

    [Fact]
    public void SoundSwitchesOffAndOnIsSavedAndStopsAndStartsTheMusic()
    {
        string file = Host.TempPrefs();
        // Two runs share one file. The first turns sound off and saves 0, and the second starts
        // silent and turns it back on, saving 1.
        foreach (int sound in new[] { 0, 1 })
        {
            string output = Host.Run("wait 3\nshow\nclick Options\nclick Sound\nshow", new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = file });
            Assert.DoesNotContain("[error]", output);
            List<string> s = Host.Shows(output);
            // Before the click, audio follows the state saved by the run before; after it, audio
            // is the opposite.
            Assert.Equal(sound == 0 ? "audio playing: music" : "audio paused", Host.Audio(s[0]));
            Assert.Equal(sound == 0 ? "audio paused" : "audio playing: music", Host.Audio(s[1]));
            Assert.Equal(sound, Host.Saved(file)["Sound"].GetInt32());
        }
    }

    [Fact]
    public void SaveMeByVideoStopsTheCountdownThenTheRaceGoesOnWithAddedTime()
    {
        // Each round waits 2.5 s, shows, taps SaveMe, waits 1 s and shows again, until a tap lands
        // on the open save-me panel.
        string output = race("wait 2.5\nshow\nclick SaveMe\nwait 1\nshow\n", 3.5f, Host.TempPrefs("{\"TutorialDone\":1}"));
        List<string> b = Host.Blocks(output);
        // The first tap that started the rewarded video.
        int click = b.FindIndex(x => x.StartsWith("click SaveMe\n[heyzap] rewarded video \"save-me\" shows"));
        Assert.True(click > 0, "no save-me video in:\n" + output);
        List<string> s = b.Skip(click - 1).Where(x => x.StartsWith("show\n")).Take(5).ToList();
        // s[0] just before the tap, s[1] 1 s into the video, s[2] 1.5 s and s[4] 5 s after the video.
        Assert.Equal("0", Regex.Match(s[0], "label Time \"(\\d+)\"").Groups[1].Value);
        int timer = (int)Host.Number(s[0], "label SaveMeTimer \"(\\d)\"");
        Assert.InRange(timer, 1, 5);
        // The same digit 1 s into the video means the countdown stopped while it played.
        Assert.Equal(timer, (int)Host.Number(s[1], "label SaveMeTimer \"(\\d)\""));
        Assert.Equal("audio paused", Host.Audio(s[1]));
        Assert.DoesNotContain("PanelSaveMe", s[2]);
        Assert.Contains("label CowntDown", s[2]);
        // After the video the clock is running again with between 1 and 40 s.
        Assert.InRange((int)Host.Number(s[2], "label Time \"(\\d+)\""), 1, 10 + 30);
        Assert.DoesNotContain("CowntDown", s[4]);
        int distance = (int)Host.Number(s[4], "distance (\\d+) m");
        // Over 20 m gained between the two samples means the race went on.
        Assert.True(distance > (int)Host.Number(s[2], "distance (\\d+) m") + 20, "the race goes on:\n" + s[2] + s[4]);
        // The on-screen distance may trail the player's distance by up to 2 m.
        Assert.InRange((int)Host.Number(s[4], "label Distance \"(\\d+)\""), distance - 2, distance);
        Assert.True((int)Host.Number(s[4], "label Time \"(\\d+)\"") > 0, s[4]);
    }

    [Fact]
    public void TheSaveMeCountdownRunsFromFiveAndThenTheScoreOpens()
    {
        // One show every 0.5 s through the whole race.
        List<string> s = Host.Shows(race("wait 0.5\nshow\n", 0.5f, Host.TempPrefs("{\"TutorialDone\":1}")));
        int first = s.FindIndex(x => Regex.IsMatch(x, "label SaveMeTimer \"\\d\"")); // the timer's text is set a frame after the panel opens
        Assert.True(first > 0, "no save-me panel");
        // Only the shows while the save-me panel is up.
        List<int> timer = s.Skip(first).TakeWhile(x => x.Contains("panel PanelSaveMe\n")).Select(x => (int)Host.Number(x, "label SaveMeTimer \"(\\d)\"")).ToList();
        Assert.Equal(5, timer.First());
        Assert.Equal(1, timer.Last());
        Assert.Equal(timer.OrderByDescending(t => t), timer);
        // From 9 to 11 half-second samples, so the countdown lasts about 5 s.
        Assert.InRange(timer.Count, 9, 11);
        // The show right after the last timer sample has the score panel.
        Assert.Contains("panel PanelScore\n", s[first + timer.Count]);
    }

    [Fact]
    public void TheScoreCountsUpMarksANewHighscoreAndTheMenuShowsIt()
    {
        // A highscore of 20 lets any real score beat it.
        string file = Host.TempPrefs("{\"TutorialDone\":1,\"Highscore\":20}");
        List<string> b = Host.Blocks(race("wait 2\nclick Loser\nwait 0.5\nshow\n", 2.5f, file, "click Menu\nwait 0.5\nshow"));
        // Clicks made while the Loser button isn't active print "no active"; the first click that
        // lands ends the race.
        int loser = b.FindIndex(x => x.StartsWith("click Loser\n") && !x.Contains("no active"));
        Assert.True(loser > 0, "the race was not lost");
        List<string> s = b.Skip(loser).Where(x => x.StartsWith("show\n")).ToList();
        // s[0] 0.5 s into the count, s[1] 3 s; the last one on the menu.
        int half = (int)Host.Number(s[0], "label ScoreCount \"(\\d+)\"");
        int total = (int)Host.Number(s[1], "label ScoreCount \"(\\d+)\"");
        // The count must still be rising between 0.5 s and 3 s.
        Assert.True(half > 0 && half < total, half + " before " + total);
        Assert.Contains("sprite NewHighScore\n", s[0]);
        Assert.Matches("\\bscore\\b", Host.Audio(s[0]));
        // The score sound plays during the count and has stopped by 3 s.
        Assert.DoesNotMatch("\\bscore\\b", Host.Audio(s[1]));
        // The saved highscore equals the final count.
        Assert.Equal(total, Host.Saved(file)["Highscore"].GetInt32());
        Assert.DoesNotContain("PanelScore", s.Last());
        // Back on the menu, the highscore label sits right below the panel line and shows the new
        // total.
        Assert.Contains("panel PanelSelect\n  label Highscore \"" + total + "\"\n", s.Last());
    }

    [Fact]
    public void OptionsOpenAndClose()
    {
        string output = Host.Run("wait 3\nclick Options\nshow\nclick CloseOptions\nshow");
        Assert.DoesNotContain("[error]", output);
        List<string> s = Host.Shows(output);
        Assert.Contains("panel PanelOptions\n  button Sound\n  button Leaderboard\n", s[0]);
        Assert.DoesNotContain("PanelOptions", s[1]);
        Assert.Contains("  button Options\n", s[1]);
    }

    [Fact]
    public void TheLeaderboardShowsWhenSignedInElseAfterSignIn()
    {
        // With these prefs no leaderboard is shown, and the click saves the wish as
        // ShowingLeaderboard 1.
        string notSignedIn = Host.TempPrefs("{\"PlayerConnectionAttemps\":3,\"PlayerConnected\":0}");
        string output = Host.Run("wait 3\nclick Options\nclick Leaderboard\nwait 1\nbackground", new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = notSignedIn });
        Assert.DoesNotContain("[error]", output);
        Assert.DoesNotContain("leaderboard \"", output);
        Assert.Equal(1, Host.Saved(notSignedIn)["ShowingLeaderboard"].GetInt32());

        // With the wish saved, the start signs in and shows the leaderboard before the first
        // command, then clears the wish.
        string wished = Host.TempPrefs("{\"ShowingLeaderboard\":1}");
        output = Host.Run("wait 3\nclick Options\nclick Leaderboard", new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = wished });
        Assert.DoesNotContain("[error]", output);
        List<string> b = Host.Blocks(output);
        Assert.Matches("signed in\n\\[android\\] leaderboard \"[^\"]+\": best score 0\n", output.Substring(0, output.IndexOf("> wait 3")));
        Assert.Equal(0, Host.Saved(wished)["ShowingLeaderboard"].GetInt32());
        // Once signed in, the click shows the leaderboard at once.
        Assert.Matches("^click Leaderboard\n\\[android\\] leaderboard \"[^\"]+\": best score 0\n", b.Last());
    }

    [Fact]
    public void TheCrossPromotionIconOpensTheSavedUrl()
    {
        string file = Host.TempPrefs();
        string output = Host.Run("wait 3\nclick CrossPromotion\nbackground", new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = file });
        Assert.DoesNotContain("[error]", output);
        // No promotions file is given here, so the url comes from what the run itself saved.
        string url = Host.Saved(file)["UrlIconCrossPromotion0"].GetString();
        Assert.StartsWith("https://", url);
        Assert.Contains("> click CrossPromotion\n[app] open url " + url + "\n", output);
    }
}
