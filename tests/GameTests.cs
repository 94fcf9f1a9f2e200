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
}
