/*
 * These xUnit tests drive the game through the Harness helpers and then check screens, dialogs and
 * values stored through AY_Data. Harness.StartGame and Harness.Fresh start or reset the game.
 * Passing a folder taken from Application.persistentDataPath makes a later start read the data an
 * earlier one wrote. One test runs Program.Main on scripted console input, and afterwards it puts
 * back console output and Actions.RunFrames. ForgetUpdate resets private static fields of
 * AY_RalbeVex by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using RalbeVex.Public;
using SimpleJSON;
using SYVORIX.UIFrame;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartReachesHomeScreen()
    {
        AY_ViewManager views = Harness.StartGame();
        Assert.Equal("HomeScreen", views.GetCurrScreenName());
    }

    [Fact]
    public void LoadingTheLocalRecordAnswersItsCaller()
    {
        Harness.StartGame();
        bool? loaded = null;
        // The callback must run before InitData returns, because Assert.True fails when loaded is
        // still null.
        GameApp.player.InitData(false, ok => loaded = ok);
        Assert.True(loaded);
    }

    [Fact]
    public void TheFirstStartKeepsTodayAsTheLastOpenDate()
    {
        Harness.StartGame();
        // The expected value is today's UTC date formatted as yyyyMMdd, so the stored date must
        // use the same clock and format.
        Assert.Equal(DateTime.UtcNow.ToString("yyyyMMdd"), AY_Data.GetString("sys", "last_open_date"));
    }

    [Fact]
    public void ThePlayersActionLinesOpenLevelOneAndWinIt()
    {
        AY_ViewManager views = Harness.StartGame();
        // a finger doesn't reach the board under How To Play
        string[] lines = { "tap btn_MainLevel", "item 0", "item 0", "swipe 00 01", "tap btn_CloseDialog", "swipe 00 01", "swipe 01 00" };
        // Each action must answer with its matching text. The first swipe is refused while
        // HowToPlayDialog covers the board, and only the two swipes after btn_CloseDialog count.
        string[] done = { "tapped btn_MainLevel on HomeScreen", "tapped item 0", "tapped item 0", "the board is under HowToPlayDialog",
            "tapped btn_CloseDialog on HowToPlayDialog", "swiped 00 01", "swiped 01 00" };
        for (int i = 0; i < lines.Length; i++) {
            Assert.Equal(done[i], Actions.Do(lines[i]));
            // Eighty frames between actions let each tap or swipe settle before the next line
            // runs.
            Harness.Frames(80);
        }
        // Winning level one must raise both the stored Level and the core's level to 2.
        Assert.Equal(2, AY_Data.GetInt("apprecorder", "Level"));
        Assert.Equal(2, Actions.Core().level);
    }

    [Fact]
    public void TheStartPrintsTheWonLevelsScoreAfterItsCountUp()
    {
        Harness.Fresh();
        StringWriter output = new StringWriter();
        // The script drops the refused swipe and ends with "wait 100", so the score count-up can
        // finish before the input runs out.
        Console.SetIn(new StringReader("tap btn_MainLevel\nitem 0\nitem 0\ntap btn_CloseDialog\nswipe 00 01\nswipe 01 00\nwait 100\n"));
        Console.SetOut(output);
        try {
            Program.Main(new string[0]);
        } finally {
            // Later tests get a freshly flushed standard output and the engine's own frame runner
            // back, even when Main throws.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            Actions.RunFrames = Engine.RunFrames;
        }
        // The grade text is left free with .*, while the solved share and the score must match
        // exactly.
        Assert.Matches("dialog WinSubLevelDialog\\(Clone\\)\n    m_GradeText: .*\n    m_InfoText: 33% of STARTER solved\n    m_ScoreText: Score: 20\n", output.ToString());
    }

    [Fact]
    public void ASecondStartReadsWhatTheFirstSaved()
    {
        Harness.StartGame();
        string dir = Application.persistentDataPath;
        Harness.Frames(50);
        Assert.Equal("1", AY_Data.GetString("sys", "aids"));
        int opens = AY_Data.GetInt("sys", "open_times");
        string firstStart = AY_Data.GetString("sys", "appstarttime");

        // Reusing dir makes this second start load the first start's files, not a new folder.
        AY_ViewManager views = Harness.StartGame(dir);
        Assert.Equal("HomeScreen", views.GetCurrScreenName());
        // Each start adds one to open_times, while appstarttime keeps the first start's value.
        Assert.Equal(opens + 1, AY_Data.GetInt("sys", "open_times"));
        Assert.Equal(firstStart, AY_Data.GetString("sys", "appstarttime"));
        Assert.Equal("100", AY_Data.GetString("sys", "history_version"));
    }

    [Fact]
    public void AnUpdateFixesTheProgressOncePerVersion()
    {
        try {
            ForgetUpdate();
            Harness.StartGame();
            string dir = Application.persistentDataPath;
            int level = AY_Data.GetInt("apprecorder", "Level");
            // Storing an older cur_ver makes the next start treat the run as an update from
            // version 80.
            AY_Data.SetInt("sys", "cur_ver", 80);

            AY_ViewManager views = Harness.StartGame(dir);
            Assert.Equal(level + 1, AY_Data.GetInt("apprecorder", "Level"));
            Assert.Equal(level + 1, GameApp.player.TopLevel);
            Assert.True(AY_Data.GetBool("apprecorder", "VersionRun100", false));
            Assert.Equal("NewVersionDialog", views.GetCurrDialogName());

            // A second simulated update must leave Level at level + 1, so the progress fix runs
            // once per version.
            AY_Data.SetInt("sys", "cur_ver", 80);
            Harness.StartGame(dir);
            Assert.Equal(level + 1, AY_Data.GetInt("apprecorder", "Level"));
        } finally {
            // Running in finally resets the update state even when an assertion fails.
            ForgetUpdate();
        }
    }

    [Fact]
    public void StoredValuesReadUnderEveryTypeAndOutliveAReload()
    {
        string dir = Harness.Fresh();
        // A missing category gives an empty node, and a missing key gives an empty string or the
        // supplied default.
        Assert.Equal(0, AY_Data.GetJsonNode("no_such_category").Count);
        Assert.Equal("", AY_Data.GetString("no_such_category", "key"));
        Assert.Equal("", AY_Data.GetString("store", "missing"));
        Assert.Equal(7, AY_Data.GetInt("store", "missing", 7));

        // Values are read back under other types: "5" gives int 5 and float 5, "true" gives true
        // and int 1, int 1 gives true and "1", 2.5 gives int 2, and "abc" gives the default 9 and
        // false.
        AY_Data.SetString("store", "count", "5");
        AY_Data.SetString("store", "flag", "true");
        AY_Data.SetInt("store", "one", 1);
        AY_Data.SetFloat("store", "half", 2.5f);
        AY_Data.SetString("store", "word", "abc");
        // The final false keeps this value out of storage, so after the reload it reads 0.
        AY_Data.SetInt("store", "unsaved", 3, false);
        Assert.Equal(5, AY_Data.GetInt("store", "count"));
        Assert.Equal(5f, AY_Data.GetFloat("store", "count", 0f));
        Assert.True(AY_Data.GetBool("store", "flag", false));
        Assert.Equal(1, AY_Data.GetInt("store", "flag"));
        Assert.True(AY_Data.GetBool("store", "one", false));
        Assert.Equal("1", AY_Data.GetString("store", "one"));
        Assert.Equal(2, AY_Data.GetInt("store", "half"));
        Assert.Equal(9, AY_Data.GetInt("store", "word", 9));
        Assert.False(AY_Data.GetBool("store", "word", false));

        Harness.Fresh(dir);
        Assert.Equal(5, AY_Data.GetInt("store", "count"));
        Assert.Equal(2.5f, AY_Data.GetFloat("store", "half", 0f));
        Assert.Equal("abc", AY_Data.GetString("store", "word"));
        Assert.Equal(0, AY_Data.GetInt("store", "unsaved"));
    }

    [Fact]
    public void ProjectDataIsReadOnlyAndAppParamsFallBackToIt()
    {
        string dir = Harness.Fresh();
        string project = Path.Combine(dir, "project");
        Directory.CreateDirectory(Path.Combine(project, "Resources", "Data"));
        File.WriteAllText(Path.Combine(project, "Resources", "Data", "rules.json"), "{\"size\":\"3\"}");
        File.WriteAllText(Path.Combine(project, "Resources", "Data", "appparams.json"), "{\"mads\":\"a\",\"support_mail\":\"help@project.example\"}");
        Application.dataPath = project;
        // A resource category is read from the project folder. SetInt changes it only in memory,
        // and Save writes no file under ay_data.
        AY_Data.AddResourceCategory("rules", "Data/rules");
        Assert.Equal(3, AY_Data.GetInt("rules", "size"));
        AY_Data.SetInt("rules", "size", 4);
        AY_Data.Save("rules");
        Assert.False(File.Exists(Path.Combine(dir, "ay_data", "rules.json")));

        // appparams falls back to the project's appparams.json, and SetString overrides mads in
        // memory only.
        Assert.Equal("a", AY_Data.GetString("appparams", "mads"));
        AY_Data.SetString("appparams", "mads", "l");
        Assert.Equal("l", AY_Data.GetString("appparams", "mads"));
        Assert.Equal("help@project.example", AY_Data.GetString("appparams", "support_mail"));
        // This node is stored and merged with the project values, so after the reload qu_enable
        // reads "0" while support_mail still comes from the project file.
        AY_Data.SetJsonNode("appparams", JSONNode.Parse("{\"qu_enable\":\"0\"}"));

        Harness.Fresh(dir);
        // dataPath is set again after the reset so that resource lookups find the project folder.
        Application.dataPath = project;
        Assert.Equal(3, AY_Data.GetInt("rules", "size"));
        Assert.Equal("a", AY_Data.GetString("appparams", "mads"));
        Assert.Equal(0, AY_Data.GetInt("appparams", "qu_enable", 1));
        JSONNode all = AY_Data.GetJsonNode("appparams");
        Assert.Equal("help@project.example", all["support_mail"].Value);
        Assert.Equal("0", all["qu_enable"].Value);
    }

    // The SDK keeps "just updated" for the life of the process; a test that simulates an update clears it.
    static void ForgetUpdate()
    {
        BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
        // isJustUpdated goes back to false and versionBeforeUpdate to 0.
        typeof(AY_RalbeVex).GetField("isJustUpdated", flags).SetValue(null, false);
        typeof(AY_RalbeVex).GetField("versionBeforeUpdate", flags).SetValue(null, 0);
    }
}
