/*
 * These xUnit tests play the game through Host, each checking game state and the console lines
 * written by Debug.Log and the stubs. The constructor points Console at a fresh StringWriter, so
 * Log holds only the running test's output. Play loads level 0 and runs until the run starts.
 * Dodge steers off the next tree's lane each frame, and Crash steers into it and checks for game
 * over. Tests run in name order through ByName because static state, such as PlayerPrefs and the
 * title shown only at first launch, carries over within the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestCaseOrderer("JobTests+ByName", "Tests")]

public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test starts with an empty log.
    /// </summary>
    private readonly StringWriter m_log = new StringWriter();

    public JobTests() => Console.SetOut(m_log);

    private string Log => m_log.ToString();

    // The title shows only at a process's first launch: Job01 runs first.
    public class ByName : ITestCaseOrderer
    {
        /// <summary>
        /// The names are zero-padded, so ordinal order follows the numbers Job01 to Job14.
        /// </summary>
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> cases) where T : ITestCase => cases.OrderBy(c => c.TestMethod.Method.Name);
    }

    // Loads level 0 and plays until the run starts; Start is pressed for a first launch's title.
    private static Character Play()
    {
        Host.Start();
        Host.Press(0);
        // Press runs one frame and this runs 60 more, just over the one second the start animation
        // needs at Host's frame time.
        Host.Frames(60);
        return Host.Player;
    }

    private static void Dodge(int frames)
    {
        for (int i = 0; i < frames; ++i)
        {
            TreeDeath tree = Host.NextTree();
            int lane = Host.LaneOf(Host.Player);

            // The ending is let through. Otherwise, lane 1 steers left and lanes 0 and -1 steer
            // right, moving one lane away from the tree.
            if (!tree.m_isEnding && Host.LaneOf(tree) == lane)
            {
                Host.Steer(lane > 0);
            }

            Host.Frames(1);
        }
    }

    private static void Crash()
    {
        int lane = Host.LaneOf(Host.NextTree());

        // From lane 0 one steer reaches the tree's lane: a tree in lane -1 means steer left, lane
        // 1 means steer right, and lane 0 needs none. The 90 frames give a second and a half for
        // the tree to arrive.
        if (lane != 0)
        {
            Host.Steer(lane < 0);
        }

        Host.Frames(90);
        Assert.True(Host.Player.GameOver());
    }

    [Fact]
    public void Job01_TitleThenStartAnimationStartsTheRun()
    {
        Host.Start();
        Character player = Host.Player;
        Assert.False(player.m_gameHud.activeInHierarchy);
        Host.Press(0);
        Assert.True(player.GetComponent<Animator>().enabled && player.m_gameHud.activeInHierarchy);
        // With Press's frame this makes 51 frames, under the second of animation, so movement must
        // still be off; the 30 more frames pass the second.
        Host.Frames(50);
        Assert.False(player.m_obsCreator.m_enableMovement);
        Host.Frames(30);
        Assert.True(player.m_obsCreator.m_parent.position.z < -5.0f);
    }

    [Fact]
    public void Job02_SteeringMovesOneLaneUpToTheOuterOne()
    {
        Character player = Play();
        Host.Steer(true);
        Assert.False(player.m_tapBtns[0].enabled);
        Host.Frames(30);
        Assert.True(Host.LaneOf(player) == -1 && player.transform.localRotation.eulerAngles.z > 30.0f);
        Host.Steer(true);
        Host.Frames(20);
        Assert.InRange(player.transform.position.x, -1.8f, -1.7f);
        // There are two left steers but only one move sound, since the second steer starts from
        // the outer lane.
        Assert.Single(Log.Split('\n'), l => l.Contains("plays Move"));
    }

    [Fact]
    public void Job03_SpeedUpToTheMaximumUntilGameOver()
    {
        Character player = Play();
        player.m_maxSpeed = 22.0f;
        AudioSource music = GameObject.Find("BackgroundSound").audio;
        // 365 frames is just over six seconds of dodging.
        Dodge(6 * 60 + 5);
        Assert.Equal(22.0f, player.m_obsCreator.m_moveSpeed);
        Assert.Equal(0.8f, music.volume, 4);
        Crash();
        Host.Frames(120);
        Assert.Equal(0.3f, music.volume);
    }

    [Fact]
    public void Job04_RowsComeUntilTheEnding()
    {
        Play();
        Dodge(600);
        TreeDeath ending = Host.NextTree();
        Assert.True(ending.m_isEnding && Host.Player.GameOver() && Host.Player.m_currentScore == 10);
        Assert.Equal(150.0f, ending.transform.localPosition.z);
        Assert.Contains("BackgroundSound stops\nBackgroundSound plays Ending", Log);
    }

    [Fact]
    public void Job05_PassedTreeScores()
    {
        Character player = Play();
        Dodge(70);
        Assert.Equal("1", player.m_scoreTxt.text);
        // 0.1 + 0.8 / 10 = 0.18. That is the low end of m_minMaxVals plus one tenth of its 0.8
        // span, for a score of 1 out of m_maxScore 10.
        Assert.Equal(0.1f + 0.8f / 10.0f, player.m_endTile.transform.localPosition.y, 4);
    }

    [Fact]
    public void Job06_CrashEndsTheRun()
    {
        Character player = Play();
        // A score of 120 against a saved 100 checks that the saved score is replaced, and that the
        // log ends with the 50 and 100 milestones.
        player.m_currentScore = 120;
        PlayerPrefs.SetInt("OldScore", 100);
        Crash();
        Assert.Equal(120, PlayerPrefs.GetInt("OldScore", 0));
        Assert.Equal(0.3f, GameObject.Find("BackgroundSound").audio.volume);
        Assert.False(player.m_tapBtns[1].enabled);
        Assert.Contains("Main Camera plays Death\n[Play Games] ReportScore 120 to LEADERBOARD_ID", Log);
        Assert.EndsWith("Reached 50\nAppboy event: Reached 50\nReached 100\nAppboy event: Reached 100\n", Log);
        // The rows must stay put once the run is over.
        float z = player.m_obsCreator.m_parent.position.z;
        Host.Frames(30);
        Assert.Equal(z, player.m_obsCreator.m_parent.position.z);
    }

    [Fact]
    public void Job07_InterstitialShownOnlyAfterGameOver()
    {
        // An ad that loads before the game over must not be shown yet.
        Play().gameObject.SendMessage("AdDidFinishLoad");
        Assert.DoesNotContain("shown", Log);
        Crash();
        Assert.Contains("MoPub: interstitial MOPUB_AD_UNIT_ID shown", Log);
    }

    [Fact]
    public void Job08_RetryRunsAgainWithoutTitle()
    {
        Play();
        Crash();
        // Press(0) retries, and a later press where More Apps was must not open its page.
        Host.Press(0);
        Host.Frames(1);
        Host.Press(1);
        Host.Frames(60);
        Assert.True(Host.Player.m_obsCreator.m_enableMovement);
        Assert.DoesNotContain("more apps", Log);
    }

    [Fact]
    public void Job09_MoreAppsOpens()
    {
        Play();
        Crash();
        Host.Press(1);
        Assert.Contains("NativePlugin: more apps page opens", Log);
    }

    [Fact]
    public void Job10_LeaderboardShowsTheBestScore()
    {
        Play();
        PlayerPrefs.SetInt("OldScore", 9000);
        Crash();
        Host.Press(2);
        Assert.Contains("Leaderboard LEADERBOARD_ID: best 9000", Log);
    }

    [Fact]
    public void Job11_SignInOnThePhoneOnly()
    {
        Play();
        Assert.True(Social.localUser.authenticated);
        // With isEditor set, the second Play must leave the user signed out. The flag is cleared
        // afterwards so later tests run as the phone.
        Application.isEditor = true;
        Play();
        Application.isEditor = false;
        Assert.False(Social.localUser.authenticated);
    }

    [Fact]
    public void Job12_GroundTileMovesAhead()
    {
        Transform tile = Play().m_obsCreator.m_groundsParent.GetChild(0);
        Dodge(200);
        // 96 × 3 = 288, one tile length past the last tile, which started at 192.
        Assert.Equal(96.0f * 3, tile.localPosition.z);
    }

    [Fact]
    public void Job13_TextureScrolls()
    {
        Host.Start();
        // With Start's frame this makes 60 frames, one second at 1/60.
        Host.Frames(59);
        Assert.Equal(0.5f, GameObject.Find("Grounds").GetComponent<Renderer>().material.mainTextureOffset.y, 4);
    }

    [Fact]
    public void Job14_TapHintsPulseByScreenWidth()
    {
        GUITexture hint = Play().m_tapBtns[1];
        List<float> sizes = Enumerable.Range(0, 50).Select(i => { Host.Frames(1); return hint.pixelInset.width; }).ToList();
        // Over 50 frames the hint's width takes exactly two values, sorted here so they can be
        // compared.
        Assert.Equal(new[] { 169.0f, 203.0f }, sizes.Distinct().Order());
    }
}
