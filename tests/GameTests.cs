using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class GameTests {

    // a fresh start: no saved settings, and the static scores as a new program has them
    public GameTests () {
        PlayerPrefs.DeleteAll ();
        GameManager.playerAScoreInt = 0;
        GameManager.playerBScoreInt = 0;
        Example.Load ();
    }

    static string Text (string name) {
        return Example.Find (name).GetComponent<TextMesh> ().text;
    }

    static bool Shown (string name) {
        return Example.Find (name).GetComponent<Renderer> ().enabled;
    }

    static HashSet<(int, int)> Cells (string tag) {
        HashSet<(int, int)> cells = new HashSet<(int, int)> ();
        for (int c = 0; c < 8; c++) {
            for (int r = 0; r < 8; r++) {
                if (Example.At (c, r) != null && Example.At (c, r).tag == tag) {
                    cells.Add ((c, r));
                }
            }
        }
        return cells;
    }

    [Fact]
    public void GameStartsWithATurn () {
        Assert.True (GameManager.itsTurnA);
        Assert.True (Shown ("PlayerATurn"));
        Assert.False (Shown ("PlayerBTurn"));
        Assert.Equal ("GUEST", Text ("PlayerAName"));
        Assert.Equal ("HOST", Text ("PlayerBName"));
        Assert.Equal ("0", Text ("PlayerAScore"));
        Assert.Equal ("0", Text ("PlayerBScore"));
    }

    [Fact]
    public void DeviceAtLevelThreeOpensWithAJump () {
        Example.Tap ("MenuButton");
        Example.Tap ("PlaymodeButton");
        Example.Tap ("DifficultyButton");
        Example.Tap ("DifficultyButton");
        HashSet<(int, int)> before = Cells ("PulA");
        Example.Tap ("ResumeButton");
        Example.Wait (3);
        HashSet<(int, int)> after = Cells ("PulA");
        after.ExceptWith (before);
        before.ExceptWith (Cells ("PulA"));
        (int, int) from = Assert.Single (before), to = Assert.Single (after);
        Assert.Equal (2, Math.Abs (to.Item1 - from.Item1) + Math.Abs (to.Item2 - from.Item2));
        Assert.True (to.Item1 == from.Item1 || to.Item2 == from.Item2);
        Assert.False (GameManager.itsTurnA);
    }
}
