// Does Unity's part for Çin Dama: builds the game's scene, runs the frames and passes on taps read from
// standard input, then prints what a player would see.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs the game without a device: BuildScene lays out the objects GameManager's fields are given,
/// Tap and Wait feed taps and frames through Host, and Print turns the scene into text after each
/// command.
/// </summary>
public static class Example {

    public static GameManager game;
    /// <summary>
    /// The position in this array fixes where BuildScene puts each button: two columns at x 5 and
    /// 7, rows two apart from z -8, so ExitButton (index 16) lands at (5, 1, 8).
    /// </summary>
    static string[] BUTTONS = { "PlaymodeButton", "DifficultyButton", "MenuButton", "ResumeButton", "RestartButton", "MusicButton", "SoundButton", "WaitTimeButton", "BackfotoButton",
        "PlayerAColorButton", "PlayerBColorButton", "HelpButton", "LeaveHelpButton", "ValvotroButton", "LikeButton", "StyleButton", "ExitButton" };
    /// <summary>
    /// Print's header line already reports these objects, so its list of changed objects leaves
    /// them out.
    /// </summary>
    static string[] HEADER = { "PlayerAName", "PlayerAScore", "PlayerBName", "PlayerBScore", "TurnTimerTextA", "TurnTimerTextB", "PlayerATurn", "PlayerBTurn" };

    public static void BuildScene (string sceneName) {
        // MainCamera is the tag Unity's Camera.main looks up; the camera sits 10 units above the
        // board's plane.
        new GameObject ("Main Camera") { tag = "MainCamera" }.AddComponent<Camera> ().transform.localPosition = new Vector3 (0, 10, 0);

        GameObject background = Make ("Background", null, new Vector3 (0, -1, 0), new Vector3 (20, 1, 20), false);
        game = background.AddComponent<GameManager> ();
        background.AddComponent<AudioSource> ();
        // Gives every public Material and AudioClip field of GameManager a new object named after
        // the field, so these fields are not null and Print shows which one an object uses; this
        // must come before the lines below that read the turn indicator and player materials.
        foreach (FieldInfo f in typeof (GameManager).GetFields ()) {
            if (f.FieldType == typeof (Material)) {
                f.SetValue (game, new Material { name = f.Name });
            } else if (f.FieldType == typeof (AudioClip)) {
                f.SetValue (game, new AudioClip { name = f.Name });
            }
        }
        // TextureRandomizer indexes this array with GameManager.backfotoIndex, so that index has
        // to stay within 0 to 2.
        Texture[] textures = { new Texture { name = "availableTextures0" }, new Texture { name = "availableTextures1" }, new Texture { name = "availableTextures2" } };
        background.AddComponent<TextureRandomizer> ().availableTextures = textures;
        // Unity calls TextureRandomizer's Start before the object's first frame, not inside
        // AddComponent, so the material set here is in place when Start writes its texture into
        // it.
        background.GetComponent<Renderer> ().material = new Material { name = "backgroundMat" };

        for (int i = 0; i < BUTTONS.Length; i++) {
            Make (BUTTONS [i], null, new Vector3 (5 + 2 * (i % 2), 1, 2 * (i / 2) - 8), new Vector3 (1, 0.1f, 1), true);
        }
        game.playmodeBtn = Find ("PlaymodeButton");
        game.difficultyBtn = Find ("DifficultyButton");
        game.musicBtn = Find ("MusicButton");
        game.soundBtn = Find ("SoundButton");
        game.styleBtn = Find ("StyleButton");
        game.turnWaitTimeButton = Find ("WaitTimeButton");
        // The button image shares the background's three textures.
        game.BackfotoButtonImage = Make ("BackfotoButtonImage", null, new Vector3 (9, 1, 0), new Vector3 (1, 0.1f, 1), false);
        game.BackfotoButtonImage.GetComponent<Renderer> ().material = new Material { name = "backfotoButtonImageMat" };
        game.BackfotoButtonImage.AddComponent<TextureRandomizer> ().availableTextures = textures;

        game.turnWaitTimeText = Text ("TurnWaitTimeText", new Vector3 (9, 1, -2), true);
        game.playerAName = Text ("PlayerAName", new Vector3 (-5, 1, 4), true);
        game.playerAScore = Text ("PlayerAScore", new Vector3 (-5, 1, 3), true);
        game.playerBName = Text ("PlayerBName", new Vector3 (-5, 1, -3), true);
        game.playerBScore = Text ("PlayerBScore", new Vector3 (-5, 1, -4), true);
        // Both turn timers start hidden; Print reads the timer text from whichever one is shown.
        game.turnTimerTextA = Text ("TurnTimerTextA", new Vector3 (-6, 1, 4), false);
        game.turnTimerTextB = Text ("TurnTimerTextB", new Vector3 (-6, 1, -4), false);
        // The turn markers start hidden and use the indicator materials that the reflection step
        // above created.
        game.playerATurn = Make ("PlayerATurn", null, new Vector3 (-4, 1, 4), new Vector3 (0.5f, 0.1f, 0.5f), false);
        game.playerATurn.GetComponent<Renderer> ().material = game.turnAIndicatorMat;
        game.playerATurn.GetComponent<Renderer> ().enabled = false;
        game.playerBTurn = Make ("PlayerBTurn", null, new Vector3 (-4, 1, -4), new Vector3 (0.5f, 0.1f, 0.5f), false);
        game.playerBTurn.GetComponent<Renderer> ().material = game.turnBIndicatorMat;
        game.playerBTurn.GetComponent<Renderer> ().enabled = false;
        game.winnerA = Make ("WinnerA", null, new Vector3 (0, 2, 2), new Vector3 (0.05f, 0.1f, 0.05f), false);
        game.winnerA.GetComponent<Renderer> ().enabled = false;
        game.winnerB = Make ("WinnerB", null, new Vector3 (0, 2, -2), new Vector3 (0.05f, 0.1f, 0.05f), false);
        game.winnerB.GetComponent<Renderer> ().enabled = false;
        game.backgroundAudio = Make ("BackgroundAudio", null, new Vector3 (0, -2, 0), new Vector3 (1, 1, 1), false);
        game.backgroundAudio.AddComponent<AudioSource> ();
        game.menuArea = Make ("MenuArea", null, new Vector3 (-10, 3, 0), new Vector3 (8, 0.1f, 8), false);
        game.helpPlane = Make ("HelpPlane", null, new Vector3 (0, 4, -15), new Vector3 (8, 0.1f, 8), false);
        game.byeArea = Make ("ByeArea", null, new Vector3 (10, 5, 0), new Vector3 (8, 0.1f, 8), false);
        game.loadingPlane = Make ("LoadingPlane", null, new Vector3 (0, 6, 0), new Vector3 (20, 0.1f, 20), false);
        // A child of the loading plane, so its local values combine with the plane's scale of (20,
        // 0.1, 20): it ends at world (0, 6.01, 0) with a scale of (4, 0.1, 4).
        game.loadingBannerImage = Make ("LoadingBannerImage", game.loadingPlane.transform, new Vector3 (0, 0.1f, 0), new Vector3 (0.2f, 1, 0.2f), false);

        // The negative x scale mirrors the board so column numbers grow with world x: a piece's
        // local x of 0.35 - 0.1 * col becomes world 0.8 * col - 2.8, putting column 0 at -2.8 and
        // column 7 at 2.8; rows work the same way on z without the flip, and Tap and At use the
        // same formula.
        Transform board = Make ("Board", null, new Vector3 (0, 0, 0), new Vector3 (-8, 8, 8), false).transform;
        // Scaled by the board, Tahta becomes 6.4 by 6.4 world units, eight squares of 0.8.
        Make ("Tahta", board, new Vector3 (0, 0, 0), new Vector3 (0.8f, 0.01f, 0.8f), true).tag = "Tahta";
        // Nine pieces a side in 3 by 3 blocks: A fills columns 0 to 2 of rows 5 to 7, B columns 5
        // to 7 of rows 0 to 2; for i = 4, PulA4 goes to column 1, row 6 and PulB4 to column 6, row
        // 1.
        for (int i = 0; i < 9; i++) {
            Piece ("PulA", i, board, i % 3, 5 + i / 3, game.playerAMatUnholded);
            Piece ("PulB", i, board, 5 + i % 3, i / 3, game.playerBMatUnholded);
        }
    }

    /// <summary>
    /// The parent is set before localPosition and localScale because Unity keeps an object's world
    /// position when its parent changes, so in the other order the given values would end up as
    /// world values. The MeshRenderer added to every object is what later
    /// GetComponent&lt;Renderer&gt; calls find.
    /// </summary>
    static GameObject Make (string name, Transform parent, Vector3 localPosition, Vector3 localScale, bool collider) {
        GameObject o = new GameObject (name);
        o.transform.parent = parent;
        o.transform.localPosition = localPosition;
        o.transform.localScale = localScale;
        o.AddComponent<MeshRenderer> ();
        if (collider) {
            o.AddComponent<Collider> ();
        }
        return o;
    }

    static GameObject Text (string name, Vector3 position, bool shown) {
        GameObject o = Make (name, null, position, new Vector3 (1, 0.1f, 1), false);
        o.AddComponent<TextMesh> ();
        o.GetComponent<Renderer> ().enabled = shown;
        return o;
    }

    /// <summary>
    /// The tag string serves as both the name prefix (PulA0 to PulA8) and the tag; Print draws its
    /// fourth character, A or B.
    /// </summary>
    static void Piece (string tag, int i, Transform board, int col, int row, Material material) {
        GameObject o = Make (tag + i, board, new Vector3 (-col * 0.1f + 0.35f, 0.01f, row * 0.1f - 0.35f), new Vector3 (0.08f, 0.01f, 0.08f), true);
        o.tag = tag;
        o.GetComponent<Renderer> ().material = material;
    }

    /// <summary>
    /// Main treats a null result as no such object and checks for it before tapping.
    /// </summary>
    public static GameObject Find (string name) {
        return Host.objects.Find (o => o.name == name);
    }

    // builds and loads the scene, then lets the loading animation play
    public static void Load () {
        Host.buildScene = BuildScene;
        Host.LoadScene ("CinDama");
        Wait (2);
    }

    /// <summary>
    /// Runs one Host frame per Time.deltaTime of the given time, rounded: with a deltaTime of 0.02,
    /// Wait (1) is 50 frames, and less than half a frame runs none.
    /// </summary>
    public static void Wait (float seconds) {
        for (int i = Mathf.RoundToInt (seconds / Time.deltaTime); i > 0; i--) {
            Host.Frame ();
        }
    }

    // a tap where the object stands, then one second
    public static void Tap (string name) {
        // World x and z become the tap's x and y; the name must exist, or Find's null result
        // throws here.
        Vector3 p = Find (name).transform.position;
        Host.Tap (new Vector3 (p.x, p.z, 0));
        Wait (1);
    }

    // a tap on the middle of board column col, row row (0-7), then one second
    public static void Tap (int col, int row) {
        // 0.8 * col - 2.8 is the centre of the square, the spot a piece there stands on: column 3,
        // row 4 gives (-0.4, 0.4).
        Host.Tap (new Vector3 (col * 0.8f - 2.8f, row * 0.8f - 2.8f, 0));
        Wait (1);
    }

    // the piece that stands on board column col, row row, as a player sees it, or null
    public static GameObject At (int col, int row) {
        // Inverts the board formula by rounding, so a piece counts for its nearest square: x =
        // -0.4 gives 2.4 / 0.8 = 3. Only tags starting with Pul qualify, so Tahta is never found,
        // and if two pieces share a square the first one found wins.
        return Host.objects.Find (o => o.tag.StartsWith ("Pul") && Mathf.RoundToInt ((o.transform.position.x + 2.8f) / 0.8f) == col && Mathf.RoundToInt ((o.transform.position.z + 2.8f) / 0.8f) == row);
    }

    /// <summary>
    /// Print compares these strings to see whether an object changed, so any detail added here also
    /// counts as a change.
    /// </summary>
    static string Look (GameObject o) {
        string look = "at " + o.transform.position;
        Renderer r = o.GetComponent<Renderer> ();
        if (r != null) {
            look += r.enabled ? ", shown" : ", hidden";
            if (r.material != null) {
                look += ", " + r.material.name + " " + r.material.color + (r.material.mainTexture != null ? ", texture " + r.material.mainTexture.name : "");
            }
        }
        TextMesh t = o.GetComponent<TextMesh> ();
        return t != null ? look + ", text \"" + t.text + "\"" : look;
    }

    static Dictionary<string, string> Looks () {
        Dictionary<string, string> looks = new Dictionary<string, string> ();
        foreach (GameObject o in Host.objects) {
            // Keyed by name, so of two objects with the same name only the last one listed is
            // kept.
            looks [o.name] = Look (o);
        }
        return looks;
    }

    public static string TextOf (string name) {
        return Find (name).GetComponent<TextMesh> ().text;
    }

    public static bool Shown (string name) {
        return Find (name).GetComponent<Renderer> ().enabled;
    }

    /// <summary>
    /// Draws row 7 first so row 0 ends up at the bottom; a piece is drawn lowercase when its
    /// material is one of the held materials, compared by reference. After the header it lists each
    /// object other than pieces and header objects whose look is new or differs from before; the
    /// empty dictionary of the first call lists them all.
    /// </summary>
    static void Print (Dictionary<string, string> before) {
        Console.WriteLine ("   0 1 2 3 4 5 6 7   (a, b: the held piece)");
        for (int r = 7; r >= 0; r--) {
            string line = " " + r;
            for (int c = 0; c < 8; c++) {
                GameObject piece = At (c, r);
                Material m = piece != null ? piece.GetComponent<Renderer> ().material : null;
                bool held = m == game.playerAMatHolded || m == game.playerBMatHolded;
                line += " " + (piece == null ? '.' : held ? char.ToLower (piece.tag [3]) : piece.tag [3]);
            }
            Console.WriteLine (line);
        }
        string turn = Shown ("PlayerATurn") ? "A" : Shown ("PlayerBTurn") ? "B" : "-";
        string timer = Shown ("TurnTimerTextA") ? TextOf ("TurnTimerTextA") : Shown ("TurnTimerTextB") ? TextOf ("TurnTimerTextB") : "-";
        Console.WriteLine ("turn: {0}   A {1} {2} : {3} {4} B   turn timer: {5}", turn, TextOf ("PlayerAName"), TextOf ("PlayerAScore"), TextOf ("PlayerBScore"), TextOf ("PlayerBName"), timer);
        foreach (KeyValuePair<string, string> look in Looks ()) {
            string old;
            if (!look.Key.StartsWith ("Pul") && Array.IndexOf (HEADER, look.Key) < 0 && (!before.TryGetValue (look.Key, out old) || old != look.Value)) {
                Console.WriteLine ("  {0}: {1}", look.Key, look.Value);
            }
        }
    }

    // one command a line: an object's name taps it, "C R" taps board column C, row R, "wait S" lets S seconds pass
    public static void Main () {
        Load ();
        Print (new Dictionary<string, string> ());
        string line;
        // Stops at end of input or once Host.quit is set.
        while (!Host.quit && (line = Console.ReadLine ()) != null) {
            // Blank lines are skipped without an echo, and with an object name any words after the
            // first are ignored.
            string[] words = line.Trim ().Split (' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) {
                continue;
            }
            Console.WriteLine ("> " + line.Trim ());
            // Taken before the command runs, so Print lists only what the command changed.
            Dictionary<string, string> before = Looks ();
            int col, row;
            // Checked in this order: wait, then two numbers, then a name; numbers outside 0 to 7
            // still tap, just off the board. float.Parse with the invariant culture reads 0.5 with
            // a point whatever the locale and throws on anything that is not a number.
            if (words.Length == 2 && words [0] == "wait") {
                Wait (float.Parse (words [1], System.Globalization.CultureInfo.InvariantCulture));
            } else if (words.Length == 2 && int.TryParse (words [0], out col) && int.TryParse (words [1], out row)) {
                Tap (col, row);
            } else if (Find (words [0]) != null) {
                Tap (words [0]);
            } else {
                // An unknown name prints no board.
                Console.WriteLine ("no such object: " + words [0]);
                continue;
            }
            Print (before);
        }
    }
}
