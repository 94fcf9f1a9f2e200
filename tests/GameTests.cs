/*
 * Runs xUnit tests that play the game through the Example helper: board cells are tapped by column
 * and row, buttons by object name, and Example.Wait lets game time pass. The constructor resets
 * the saved settings, the static scores and the scene before each test, because xUnit builds a new
 * GameTests for each test. Each test then checks pieces on the 8×8 board, texts, Renderer
 * materials, PlayerPrefs values and console lines. Those lines include the ad networks' "shows"
 * lines, which Output captures. GameManager's statics, Host and the ad noFill flags outlive a
 * test, so a test that changes them puts them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class GameTests {

    // a fresh start: no saved settings, and the static scores as a new program has them
    public GameTests () {
        // DeleteAll also rewrites PlayerPrefs.txt empty, so Example.Load below reads no settings
        // an earlier test saved.
        PlayerPrefs.DeleteAll ();
        // Host.LoadScene keeps static fields, so without this the scores a previous test left
        // would carry into this one.
        GameManager.playerAScoreInt = 0;
        GameManager.playerBScoreInt = 0;
        Example.Load ();
    }

    /// <summary>
    /// Used as a regular expression: Matches succeeds on the rewarded-video line of either network,
    /// and DoesNotMatch needs neither.
    /// </summary>
    const string REWARDED = "AdMob shows RewardBasedVideoAd|Unity Ads shows rewardedVideo";

    /// <summary>
    /// Reads every (column, row) cell through Example.At and keeps those whose piece has the tag;
    /// empty cells give null and are skipped.
    /// </summary>
    static HashSet<(int, int)> Cells (string tag) {
        HashSet<(int, int)> cells = new HashSet<(int, int)> ();
        for (int c = 0; c < 8; c++) {
            for (int r = 0; r < 8; r++) {
                GameObject piece = Example.At (c, r);
                if (piece != null && piece.tag == tag) {
                    cells.Add ((c, r));
                }
            }
        }
        return cells;
    }

    // the one piece of tag's side that left the cells before, and where it went
    static ((int, int), (int, int)) Moved (string tag, HashSet<(int, int)> before) {
        // Cells newly held by the side, then (by a second fresh read) cells it left; before is
        // changed in place, so callers read it again before reuse.
        HashSet<(int, int)> after = Cells (tag);
        after.ExceptWith (before);
        before.ExceptWith (Cells (tag));
        // For a jump from (1,7) to (1,5), before loses (1,7) and after gains (1,5). The jumped
        // piece has the other tag, so it is not counted. Assert.Single fails the test unless
        // exactly one cell was left and one was taken.
        return (Assert.Single (before), Assert.Single (after));
    }

    /// <summary>
    /// Tests compare this with Assert.Same against GameManager's material fields, so it must be the
    /// very object the game assigned.
    /// </summary>
    static Material Mat (string name) {
        return Example.Find (name).GetComponent<Renderer> ().material;
    }

    /// <summary>
    /// Each ';'-separated item is "column row": "1 5;1 4" taps (1,5) then (1,4). An item that is
    /// not two integers throws before any later tap.
    /// </summary>
    static void Taps (string taps) {
        foreach (string tap in taps.Split (';')) {
            string[] cr = tap.Split (' ');
            Example.Tap (int.Parse (cr [0]), int.Parse (cr [1]));
        }
    }

    /// <summary>
    /// Console.Out is restored in finally, even when an assertion inside action throws, so later
    /// tests still write to the real console.
    /// </summary>
    static string Output (Action action) {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter ();
        Console.SetOut (output);
        try {
            action ();
        } finally {
            Console.SetOut (console);
        }
        return output.ToString ();
    }

    // A steps (1,5) to (1,4), B (5,0) to (4,0), then A jumps (1,7) to (1,5), where a jump over (1,4) stays open
    static void JumpWithTimerRunning () {
        // The last tap lands A's piece two cells along column 1, a jump, so A keeps the turn and
        // its turn timer runs.
        Taps ("1 5;1 4;5 0;4 0;1 7;1 5");
    }

    // A and B each step a piece back and forth
    const string TEN_TURNS = "0 5;0 4;5 2;5 3;0 4;0 5;5 3;5 2;0 5;0 4;5 2;5 3;0 4;0 5;5 3;5 2;0 5;0 4;5 2;5 3";

    /// <summary>
    /// RestartButton is tapped without MenuButton first.
    /// </summary>
    static void RestartAfter (string taps) {
        Taps (taps);
        Example.Tap ("RestartButton");
    }

    [Fact]
    public void GameStartsWithATurn () {
        Assert.True (GameManager.itsTurnA);
        Assert.True (Example.Shown ("PlayerATurn"));
        Assert.False (Example.Shown ("PlayerBTurn"));
        Assert.Equal ("GUEST", Example.TextOf ("PlayerAName"));
        Assert.Equal ("HOST", Example.TextOf ("PlayerBName"));
        Assert.Equal ("0", Example.TextOf ("PlayerAScore"));
        Assert.Equal ("0", Example.TextOf ("PlayerBScore"));
    }

    /// <summary>
    /// Menu, then device mode (level 1), then two DifficultyButton taps give level 3. The order of
    /// levels is shown in Difficulty. The cells are read while the menu is still open.
    /// </summary>
    [Fact]
    public void DeviceAtLevelThreeOpensWithAJump () {
        Example.Tap ("MenuButton");
        Example.Tap ("PlaymodeButton");
        Example.Tap ("DifficultyButton");
        Example.Tap ("DifficultyButton");
        HashSet<(int, int)> before = Cells ("PulA");
        Example.Tap ("ResumeButton");
        Example.Wait (3);
        ((int, int) from, (int, int) to) = Moved ("PulA", before);
        // A move along one line with distance 2, e.g. (2,5) to (2,3), is a jump; a step would give
        // 1.
        Assert.Equal (2, Math.Abs (to.Item1 - from.Item1) + Math.Abs (to.Item2 - from.Item2));
        Assert.True (to.Item1 == from.Item1 || to.Item2 == from.Item2);
        Assert.False (GameManager.itsTurnA);
    }

    [Fact]
    public void TurnBetweenTwoPlayers () {
        // A diagonal target (1,4) and a target two cells away with nothing to jump, (0,3), are
        // both refused.
        Taps ("0 5;1 4;0 3");
        Assert.Null (Example.At (1, 4));
        Assert.Null (Example.At (0, 3));
        Taps ("0 4");
        Assert.Equal ("PulA", Example.At (0, 4).tag);
        Assert.False (GameManager.itsTurnA);
        // It is B's turn, so tapping A's piece moves nothing.
        Taps ("2 5;2 4");
        Assert.Null (Example.At (2, 4));
        Taps ("5 0;4 0;2 5;3 5;4 0;5 0;0 7;0 5");
        Assert.True (GameManager.itsTurnA);
        // (0,7) to (0,5) is a jump, so A keeps the turn and its timer shows.
        Assert.True (Example.Shown ("TurnTimerTextA"));
        Taps ("2 5;2 4");
        Assert.Null (Example.At (2, 4));
        Assert.Equal ("PulA", Example.At (2, 5).tag);
        Assert.True (GameManager.itsTurnA);
        // One more tap on (2,5) ends A's jump turn: the turn goes to B and A's timer hides.
        Taps ("2 5");
        Assert.False (GameManager.itsTurnA);
        Assert.False (Example.Shown ("TurnTimerTextA"));
        Taps ("5 0;4 0;1 6;3 6");
        Assert.True (GameManager.itsTurnA);
        // Five seconds is the default wait (TurnWaitTime reads "5"). Letting it run out passes A's
        // turn, with the jumped piece left on (3,6).
        Example.Wait (5);
        Assert.False (GameManager.itsTurnA);
        Assert.Equal ("PulA", Example.At (3, 6).tag);
        // B ends its jump early and A jumps at once: A's timer still runs its whole wait
        Taps ("7 0;5 0;5 0;2 5;0 5");
        Example.Wait (3);
        Assert.True (GameManager.itsTurnA);
        Example.Wait (2);
        Assert.False (GameManager.itsTurnA);
    }

    [Fact]
    public void AWinsAWholeGame () {
        // Kept so the test can see that after the win Example.game is a new GameManager, i.e. the
        // scene was built again.
        GameManager game = Example.game;
        string output = Output (() => {
            Taps ("1 5;3 5;5 2;5 3;1 6;3 6;3 4;6 1;6 3;4 3;2 6;2 4;4 4;4 2;4 3;4 4;2 5;4 5;4 3;6 3;6 1;6 1;5 0;5 2;3 2;3 4;5 4;5 2;5 0;7 2;5 2;5 4;3 4;3 6;2 7;2 6;7 0;7 2;5 2;5 4;3 4;0 7;2 7;2 5;4 5;4 3;4 1;5 1;3 1;3 3;0 5;0 7;2 7;2 5;4 5;4 3;6 3;3 3;2 3;3 5;3 3;3 1;5 1;4 4;4 5;2 6;4 6;4 4;2 4;2 2;5 3;5 4;1 7;1 6;6 2;6 4;4 4;2 4;0 6;2 6;4 6;4 4;6 4;6 2;2 3;2 5;6 2;7 2;7 1;7 3;5 3;5 5;3 5;1 5;1 7;1 6;1 5;6 0;6 2;6 4;4 4;4 6;2 6;1 5;3 5;5 5;5 3;7 3;7 1;5 4;5 5;4 2;5 2;5 5;3 5;1 5;2 2;4 2;6 2;6 0;6 0;3 2;3 3;6 3;6 2;3 3;3 5;3 7;4 1;4 0;3 4;1 4;1 6;5 0;7 0;3 7;2 7;4 0;5 0");
            Example.Wait (5);
        });
        Assert.NotSame (game, Example.game);
        Assert.Equal ("1", Example.TextOf ("PlayerAScore"));
        Assert.Equal (1, PlayerPrefs.GetInt ("playerAScoreInt", 0));
        Assert.Equal (1, PlayerPrefs.GetInt ("lastWinnerIsA", 0));
        // After A's win, B opens the next game, and A's piece is back on its starting cell (0,5).
        Assert.False (GameManager.itsTurnA);
        Assert.True (Example.Shown ("PlayerBTurn"));
        Assert.Equal ("PulA", Example.At (0, 5).tag);
        Assert.Matches (REWARDED, output);
    }

    [Fact]
    public void PlayingAgainstTheDevice () {
        Example.Tap ("MenuButton");
        Example.Tap ("PlaymodeButton");
        Assert.Equal ("DEVICE", Example.TextOf ("PlayerAName"));
        HashSet<(int, int)> before = Cells ("PulA");
        Taps ("2 5;2 4");
        // The device plays A, so tapping A's piece neither selects it (its material stays unheld)
        // nor moves anything.
        Assert.Same (Example.game.playerAMatUnholded, Example.At (2, 5).GetComponent<Renderer> ().material);
        Assert.Equal (before, Cells ("PulA"));
        Example.Tap ("ResumeButton");
        Example.Wait (3);
        ((int, int) from, (int, int) to) = Moved ("PulA", before);
        // The device's piece goes to a column no lower and a row no higher. (2,5) to (2,4) or
        // (3,5) passes; (2,5) to (1,5) would fail.
        Assert.True (to.Item1 >= from.Item1 && to.Item2 <= from.Item2);
        Assert.False (GameManager.itsTurnA);
        // the menu opens and closes while the device's move is pending: it moves once, and B's next taps are B's
        Taps ("5 0;4 0");
        Example.Tap ("MenuButton");
        Example.Tap ("ResumeButton");
        Example.Wait (4);
        // a jump of the device's may wait out its turn timer
        for (int i = 0; i < 15 && GameManager.itsTurnA; i++) {
            Example.Wait (1);
        }
        before = Cells ("PulB");
        Taps ("5 1;5 0");
        // B moves (5,1) to (5,0), which shows the turn is B's and that the device did not take it.
        Assert.Equal (((5, 1), (5, 0)), Moved ("PulB", before));
        // two players again while the device's move is pending: the device's move is dropped, and the resume tap closes the menu
        before = Cells ("PulA");
        Example.Tap ("MenuButton");
        Example.Tap ("PlaymodeButton");
        Assert.Equal ("GUEST", Example.TextOf ("PlayerAName"));
        Example.Tap ("ResumeButton");
        Example.Wait (3);
        // x -10 is where MenuArea sits once the menu is closed; 0 is open, as MenuResumeAndRestart
        // shows.
        Assert.Equal (-10, Example.Find ("MenuArea").transform.position.x);
        Assert.Equal (before, Cells ("PulA"));
    }

    /// <summary>
    /// In two-player mode a tap shows difficulty0Mat; device mode shows level 1, and each further
    /// tap goes 1, 2, 3, 1, saving the level as difficultyMode.
    /// </summary>
    [Fact]
    public void Difficulty () {
        Example.Tap ("DifficultyButton");
        Assert.Same (Example.game.difficulty0Mat, Mat ("DifficultyButton"));
        Example.Tap ("PlaymodeButton");
        Assert.Same (Example.game.difficulty1Mat, Mat ("DifficultyButton"));
        Material[] mats = { Example.game.difficulty2Mat, Example.game.difficulty3Mat, Example.game.difficulty1Mat };
        for (int i = 0; i < 3; i++) {
            Example.Tap ("DifficultyButton");
            Assert.Same (mats [i], Mat ("DifficultyButton"));
            Assert.Equal (new[] { 2, 3, 1 } [i], PlayerPrefs.GetInt ("difficultyMode", 0));
        }
        // the level stays through a start in two-player mode
        Example.Tap ("DifficultyButton");
        Example.Tap ("DifficultyButton");
        // Back to two players, reload, then device mode again: the button shows level 3, read from
        // the saved difficultyMode.
        Example.Tap ("PlaymodeButton");
        Example.Load ();
        Example.Tap ("PlaymodeButton");
        Assert.Same (Example.game.difficulty3Mat, Mat ("DifficultyButton"));
    }

    [Fact]
    public void MenuResumeAndRestart () {
        JumpWithTimerRunning ();
        Example.Tap ("MenuButton");
        Assert.Equal (-10, Example.Find ("MenuArea").transform.position.x);
        // The first MenuButton tap, with A's jump pending, leaves MenuArea at -10. After the tap
        // on (1,5) a second MenuButton tap moves it to 0.
        Taps ("1 5");
        Example.Tap ("MenuButton");
        Assert.Equal (0, Example.Find ("MenuArea").transform.position.x);
        Example.Tap ("ResumeButton");
        Assert.Equal (-10, Example.Find ("MenuArea").transform.position.x);
        Example.Tap ("MenuButton");
        Example.Tap ("RestartButton");
        // Restart puts both moved pieces back on their starting cells and gives A the turn.
        Assert.Equal ("PulA", Example.At (1, 7).tag);
        Assert.Equal ("PulB", Example.At (5, 0).tag);
        Assert.Null (Example.At (1, 4));
        Assert.Null (Example.At (4, 0));
        Assert.True (GameManager.itsTurnA);
    }

    [Fact]
    public void MusicAndSound () {
        // Both turned off, then reloaded: the mutes and off materials come from the saved
        // settings.
        Example.Tap ("MusicButton");
        Example.Tap ("SoundButton");
        Example.Load ();
        Assert.True (Example.Find ("BackgroundAudio").GetComponent<AudioSource> ().mute);
        Assert.True (Example.game.GetComponent<AudioSource> ().mute);
        Assert.Same (Example.game.musicOffMat, Mat ("MusicButton"));
        Assert.Same (Example.game.soundOffMat, Mat ("SoundButton"));
        Example.Tap ("MusicButton");
        Example.Tap ("SoundButton");
        Assert.False (Example.Find ("BackgroundAudio").GetComponent<AudioSource> ().mute);
        Assert.False (Example.game.GetComponent<AudioSource> ().mute);
        Assert.Same (Example.game.musicOnMat, Mat ("MusicButton"));
        Assert.Same (Example.game.soundOnMat, Mat ("SoundButton"));
        Assert.Equal (1, PlayerPrefs.GetInt ("musicOn", 0));
        Assert.Equal (1, PlayerPrefs.GetInt ("soundOn", 0));
    }

    [Fact]
    public void TurnWaitTime () {
        Assert.Equal ("5", Example.TextOf ("TurnWaitTimeText"));
        // Each WaitTimeButton tap goes 5, 7, 9, 3 and saves the value as TurnWaitTime.
        foreach (int seconds in new[] { 7, 9, 3 }) {
            Example.Tap ("WaitTimeButton");
            Assert.Equal (seconds.ToString (), Example.TextOf ("TurnWaitTimeText"));
            Assert.Equal (seconds, PlayerPrefs.GetInt ("TurnWaitTime", 0));
        }
        JumpWithTimerRunning ();
        Assert.Equal ("2", Example.TextOf ("TurnTimerTextA"));
        // With the wait now 3 seconds, Wait(3) is enough to end A's jump turn.
        Example.Wait (3);
        Assert.False (GameManager.itsTurnA);
    }

    [Fact]
    public void BackgroundPhoto () {
        Assert.Equal ("availableTextures1", Mat ("Background").mainTexture.name);
        // Two taps lead from availableTextures1 to availableTextures0; both materials keep it
        // after a reload.
        Example.Tap ("BackfotoButton");
        Example.Tap ("BackfotoButton");
        Assert.Equal ("availableTextures0", Mat ("Background").mainTexture.name);
        Assert.Equal ("availableTextures0", Mat ("BackfotoButtonImage").mainTexture.name);
        Example.Load ();
        Assert.Equal ("availableTextures0", Mat ("Background").mainTexture.name);
        Assert.Equal ("availableTextures0", Mat ("BackfotoButtonImage").mainTexture.name);
    }

    [Fact]
    public void PieceColours () {
        Example.Tap ("PlayerAColorButton");
        Example.Tap ("PlayerBColorButton");
        Assert.Equal (Color.red, Example.At (0, 5).GetComponent<Renderer> ().material.color);
        Assert.Equal (Color.red, Mat ("PlayerATurn").color);
        Assert.Equal (Color.red, Example.At (7, 0).GetComponent<Renderer> ().material.color);
        Assert.Equal (Color.red, Mat ("PlayerBTurn").color);
        Assert.Equal (1, PlayerPrefs.GetInt ("playerBColorIndex", 0));
        // A's colour index goes 1 + 7 = 8 and wraps to 0 (white), so the colour cycle has eight
        // entries.
        for (int i = 0; i < 7; i++) {
            Example.Tap ("PlayerAColorButton");
        }
        Assert.Equal (Color.white, Example.At (0, 5).GetComponent<Renderer> ().material.color);
        Assert.Equal (0, PlayerPrefs.GetInt ("playerAColorIndex", 1));
    }

    [Fact]
    public void Help () {
        Example.Tap ("HelpButton");
        Assert.Equal (0, Example.Find ("HelpPlane").transform.position.z);
        Example.Tap ("LeaveHelpButton");
        Assert.Equal (-15, Example.Find ("HelpPlane").transform.position.z);
    }

    [Fact]
    public void StoreLinks () {
        Assert.Contains ("OpenURL market://search?q=pub:valvotro", Output (() => Example.Tap ("ValvotroButton")));
        Assert.Contains ("OpenURL market://details?id=com.valvotro.cindamasi", Output (() => Example.Tap ("LikeButton")));
    }

    [Fact]
    public void Style () {
        Example.Tap ("StyleButton");
        Assert.Same (Example.game.styleLeftMat, Mat ("StyleButton"));
        Assert.Equal (0, PlayerPrefs.GetInt ("styleRight", 1));
        // After the reload the board is mirrored left to right: A's (0,5) piece is on (7,5) and
        // B's (7,0) piece is on (0,0).
        Example.Load ();
        Assert.Equal ("PulA", Example.At (7, 5).tag);
        Assert.Equal ("PulB", Example.At (0, 0).tag);
        Assert.Null (Example.At (0, 5));
        Taps ("5 5;4 5");
        Assert.Equal ("PulA", Example.At (4, 5).tag);
        Assert.False (GameManager.itsTurnA);
    }

    [Fact]
    public void Exit () {
        // A saved score of 2 shows after reload. Exit then saves the score as 0 and the default
        // names, shows ByeArea and calls Quit.
        PlayerPrefs.SetInt ("playerAScoreInt", 2);
        Example.Load ();
        Assert.Equal ("2", Example.TextOf ("PlayerAScore"));
        Example.Tap ("ExitButton");
        Example.Wait (3);
        Assert.Equal (0, PlayerPrefs.GetInt ("playerAScoreInt", 1));
        Assert.Equal ("GUEST", PlayerPrefs.GetString ("playerANameStr", ""));
        Assert.Equal ("HOST", PlayerPrefs.GetString ("playerBNameStr", ""));
        Assert.Equal (0, Example.Find ("ByeArea").transform.position.x);
        Assert.True (Host.quit);
    }

    [Fact]
    public void RestartShowsRewardedAdsInTurn () {
        // TEN_TURNS is ten single steps, five per side, leaving A to move; ";0 4;0 5" adds an
        // eleventh. A restart after ten moves shows no rewarded ad, one after eleven does, and the
        // next such restart uses the other network.
        string none = Output (() => RestartAfter (TEN_TURNS));
        string first = Output (() => RestartAfter (TEN_TURNS + ";0 4;0 5"));
        string second = Output (() => RestartAfter (TEN_TURNS + ";0 4;0 5"));
        Assert.DoesNotMatch (REWARDED, none);
        Assert.Matches (REWARDED, first);
        Assert.Equal (first.Contains ("AdMob"), second.Contains ("Unity Ads"));
        Assert.Equal (first.Contains ("Unity Ads"), second.Contains ("AdMob"));
    }

    [Fact]
    public void AdsManagerShowsAndFallsBack () {
        // The noFill flags are static and outlive the test, so finally turns both off again.
        AdsManager ads = AdsManager.adsManagerObj;
        try {
            Assert.Contains ("AdMob shows RewardBasedVideoAd", Output (() => Assert.True (ads.ShowAdmobRewardbased ())));
            Assert.Contains ("Unity Ads shows rewardedVideo", Output (() => Assert.True (ads.ShowRewardedUnityAd ())));
            Assert.Contains ("AdMob shows InterstitialAd", Output (() => Assert.True (ads.ShowAdmobInterstitial ())));
            Assert.Contains ("Unity Ads shows video", Output (() => Assert.True (ads.ShowUnityAd ())));
            GoogleMobileAds.Api.AdRequest.noFill = true;
            // With AdMob empty, the AdMob rewarded call shows Unity's rewarded video instead,
            // while the interstitial gives false.
            Assert.Contains ("Unity Ads shows rewardedVideo", Output (() => Assert.True (ads.ShowAdmobRewardbased ())));
            Assert.False (ads.ShowAdmobInterstitial ());
            UnityEngine.Advertisements.Advertisement.noFill = true;
            // With both networks empty, each show call gives false.
            Assert.False (ads.ShowAdmobRewardbased ());
            Assert.False (ads.ShowRewardedUnityAd ());
            Assert.False (ads.ShowUnityAd ());
            GoogleMobileAds.Api.AdRequest.noFill = false;
            // The Unity rewarded call shows AdMob's rewarded video when only Unity Ads is empty.
            Assert.Contains ("AdMob shows RewardBasedVideoAd", Output (() => Assert.True (ads.ShowRewardedUnityAd ())));
        } finally {
            GoogleMobileAds.Api.AdRequest.noFill = false;
            UnityEngine.Advertisements.Advertisement.noFill = false;
        }
    }
}
