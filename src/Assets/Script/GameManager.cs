/*
 * Runs a two-player race game on an 8x8 grid. Each side starts with a 3x3 block in one corner and
 * moves it into the opposite corner using orthogonal steps and jumps. An optional computer
 * opponent plays side A. Update starts tikTracer every frame; tikTracer sends menu buttons by
 * object name and piece or board taps by tag, and the computer drives the same path by setting
 * computerHitObj instead of making a real tap. The int grid pieces mirrors where the piece objects
 * stand. MovePiece updates it and then either opens a timed window for another jump or ends the
 * turn through StopTurnCounter and UpdateTurn. Settings, scores and the last winner live in
 * PlayerPrefs and are read back in Awake and Start on every scene load.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Created once through AdsManager.Init on the first Awake. Because it is static, it is kept
    /// across the scene reloads that start each new game.
    /// </summary>
    private static AdsManager AdsManagerObj = null;
    /// <summary>
    /// Chooses which of the two rewarded-ad calls ShowRewardedAd makes next. It flips after every
    /// call and, being static, keeps alternating across reloads.
    /// </summary>
    private static bool AdmobNotUnity = true;

    public Material turnAIndicatorMat;
    public Material turnBIndicatorMat;

    /// <summary>
    /// Shown as side A's name whenever the device plays that side.
    /// </summary>
    static string DEFAULT_COMPUTER = "DEVICE";
    static string DEFAULT_PLAYER_A = "GUEST";
    static string DEFAULT_PLAYER_B = "HOST";
    /// <summary>
    /// Static, so names and scores survive the scene reload after each game. Awake still overwrites
    /// them from PlayerPrefs, passing the current values as defaults.
    /// </summary>
    public static string playerANameStr = DEFAULT_PLAYER_A;
    static int DEFAULT_SCORE = 0;
    public static int playerAScoreInt = DEFAULT_SCORE;
    public static string playerBNameStr = DEFAULT_PLAYER_B;
    public static int playerBScoreInt = DEFAULT_SCORE;
    /// <summary>
    /// True while side A is to move. Side A's pieces are stored as -1 in pieces and side B's as 1,
    /// and in device mode the computer plays side A.
    /// </summary>
    public static bool itsTurnA = true;

    /// <summary>
    /// Seconds allowed to continue a jump chain before the turn passes. WaitTimeButtonPressed
    /// cycles it through 3, 5, 7 and 9.
    /// </summary>
    int TurnWaitTime;
    public GameObject turnWaitTimeText;
    public GameObject turnWaitTimeButton;

    public GameObject playerAName;
    public GameObject playerAScore;
    public GameObject playerBName;
    public GameObject playerBScore;

    public GameObject playerATurn;
    public GameObject playerBTurn;

    /// <summary>
    /// The Holded material of each pair marks the selected piece; tikTracer and StopTurnCounter
    /// swap between the two. Both materials of a pair get the same player color, so any visible
    /// difference comes from their other settings.
    /// </summary>
    public Material playerAMatUnholded;
    public Material playerAMatHolded;
    public Material playerBMatUnholded;
    public Material playerBMatHolded;

    public AudioClip menuTik;
    public AudioClip pulTirs;

    public GameObject backgroundAudio;
    public GameObject musicBtn;
    public Material musicOnMat;
    public Material musicOffMat;

    public GameObject soundBtn;
    public Material soundOnMat;
    public Material soundOffMat;

    public GameObject styleBtn;
    public Material styleRightMat;
    public Material styleLeftMat;
    /// <summary>
    /// Picks the mirror layout. It decides the start corners, the goal corner GameOver checks and
    /// the direction the computer searches.
    /// </summary>
    bool styleRight;

    public GameObject menuArea;
    public GameObject byeArea;
    /// <summary>
    /// Board model indexed [column, row]: 0 is empty, -1 is side A, 1 is side B. It must agree with
    /// the piece objects' local positions, because every method recovers a piece's cell from its
    /// transform as column = (0.4 - x) / 0.1 and row = (0.4 + z) / 0.1, truncated.
    /// </summary>
    int[,] pieces = new int [8,8];
    /// <summary>
    /// Gates Update: while false, no tikTracer starts, so real taps and computer taps both wait.
    /// animateButton clears it for the length of a button bounce.
    /// </summary>
    bool canTap;

    /// <summary>
    /// Piece selected by the side to move, or null. During a jump chain it stays selected and is
    /// the only piece the computer considers.
    /// </summary>
    GameObject holdedPiece;
    /// <summary>
    /// Non-null only while MovePiece animates. It blocks new moves, piece selection and the menu
    /// button.
    /// </summary>
    GameObject movingPiece;
    /// <summary>
    /// True while the post-jump countdown runs. While it is set, single steps are refused and the
    /// selection cannot move to another piece.
    /// </summary>
    bool turnCounterRunning;
    /// <summary>
    /// Elapsed seconds of the current countdown. StartTurnCounter sets it back to 0 to restart the
    /// window after each further jump.
    /// </summary>
    float turnT;

    public GameObject turnTimerTextA;
    public GameObject turnTimerTextB;
    /// <summary>
    /// Countdown label of the side to move; it is reassigned whenever itsTurnA changes.
    /// </summary>
    GameObject turnTimerText;

    public GameObject winnerA;
    public GameObject winnerB;
    public  AudioClip winnerSound;

    /// <summary>
    /// Counts turn changes. It is static but reset in Awake, so it measures only the current game.
    /// More than TURN_COUNT_FOR_AD turns, that is at least 11, makes a replay, restart or exit show
    /// an ad.
    /// </summary>
    static int turnCountForAd = 0;
    static int TURN_COUNT_FOR_AD = 10;

    public GameObject helpPlane;

    /// <summary>
    /// -1 appears only briefly, set just before PlayModeButtonPressed so its increment lands on 0.
    /// Awake uses the same idea by decrementing the saved value before calling it.
    /// </summary>
    int computerMode; // 0 player, 1 device
    /// <summary>
    /// Set by DoComputerMove and cleared by UpdateTurn or by an aborted TapComputerMove.
    /// MenuAreaInOut checks it so that closing the menu does not start a second computer move.
    /// </summary>
    bool computerMoveRunning;
    int PLAYMODE_COUNT = 2;

    /// <summary>
    /// When non-null, tikTracer handles this object as if the user had tapped it. This is how the
    /// computer first selects a piece and then taps the board.
    /// </summary>
    GameObject computerHitObj;
    /// <summary>
    /// Board cell coordinates used instead of a raycast point when the computer taps the board.
    /// They are set to cell + 0.5, so the fraction test in tikTracer always passes.
    /// </summary>
    float tahtaHitCol, tahtaHitRow;

    public GameObject loadingPlane;
    bool loaded;
    public GameObject loadingBannerImage;

    public GameObject playmodeBtn;
    public Material playmodePlayerMat;
    public Material playmodeDeviceMat;

    public GameObject difficultyBtn;
    public Material difficulty0Mat;
    public Material difficulty1Mat;
    public Material difficulty2Mat;
    public Material difficulty3Mat;

    /// <summary>
    /// In device mode the difficulty runs from 1 to 3. Level 1 takes the first forward move found,
    /// level 2 searches the longest chain for a random piece, and level 3 also picks the piece with
    /// the longest chain. Level 0 only selects the idle button image in player mode.
    /// </summary>
    int DIFFICULTY_COUNT = 4;
    int difficultyMode = 1;

    /// <summary>
    /// Best move sequence found by ForwardSideMoveList, stored as successive steps.
    /// ChooseComputerMove takes its first entry per move, and DoComputerMove keeps it between jumps
    /// of the same turn.
    /// </summary>
    List<ColRow> ColRowListGlobal;
    /// <summary>
    /// Largest depth reached in the current search, counting 2 per jump and 1 per step.
    /// </summary>
    int depthglobal;

    public static int backfotoIndex;
    public GameObject BackfotoButtonImage;

    /// <summary>
    /// Palette cycled by the color buttons. Both sides' indices default to 0 when nothing is saved.
    /// </summary>
    Color[] PieceColors = { Color.white, Color.red, Color.green, Color.blue, Color.yellow, Color.cyan, Color.gray, Color.magenta};
    int playerAColorIndex;
    int playerBColorIndex;

    RaycastHit hitInfo;
    Ray ray;

    /// <summary>
    /// Reads every saved setting and rebuilds the board state. It runs on each scene load,
    /// including the reload after each game.
    /// </summary>
    void Awake() {
        // Ads are initialised only on the first load, because the static reference persists.
        if (AdsManagerObj == null) {
            AdsManager.Init ();
            AdsManagerObj = AdsManager.adsManagerObj;
        }
        // The side that did not win last starts. GameOverAnimation stores 1 when A wins, which
        // makes itsTurnA false here.
        itsTurnA = (PlayerPrefs.GetInt ("lastWinnerIsA", 0) == 0);
        turnTimerText = itsTurnA ? turnTimerTextA : turnTimerTextB;

        playerANameStr = PlayerPrefs.GetString ("playerANameStr", playerANameStr);
        playerAScoreInt = PlayerPrefs.GetInt ("playerAScoreInt", playerAScoreInt);

        playerBNameStr = PlayerPrefs.GetString ("playerBNameStr", playerBNameStr);
        playerBScoreInt = PlayerPrefs.GetInt ("playerBScoreInt", playerBScoreInt);

        // PlayModeButtonPressed advances the mode, so the saved value is decremented first; the
        // call brings it back to itself while refreshing the button and name label. Saved 1
        // becomes 0 and then (0 + 1) % 2 = 1; saved 0 becomes -1 and then 0.
        computerMode = PlayerPrefs.GetInt ("computerMode", 0);
        computerMode--;
        PlayModeButtonPressed();

        playerAScore.GetComponent<TextMesh>().text = playerAScoreInt.ToString();
        playerBName.GetComponent<TextMesh>().text = playerBNameStr;
        playerBScore.GetComponent<TextMesh>().text = playerBScoreInt.ToString();

        // Same idea for difficulty, but only in device mode, because DifficultyButtonPressed
        // returns early in player mode and would not add the 1 back. Saved 3 in device mode
        // becomes 2, is stored, and is then pressed back to 3.
        difficultyMode = PlayerPrefs.GetInt("difficultyMode", 1);
        if (computerMode != 0) {
            difficultyMode--;
        }
        PlayerPrefs.SetInt("difficultyMode", difficultyMode);
        DifficultyButtonPressed();

        TurnWaitTime = PlayerPrefs.GetInt ("TurnWaitTime", 5);
        turnWaitTimeText.GetComponent<TextMesh>().text = TurnWaitTime.ToString();

        backfotoIndex = PlayerPrefs.GetInt("backfotoIndex", 1);
        playerAColorIndex = PlayerPrefs.GetInt ("playerAColorIndex", 0);
        playerBColorIndex = PlayerPrefs.GetInt ("playerBColorIndex", 0);

        turnAIndicatorMat.color = PieceColors [playerAColorIndex];

        playerAMatHolded.color = PieceColors [playerAColorIndex];
        playerAMatUnholded.color = PieceColors [playerAColorIndex];

        turnBIndicatorMat.color = PieceColors [playerBColorIndex];

        playerBMatHolded.color = PieceColors [playerBColorIndex];
        playerBMatUnholded.color = PieceColors [playerBColorIndex];
                
        computerHitObj = null;
        holdedPiece = null;
        movingPiece = null;
        // InitPiecesArray always lays out the right style here. Start then mirrors both board and
        // pieces if the saved style is left.
        styleRight = true;
        InitPiecesArray ();
        turnCountForAd = 0;
    }

    void Start () {
        styleRight = PlayerPrefs.GetInt ("styleRight", 1) == 1;
        styleBtn.GetComponent<Renderer>().material = (styleRight) ? styleRightMat : styleLeftMat; 
        if (!styleRight) {
            StyleReverser ();
        }

        // Music and sound state come from PlayerPrefs. playSound also checks the sound flag before
        // every clip.
        if (PlayerPrefs.GetInt ("musicOn", 1) == 1) {
            backgroundAudio.GetComponent<AudioSource>().mute = false;
            musicBtn.GetComponent<Renderer>().material = musicOnMat;
        } else {
            backgroundAudio.GetComponent<AudioSource>().mute = true;
            musicBtn.GetComponent<Renderer>().material = musicOffMat;
        }
        if (PlayerPrefs.GetInt ("soundOn", 1) == 1) {
            GetComponent<AudioSource>().mute = false;
            soundBtn.GetComponent<Renderer>().material = soundOnMat;
        } else {
            GetComponent<AudioSource>().mute = true;
            soundBtn.GetComponent<Renderer>().material = soundOffMat;
        }

        turnT = 0;
        turnCounterRunning = false;
        canTap = true;

        // Input is accepted at once, but the computer's first move waits for LoadingOk at the end
        // of the banner animation.
        loaded = false;
        StartCoroutine (LoadingBannerAnim());
    }

    /// <summary>
    /// Shows the loading plane by moving it to z 0 and spins the banner. It then moves the plane
    /// back to z 15 and calls LoadingOk.
    /// </summary>
    IEnumerator LoadingBannerAnim() {
        loadingPlane.transform.localPosition = new Vector3(loadingPlane.transform.localPosition.x,loadingPlane.transform.localPosition.y,0);
        yield return (new WaitForSeconds (0.1f));
        float t = 0f;
        while (t<1f) {
            // t rises 0.8 per second, so the spin lasts about 1.25 s. SmoothStep eases the angle
            // from 180 to 900 degrees, two full turns, and % 360 keeps it within one turn.
            t += Time.deltaTime * 0.8f;
            loadingBannerImage.transform.rotation = Quaternion.Euler(new Vector3 (0,(Mathf.SmoothStep (180, 360*2+180, t) % 360),0));
            yield return 0;
        }
        loadingPlane.transform.localPosition = new Vector3(loadingPlane.transform.localPosition.x,loadingPlane.transform.localPosition.y,15);
        LoadingOk ();
        yield return (new WaitForSeconds (0.2f));
    }

    /// <summary>
    /// Starts play: showing the turn icon also launches the computer if it moves first.
    /// </summary>
    void LoadingOk () {
        loaded = true;
        ShowTurnIcon ();
    }

    /// <summary>
    /// A fresh tikTracer coroutine starts every frame while taps are allowed. Most end in the same
    /// frame because no release is detected.
    /// </summary>
    void Update () {      
        if (canTap) {
            StartCoroutine (tikTracer());
        }
    }

    void LateUpdate() {
    }

    /// <summary>
    /// Fills a 3x3 block of 1 (side B) and a 3x3 block of -1 (side A) in opposite corners. In right
    /// style, B sits at columns 5–7, rows 0–2 and A at columns 0–2, rows 5–7. In left style, B sits
    /// at columns 0–2, rows 0–2 and A at columns 5–7, rows 5–7.
    /// </summary>
    void InitPiecesArray () {
        for (int c = 0; c < 8; c++) {
            for (int p = 0; p < 8; p++) {
                if (styleRight) {
                    if (c >= 5 && p < 3) {
                        pieces [c, p] = 1;
                    } else if (c < 3 && p >= 5) {
                        pieces [c, p] = -1;
                    } else {
                        pieces [c, p] = 0;
                    }
                } else {
                    if (c < 3 && p < 3) {
                        pieces [c, p] = 1;
                    } else if (c >= 5 && p >= 5) {
                        pieces [c, p] = -1;
                    } else {
                        pieces [c, p] = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends the move of the side in itsTurnA. GameOver is checked before the side flips, so the
    /// winner is the side that just moved, and GameOverAnimation reads itsTurnA unchanged.
    /// </summary>
    void UpdateTurn () {
        turnCountForAd++;
        computerMoveRunning = false;
        if (GameOver()) {
            GameOverAnimation ();
        } else {
            itsTurnA = !itsTurnA;
            turnTimerText = itsTurnA ? turnTimerTextA : turnTimerTextB;
            ShowTurnIcon ();
        }
    }

    /// <summary>
    /// Shows the indicator for the side to move. In device mode, side A's turn also starts a fresh
    /// computer move.
    /// </summary>
    void ShowTurnIcon() {
        if (itsTurnA) {
            playerATurn.GetComponent<MeshRenderer> ().enabled = true;
            playerBTurn.GetComponent<MeshRenderer> ().enabled = false;
            if (computerMode != 0) {
                DoComputerMove (false);
            }
        } else {
            playerATurn.GetComponent<MeshRenderer> ().enabled = false;
            playerBTurn.GetComponent<MeshRenderer> ().enabled = true;
        }
    }

    /// <summary>
    /// If the source is already playing, only the clip is swapped and Play is not called again.
    /// </summary>
    void playSound(AudioClip sound) {
        if (PlayerPrefs.GetInt ("soundOn", 1) == 1) {
            GetComponent<AudioSource>().clip = sound;
            if (!GetComponent<AudioSource>().isPlaying) {
                GetComponent<AudioSource>().Play ();
            }
        }
    }

    /// <summary>
    /// Handles at most one release per frame. It builds a ray from a touch that ended, a mouse
    /// release or the pending computer target, then acts on the hit object by name for menu buttons
    /// or by tag for pieces and the board.
    /// </summary>
    IEnumerator tikTracer() {
        bool allowPieceOrBoardClick = true;
        // In device mode during side A's turn, a real tap can still press menu buttons but never
        // reaches pieces or the board; those moves come only through computerHitObj.
        if (itsTurnA && computerMode != 0) {
            if (computerHitObj == null) {
                allowPieceOrBoardClick = false;
                if (Input.touches.Length>0 && Input.touches[0].phase == TouchPhase.Ended) {
                    ray = Camera.main.ScreenPointToRay (Input.touches [0].position);    
                } else if (Input.GetMouseButtonUp(0)) {
                    ray = Camera.main.ScreenPointToRay (Input.mousePosition);
                } else {
                    yield break;
                }
            } else {
                // For a computer tap, the ray only has to satisfy the raycast test below. The hit
                // object and board cell come from computerHitObj and the tahtaHit fields.
                ray = Camera.main.ScreenPointToRay (computerHitObj.transform.position);
            }
        } else if (Input.touches.Length>0 && Input.touches[0].phase == TouchPhase.Ended) {
            ray = Camera.main.ScreenPointToRay (Input.touches [0].position);        
        } else if (Input.GetMouseButtonUp(0)) {
            ray = Camera.main.ScreenPointToRay (Input.mousePosition);
        } else {
            yield break;
        }

        // A computer target is processed even when the raycast hits nothing.
        if (Physics.Raycast (ray, out hitInfo) || computerHitObj != null) {
            GameObject objectHit = (computerHitObj != null) ? computerHitObj : hitInfo.transform.gameObject;
            string cmd = objectHit.name;
            // Each button case plays the click, bounces the button, waits 0.2 s so the bounce is
            // seen, runs the action and stops. No piece handling follows a button.
            switch (cmd) {
                case "PlaymodeButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    PlayModeButtonPressed ();
                    yield break;
                case "DifficultyButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    DifficultyButtonPressed ();
                    yield break;
                case "MenuButton":
                    // The menu cannot open while a jump countdown runs or a piece is moving.
                    if (!turnCounterRunning && movingPiece == null) {
                        playSound (menuTik);
                        StartCoroutine (animateButton (objectHit));
                        yield return (new WaitForSeconds (0.2f));
                        MenuButtonPressed ();
                    }
                    yield break;
                case "ResumeButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    ResumeButtonPressed ();
                    yield break;
                case "RestartButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    RestartButtonPressed ();
                    yield break;
                case "MusicButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    MusicButtonPressed ();
                    yield break;
                case "SoundButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    SoundButtonPressed ();
                    yield break;
                case "WaitTimeButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    WaitTimeButtonPressed ();
                    yield break;
                case "BackfotoButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    BackfotoButtonPressed ();
                    yield break;
                case "PlayerAColorButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    PlayerAColorButtonPressed ();
                    yield break;
                case "PlayerBColorButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    PlayerBColorButtonPressed ();
                    yield break;
                case "HelpButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    HelpButtonPressed ();
                    yield break;
                case "LeaveHelpButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    LeaveHelpButtonPressed ();
                    yield break;
                case "ValvotroButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    ValvotroButtonPressed ();
                    yield break;
                case "LikeButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    LikeButtonPressed ();
                    yield break;
                case "StyleButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    yield return (new WaitForSeconds (0.2f));
                    StyleButtonPressed ();
                    yield break;
                case "ExitButton":
                    playSound (menuTik);
                    StartCoroutine (animateButton (objectHit));
                    // Exit waits longer, 0.5 s, and runs its own coroutine because it animates
                    // before quitting.
                    yield return (new WaitForSeconds (0.5f));
                    StartCoroutine (ExitButtonPressed ());
                    yield break;
            }
            if (allowPieceOrBoardClick) {
                switch (objectHit.tag) {
                    // Tapping an A piece on B's turn only bounces B's turn icon. On A's turn, the
                    // first tap selects a piece. Tapping the selected piece again ends the turn
                    // early if a countdown runs, and otherwise deselects it. Tapping another piece
                    // moves the selection, but not during a countdown, which ties the chain to one
                    // piece.
                    case "PulA":
                        if (movingPiece == null) {
                            if (!itsTurnA) {
                                StartCoroutine (animateButton (playerBTurn));
                                break;
                            }
                            if (holdedPiece == null) {
                                playSound (menuTik);
                                objectHit.GetComponent<Renderer>().material = playerAMatHolded;
                                holdedPiece = objectHit;
                            } else if (holdedPiece.Equals (objectHit)) {
                                if (turnCounterRunning) {
                                    StopTurnCounter ();
                                } else {
                                    playSound (menuTik);
                                    holdedPiece.GetComponent<Renderer>().material = playerAMatUnholded;
                                    holdedPiece = null;
                                }
                            } else {
                                if (!turnCounterRunning) {
                                    playSound (menuTik);
                                    holdedPiece.GetComponent<Renderer>().material = playerAMatUnholded;
                                    objectHit.GetComponent<Renderer>().material = playerAMatHolded;
                                    holdedPiece = objectHit;
                                }
                            }
                        }
                        break;
                    // Mirror of the PulA case for side B.
                    case "PulB":
                        if (movingPiece == null) {
                            if (itsTurnA) {
                                StartCoroutine (animateButton (playerATurn));
                                break;
                            }
                            if (holdedPiece == null) {
                                playSound (menuTik);
                                objectHit.GetComponent<Renderer>().material = playerBMatHolded;
                                holdedPiece = objectHit;
                            } else if (holdedPiece.Equals (objectHit)) {
                                if (turnCounterRunning) {
                                    StopTurnCounter ();
                                } else {
                                    playSound (menuTik);
                                    holdedPiece.GetComponent<Renderer>().material = playerBMatUnholded;
                                    holdedPiece = null;
                                }
                            } else {
                                if (!turnCounterRunning) {
                                    playSound (menuTik);
                                    holdedPiece.GetComponent<Renderer>().material = playerBMatUnholded;
                                    objectHit.GetComponent<Renderer>().material = playerBMatHolded;
                                    holdedPiece = objectHit;
                                }
                            }
                        }
                        break;
                    // Board taps move the held piece. World x and z span -3.2 to 3.2 in eight
                    // cells 0.8 wide, and a tap whose fractional cell position falls outside
                    // 0.1–0.9 is ignored as too close to a line. Example: x = -1.0 gives 2.75,
                    // column 2, accepted; x = -0.82 gives 2.975, rejected.
                    case "Tahta":
                        if (holdedPiece != null) {
                            float col = (computerHitObj != null) ? tahtaHitCol : ((hitInfo.point.x + 3.2f)/0.8f);
                            float row = (computerHitObj != null) ? tahtaHitRow : ((hitInfo.point.z + 3.2f)/0.8f);
                            int col_tam = (int)col;
                            int row_tam = (int)row;
                            float col_kesir = col - col_tam;
                            float row_kesir = row - row_tam;
                            if (col_kesir >= 0.1f && col_kesir <= 0.9f) {
                                if (row_kesir >= 0.1f && row_kesir <= 0.9f) {
                                    // MovePiece starts only for a legal target, and it does
                                    // nothing if another move is still animating.
                                    if (MoveIsPossible (col_tam, row_tam)) {
                                        StartCoroutine (MovePiece (col_tam, row_tam));
                                    }
                                }
                            }
                        }
                        break;
                }
                // Clears the computer target so each of its taps is handled exactly once.
                computerHitObj = null;
            }
        }
    }

    /// <summary>
    /// Slides the held piece to cell (col, row) over about 0.2 s, since t grows 5 per second. It
    /// then updates pieces and decides whether the turn continues.
    /// </summary>
    IEnumerator MovePiece (int col, int row) {
        if (movingPiece == null) {
            movingPiece = holdedPiece;
            playSound (pulTirs);
            float t = 0f;
            float xfrom = movingPiece.transform.localPosition.x;
            float zfrom = movingPiece.transform.localPosition.z;
            // Local position of a cell centre: x = 0.35 - 0.1·col and z = 0.1·row - 0.35. For
            // column 2, row 3 that gives x 0.15 and z -0.05. Converting back gives (0.4 -
            // 0.15)/0.1 = 2.5 → 2 and (0.4 - 0.05)/0.1 = 3.5 → 3; the half-cell offset keeps
            // truncation inside the cell.
            float xto = -col*0.1f+0.35f;
            float zto = row*0.1f-0.35f;
            while (t<1f) {
                t += Time.deltaTime*5;
                movingPiece.transform.localPosition = new Vector3(Mathf.SmoothStep(xfrom,xto,t),movingPiece.transform.localPosition.y,Mathf.SmoothStep(zfrom,zto,t));
                yield return 0;
            }
            playSound (menuTik);

            // The source cell is recovered from the starting position, so pieces must agree with
            // where the object stood.
            int prevcol = (int)((0.4f - xfrom)/0.1f);
            int prevrow = (int)((0.4f + zfrom)/0.1f);
            pieces [prevcol, prevrow] = 0;
            // The moved piece is written with its side's value: -1 for A, 1 for B.
            pieces [col, row] = itsTurnA ? -1 : 1;

            // A jump that can be followed by another opens the timed window; any other move ends
            // the turn.
            if (OtherMoveExists(prevcol, prevrow, col, row)) {
                StartTurnCounter ();
            } else {
                StopTurnCounter ();
            }
            movingPiece = null;
        }
    }

    /// <summary>
    /// Accepts only orthogonal moves onto an empty cell. That is either a one-cell step, refused
    /// while a countdown runs, or a two-cell jump over a cell holding a piece of either side.
    /// Example: a piece held at column 3, row 4 may jump to column 3, row 2 if pieces[3,3] is
    /// nonzero and pieces[3,2] is 0.
    /// </summary>
    bool MoveIsPossible (int col, int row) {
        float xfrom = holdedPiece.transform.localPosition.x;
        float zfrom = holdedPiece.transform.localPosition.z;

        int selectedCol = (int)((0.4f - xfrom)/0.1f);
        int selectedRow = (int)((0.4f + zfrom)/0.1f);

        // The held piece's own cell is nonzero, so tapping that cell never passes.
        if (pieces [col, row] == 0) {
            if (selectedCol == col) {
                if (Mathf.Abs (selectedRow - row) == 1 && !turnCounterRunning) {
                    return true;
                } else if (Mathf.Abs (selectedRow - row) == 2 && (pieces [col, (selectedRow + row) / 2] != 0)) {
                    return true;
                } 
            }
            if (selectedRow == row) {
                if (Mathf.Abs (selectedCol - col) == 1 && !turnCounterRunning) { 
                    return true;
                } else if (Mathf.Abs (selectedCol - col) == 2 && (pieces [(selectedCol + col) / 2, row] != 0)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Decides whether the piece that just reached (col, row) may jump again. A one-cell move
    /// returns false at once. Otherwise all four directions are tried: the neighbour must hold a
    /// piece, and the cell beyond must be empty and must not be the coordinate the piece came from.
    /// </summary>
    bool OtherMoveExists (int prevcol, int prevrow, int col, int row) {
        if (Mathf.Abs (prevcol - col) == 1 || Mathf.Abs (prevrow - row) == 1) {
            return false;
        }
        int c = col - 1;
        int p;
        // The neighbour must lie in 1–6 so that the landing cell beyond it stays within 0–7.
        if (c > 0 && c < 7) {
            if (pieces [c, row] != 0) {
                p = c - 1;
                if (p >= 0 && p <= 7) {
                    // Comparing with prevcol keeps the piece from being offered the jump straight
                    // back over the piece it just passed.
                    if (pieces [p, row] == 0 && p != prevcol) {
                        return true;
                    }
                }
            }
        }
        c = col + 1;
        if (c > 0 && c < 7) {
            if (pieces [c, row] != 0) {
                p = c + 1;
                if (p >= 0 && p <= 7) {
                    if (pieces [p, row] == 0 && p != prevcol) {
                        return true;
                    }
                }
            }
        }
        int r = row - 1;
        int x;
        if (r > 0 && r < 7) {
            if (pieces [col, r] != 0) {
                x = r - 1;
                if (x >= 0 && x <= 7) {
                    if (pieces [col, x] == 0 && x != prevrow) {
                        return true;
                    }
                }
            }
        }
        r = row + 1;
        if (r > 0 && r < 7) {
            if (pieces [col, r] != 0) {
                x = r + 1;
                if (x >= 0 && x <= 7) {
                    if (pieces [col, x] == 0 && x != prevrow) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Opens or extends the window for another jump. When the computer owns side A, it is asked to
    /// continue the chain. A countdown that is already running restarts from zero rather than being
    /// duplicated.
    /// </summary>
    void StartTurnCounter() {
        if (itsTurnA && computerMode != 0) {
            DoComputerMove (true);
        }
        if (turnCounterRunning) {
            turnT = 0;
        } else {
            turnTimerText.GetComponent<Renderer>().enabled = true;
            StartCoroutine (TurnCounter());
        }
    }
        
    /// <summary>
    /// Counts up to TurnWaitTime and shows the rounded seconds left; for example, 5 s with 1.3 s
    /// elapsed shows 4. It stops early once turnCounterRunning is cleared elsewhere, and on expiry
    /// it ends the turn itself.
    /// </summary>
    IEnumerator TurnCounter() {
        float turnWait = TurnWaitTime;
        turnCounterRunning = true;
        turnT = 0f;
        while (turnCounterRunning && turnT < turnWait) {
            turnT += Time.deltaTime;
            turnTimerText.GetComponent<TextMesh> ().text = Mathf.RoundToInt (turnWait - turnT).ToString ();
            yield return 0;
        }
        if (turnCounterRunning) {
            StopTurnCounter ();
        }
    }

    /// <summary>
    /// Ends the current side's turn. It hides the countdown, deselects the held piece with its
    /// side's material while itsTurnA has not yet flipped, then flips the turn.
    /// </summary>
    void StopTurnCounter() {
        turnTimerText.GetComponent<Renderer>().enabled = false;
        if (holdedPiece != null) {
            playSound (menuTik);
            holdedPiece.GetComponent<Renderer>().material = itsTurnA ? playerAMatUnholded : playerBMatUnholded;
            holdedPiece = null;
        }
        UpdateTurn ();
        // Cleared after UpdateTurn. A computer move started from there first waits 0.5 s, by which
        // time this flag is false.
        turnCounterRunning = false;
    }

    /// <summary>
    /// In device mode only, cycles 1 → 2 → 3 → 1, saves the value and shows the matching image. Any
    /// value outside that range resets to 1.
    /// </summary>
    void DifficultyButtonPressed () {
        if (computerMode == 0) {
            return;
        }
        difficultyMode++;
        if (difficultyMode <= 0) {
            difficultyMode = 1;
        }
        if (difficultyMode >= DIFFICULTY_COUNT) {
            difficultyMode = 1;
        }

        PlayerPrefs.SetInt ("difficultyMode", difficultyMode);

        if (difficultyMode == 1) {
            difficultyBtn.GetComponent<Renderer>().material = difficulty1Mat;        
        }
        else if (difficultyMode == 2) {
            difficultyBtn.GetComponent<Renderer>().material = difficulty2Mat;        
        }
        else if (difficultyMode == 3) {
            difficultyBtn.GetComponent<Renderer>().material = difficulty3Mat;        
        }
        else {
            difficultyBtn.GetComponent<Renderer>().material = difficulty0Mat;        
        }
    }

    /// <summary>
    /// Toggles between 0 (two players) and 1 (device plays side A) and saves the mode. It relabels
    /// side A with the device name or the stored player name and updates the difficulty image. In
    /// device mode, a saved difficulty outside 1–3 is corrected and saved.
    /// </summary>
    void PlayModeButtonPressed() {
        computerMode = (computerMode+1) % PLAYMODE_COUNT;
        PlayerPrefs.SetInt ("computerMode", computerMode);
        if (computerMode == 0) {
            playerAName.GetComponent<TextMesh>().text = playerANameStr;
            playmodeBtn.GetComponent<Renderer>().material = playmodePlayerMat;
            difficultyBtn.GetComponent<Renderer>().material = difficulty0Mat;
        } else {
            playerAName.GetComponent<TextMesh>().text = DEFAULT_COMPUTER;
            playmodeBtn.GetComponent<Renderer>().material = playmodeDeviceMat;

            if (difficultyMode <= 0) {
                difficultyMode = 1;
                PlayerPrefs.SetInt ("difficultyMode", difficultyMode);
            }
            if (difficultyMode >= DIFFICULTY_COUNT) {
                difficultyMode = 1;
                PlayerPrefs.SetInt ("difficultyMode", difficultyMode);
            }

            if (difficultyMode == 1) {
                difficultyBtn.GetComponent<Renderer>().material = difficulty1Mat;        
            }
            else if (difficultyMode == 2) {
                difficultyBtn.GetComponent<Renderer>().material = difficulty2Mat;        
            }
            else if (difficultyMode == 3) {
                difficultyBtn.GetComponent<Renderer>().material = difficulty3Mat;        
            }
            else {
                difficultyBtn.GetComponent<Renderer>().material = difficulty0Mat;        
            }
        }
    }

    /// <summary>
    /// One step of a planned computer move: from (c, r) to (col, row), whether it is a jump, and
    /// the total search depth after it.
    /// </summary>
    private class ColRow {
        public bool jump;
        public int c = -1;
        public int r = -1;    
        public int col = -1;
        public int row = -1;    
        public int depthout = -1;

        public ColRow(int _c, int _r, int _col, int _row, bool _jump, int _depthout) {
            c = _c;
            r = _r;
            col = _col;
            row = _row;
            jump = _jump;
            depthout = _depthout;
        }
    }

    /// <summary>
    /// A new turn starts with an empty plan. A continuation keeps the remaining planned jumps so
    /// they are played in order.
    /// </summary>
    void DoComputerMove (bool continuing) {
        computerMoveRunning = true;
        if (!continuing) {
            ColRowListGlobal = new List<ColRow> (); 
        }
        StartCoroutine (ChooseComputerMove(continuing));
    }
    /// <summary>
    /// Picks side A's move after a 0.5 s pause. It first tries forward moves on random pieces,
    /// marking each failed one in a board copy until every piece has been tried. If none moves on a
    /// fresh turn, it tries backward moves, and if there is still none it hands side A to a human
    /// and passes the turn.
    /// </summary>
    IEnumerator ChooseComputerMove (bool continuing) {
        yield return (new WaitForSeconds (0.5f));

        bool motionDone = false;
        int checkCount = 0;

        int[,] piecesCopy;
        // The copy serves only as a tried-marker: setting a cell to 1 keeps the random picker from
        // retrying that piece.
        piecesCopy = (int[,])pieces.Clone();

        GameObject[] pullarA;            
        if (continuing) {
            // In a continuation, only the piece already held may move.
            pullarA = new GameObject[] {holdedPiece};
        } else {
            pullarA = GameObject.FindGameObjectsWithTag ("PulA");
        } 

        GameObject pul;
        int col, row;
        while (!motionDone) {
            int p = Random.Range (0, pullarA.Length);

            // The hardest level replaces the random choice with the piece that can travel
            // farthest.
            if (pullarA.Length > 1 && difficultyMode >= 3) {
                p = PieceWithLongestJump(p);
            }

            pul = pullarA [p];
            int c = (int)((0.4f - pul.transform.localPosition.x) / 0.1f);
            int r = (int)((0.4f + pul.transform.localPosition.z) / 0.1f);
            print (string.Format("c:{0}, r:{1}; {2} {3}", c, r,pieces [c, r],piecesCopy [c, r]));

            if (piecesCopy [c, r] == -1) {
                bool result = false;
                
                // A plan left from earlier in the same turn is used before searching again.
                // PieceWithLongestJump clears the plan, so after it the search runs anew for the
                // chosen piece.
                if (difficultyMode >= 2) {
                    if (ColRowListGlobal.Count>0) {
                        result = true;
                        col = ColRowListGlobal[0].col;
                        row = ColRowListGlobal[0].row;
                        ColRowListGlobal.RemoveAt (0);
                    } else {
                        List<ColRow> ColRowListLocal = new List<ColRow> ();
                        depthglobal = 0;
                        int depthout = 0;
                        // The search fills ColRowListGlobal with the deepest path. Its first entry
                        // is this move, and the rest wait for later continuations.
                        result = ForwardSideMoveList (continuing, c, r, ColRowListLocal, 0, out depthout);
                        col = -1;
                        row = -1;
                        if (result) {
                            col = ColRowListGlobal[0].col;
                            row = ColRowListGlobal[0].row;
                            ColRowListGlobal.RemoveAt (0);
                        }
                    }
                } else {
                    result = ForwardSideMove (continuing, c, r, out col, out row);
                }

                if (result) {
                    StartCoroutine (TapComputerMove (continuing, pul, col, row));
                    motionDone = true;
                    break;
                } else {
                    // Marks the failed piece so the random picker skips it. Once the failures
                    // reach the number of candidates, the forward phase ends.
                    piecesCopy [c, r] = 1;
                    checkCount++;
                    if (checkCount >= pullarA.Length) {
                        break;
                    }
                }
            }
        }

        // The backward fallback scans rows 0–7 in a fixed order and matches each side A cell to
        // its object by position. Each row scan skips the goal corner: columns 5–7 of rows 0–2 in
        // right style, columns 0–2 of rows 0–2 in left style.
        if (!continuing && !motionDone) {          
            piecesCopy = (int[,])pieces.Clone();
            for (int rr = 0; rr < 8; rr++) {
                if (styleRight) {
                    for (int cc = (rr < 3) ? 4 : 7; cc >= 0; cc--) {
                        if (piecesCopy [cc, rr] == -1) {
                            for (int b = 0; b < pullarA.Length; b++) { 
                                if (cc == (int)((0.4f - pullarA [b].transform.localPosition.x) / 0.1f)) {
                                    if (rr == (int)((0.4f + pullarA [b].transform.localPosition.z) / 0.1f)) {
                                        pul = pullarA [b];
                                        bool result2 = false;

                                        result2 = BackSideMove(continuing, cc, rr, out col, out row);

                                        if (result2) {
                                            StartCoroutine (TapComputerMove (continuing, pul, col, row));
                                            motionDone = true;
                                            // Setting b, cc and rr past their limits and breaking
                                            // leaves all three loops after the first success.
                                            b = pullarA.Length;
                                            cc = -1;
                                            rr = 8;
                                            break;
                                        } else {
                                            piecesCopy [cc, rr] = 1;
                                            b = pullarA.Length;
                                        }
                                    }
                                }
                            }
                        }
                    }
                } else {
                    for (int cc = (rr < 3) ? 3 : 0; cc < 8; cc++) {
                        if (piecesCopy [cc, rr] == -1) {
                            for (int b = 0; b < pullarA.Length; b++) { 
                                if (cc == (int)((0.4f - pullarA [b].transform.localPosition.x) / 0.1f)) {
                                    if (rr == (int)((0.4f + pullarA [b].transform.localPosition.z) / 0.1f)) {
                                        pul = pullarA [b];
                                        bool result2 = false;

                                        result2 = BackSideMove(continuing, cc, rr, out col, out row);

                                        if (result2) {
                                            StartCoroutine (TapComputerMove (continuing, pul, col, row));
                                            motionDone = true;
                                            b = pullarA.Length;
                                            cc = 8;
                                            rr = 8;
                                            break;
                                        } else {
                                            piecesCopy [cc, rr] = 1;
                                            b = pullarA.Length;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        } 

        if (!continuing && !motionDone) {            
            print ("DEVICE STILL CANNOT MOVE");
            // -1 makes PlayModeButtonPressed land on 0, so side A becomes a human player, and the
            // turn then passes.
            computerMode = -1;
            PlayModeButtonPressed ();
            StopTurnCounter ();
        }
    }

    /// <summary>
    /// Plays the chosen move through tikTracer in timed stages. After 1 s the piece is tapped
    /// (fresh turn only), and after another 1 s the board cell is tapped. Each stage quits if
    /// two-player mode was chosen in the meantime.
    /// </summary>
    IEnumerator TapComputerMove (bool continuing, GameObject pul, int col, int row) {
        print (string.Format ("DoComputerMove coroutine {0} {1}", col, row));
        yield return (new WaitForSeconds (1f));
        if (computerMode == 0) {
            computerMoveRunning = false;
            yield break;
        }
        if (!continuing) {
            computerHitObj = pul;
            yield return (new WaitForSeconds (1f));
            if (computerMode == 0) {
                computerMoveRunning = false;
                yield break;
            }
        }
        // Adding 0.5 puts the computer's tap at the cell centre, fraction 0.5.
        tahtaHitCol = col + 0.5f;
        tahtaHitRow = row + 0.5f;
        computerHitObj = GameObject.FindGameObjectWithTag ("Tahta");
        yield return (new WaitForSeconds (1f));
        print ("DoComputerMove coroutine end"); 
    }

    /// <summary>
    /// Depth-first search of side A's forward moves from (c, r) that records the deepest path in
    /// ColRowListGlobal, with depthglobal as its depth. Each candidate is pushed onto ColRowList,
    /// copied out if it beats the best, and popped. After a jump, the search recurses from the
    /// landing cell with only jumps allowed. The board is never changed, and every move goes
    /// forward, so the recursion ends. depthout returns equal to depthin, so callers read
    /// depthglobal.
    /// </summary>
    bool ForwardSideMoveList (bool continuing, int c, int r, List<ColRow> ColRowList, int depthin, out int depthout) {
        bool result = false;
        int col = -1, row = -1;
        depthout = depthin;

        // Goal columns, outer edge first: 7, 6, 5 in right style and 0, 1, 2 in left style.
        int destination1 = (styleRight) ? 7 : 0;
        int destination2 = (styleRight) ? 6 : 1;
        int destination3 = (styleRight) ? 5 : 2;

        int colLimit, i;

        bool colmovement;

        // The direction tried first depends on which side of a diagonal the piece lies; in right
        // style, c + r below 7 starts along the column direction. The loop then flips it, so both
        // directions are tried.
        colmovement = (styleRight) ? ((c + r) < 7) : (c > r);

        // A goal column whose three goal cells are all held by side A is closed. colLimit backs
        // off from 7 to 6 to 5 (mirrored in left style), so later pieces stop short and fill the
        // remaining cells.
        colLimit = destination1;
        if (pieces [destination1, 0] == -1 && pieces [destination1, 1] == -1 && pieces [destination1, 2] == -1) {
            colLimit = destination2;
            if (pieces [destination2, 0] == -1 && pieces [destination2, 1] == -1 && pieces [destination2, 2] == -1) {
                colLimit = destination3;
            }
        }
        // The same rule applies to goal rows. When row 0 of all three goal columns is side A, the
        // minimum row becomes 1, and it becomes 2 once row 1 is full too.
        int rowLimit;
        rowLimit = 0;
        if (pieces [destination1, 0] == -1 && pieces [destination2, 0] == -1 && pieces [destination3, 0] == -1) {
            rowLimit = 1;
            if (pieces [destination1, 1] == -1 && pieces [destination2, 1] == -1 && pieces [destination3, 1] == -1) {
                rowLimit = 2;
            }
        }
        // Right style moves A toward higher columns and lower rows; left style moves it toward
        // lower columns and lower rows.
        int destination2Col         = styleRight ? (c + 2) : (c - 2);
        int destination2Row         = r-2;
        int colEnd                  = styleRight ? (c + 1) : (c - 1);
        int rowEnd                  = r-1;
        int incremental             = 0;
        for (i = 0; i < 2; i++) {
            if (colmovement) {
                if (styleRight && destination2Col <= colLimit || !styleRight && destination2Col >= colLimit) {
                    // A jump needs an empty landing cell and an occupied cell in between. Example
                    // in right style: a piece at (1,6), with (2,6) occupied and (3,6) empty,
                    // records depth 2. If (4,6) is also occupied and (5,6) empty, the recursion
                    // reaches depth 4 and the path becomes [(1,6)→(3,6), (3,6)→(5,6)].
                    if (pieces [destination2Col, r] == 0 && pieces [colEnd, r] != 0) {
                        col = destination2Col;
                        row = r;
                        result = true;
                        incremental = 2;
                        depthout = depthout + incremental;
                        ColRowList.Add (new ColRow (c, r, col, row, true, depthout));
                        if (depthglobal < depthout) {
                            depthglobal = depthout;
                            ColRowListGlobal.Clear();
                            ColRowListGlobal.AddRange (ColRowList);
                        }
                        int colRowListCount = ColRowList.Count-1;
                        if (ColRowList [colRowListCount].jump) {
                            int depthLocalout = 0;
                            ForwardSideMoveList (true, ColRowList [colRowListCount].col, ColRowList [colRowListCount].row, ColRowList, depthout, out depthLocalout);
                        }
                        // Undoing the depth and the path entry lets sibling candidates start from
                        // the same state.
                        depthout = depthout - incremental;
                        ColRowList.RemoveAt (ColRowList.Count - 1);
                    }
                }
                // Single steps are allowed only at the start of a move, never inside a chain.
                if (!continuing) {
                    if (styleRight && colEnd <= colLimit || !styleRight && colEnd >= colLimit) {
                        if (pieces [colEnd, r] == 0) {
                            col = colEnd;
                            row = r;
                            result = true;
                            incremental = 1;
                            depthout = depthout+incremental;
                            ColRowList.Add (new ColRow (c, r, col, row, false, depthout));
                            if (depthglobal < depthout) {
                                depthglobal = depthout;
                                ColRowListGlobal.Clear();
                                ColRowListGlobal.AddRange (ColRowList);
                            }
                            depthout = depthout - incremental;
                            ColRowList.RemoveAt (ColRowList.Count-1);
                        }
                    }
                }
            } else {
                // destination2Row is checked first, so a negative row is never indexed.
                if (destination2Row >= rowLimit && pieces [c, destination2Row] == 0 && pieces [c, rowEnd] != 0) {
                    col = c;
                    row = destination2Row;
                    result = true;
                    incremental = 2;
                    depthout = depthout+incremental;
                    ColRowList.Add (new ColRow (c, r, col, row, true, depthout));
                    if (depthglobal < depthout) {
                        depthglobal = depthout;
                        ColRowListGlobal.Clear();
                        ColRowListGlobal.AddRange (ColRowList);
                    }
                    int colRowListCount = ColRowList.Count-1;
                    if (ColRowList [colRowListCount].jump) {
                        int depthLocalout = 0;
                        ForwardSideMoveList (true, ColRowList [colRowListCount].col, ColRowList [colRowListCount].row, ColRowList, depthout, out depthLocalout);
                    }
                    depthout = depthout - incremental;
                    ColRowList.RemoveAt (ColRowList.Count - 1);
                }
                if (!continuing && rowEnd >= rowLimit && pieces [c, rowEnd] == 0) {
                    col = c;
                    row = rowEnd;
                    result = true;
                    incremental = 1;
                    depthout = depthout+incremental;
                    ColRowList.Add (new ColRow (c, r, col, row, false, depthout));
                    if (depthglobal < depthout) {
                        depthglobal = depthout;
                        ColRowListGlobal.Clear();
                        ColRowListGlobal.AddRange (ColRowList);
                    }
                    depthout = depthout - incremental;
                    ColRowList.RemoveAt (ColRowList.Count-1);
                }
            }
            // Flipping here makes the second pass try the other direction.
            colmovement = !colmovement;
        }
        return result;
    }

    /// <summary>
    /// Level 1 version of the forward search. It uses the same limits and order but returns the
    /// first legal move instead of the deepest path, trying the jump before the step in each
    /// direction.
    /// </summary>
    bool ForwardSideMove (bool continuing, int c, int r, out int col, out int row) {
        int destination1 = (styleRight) ? 7 : 0;
        int destination2 = (styleRight) ? 6 : 1;
        int destination3 = (styleRight) ? 5 : 2;

        int rowLimit, colLimit, destination2Col, destination2Row, colEnd, rowEnd;
        bool colmovement;

        colmovement = (styleRight) ? ((c + r) < 7) : (c > r);

        colLimit = destination1;
        if (pieces [destination1, 0] == -1 && pieces [destination1, 1] == -1 && pieces [destination1, 2] == -1) {
            colLimit = destination2;
            if (pieces [destination2, 0] == -1 && pieces [destination2, 1] == -1 && pieces [destination2, 2] == -1) {
                colLimit = destination3;
            }
        }

        rowLimit = 0;
        if (pieces [destination1, 0] == -1 && pieces [destination2, 0] == -1 && pieces [destination3, 0] == -1) {
            rowLimit = 1;
            if (pieces [destination1, 1] == -1 && pieces [destination2, 1] == -1 && pieces [destination3, 1] == -1) {
                rowLimit = 2;
            }
        }

        destination2Col = styleRight ? (c + 2) : (c - 2);
        destination2Row = r-2;

        colEnd = styleRight ? (c + 1) : (c - 1);
        rowEnd = r-1;

        int i;
        for (i = 0; i < 2; i++) {
            if (colmovement) {
                if (styleRight && destination2Col <= colLimit || !styleRight && destination2Col >= colLimit) {
                    if (pieces [destination2Col, r] == 0 && pieces [colEnd, r] != 0) {
                        col = destination2Col;
                        row = r;
                        return true;
                    }
                }
                if (!continuing) {
                    if (styleRight && colEnd <= colLimit || !styleRight && colEnd >= colLimit) {
                        if (pieces [colEnd, r] == 0) {
                            col = colEnd;
                            row = r;
                            return true;
                        }
                    }
                }
            } else {
                if (destination2Row >= rowLimit &&
                    pieces [c, destination2Row] == 0 &&
                    pieces [c, rowEnd] != 0) {
                    col = c;
                    row = destination2Row;
                    return true;
                }
                if (!continuing &&
                    rowEnd >= rowLimit &&
                    pieces [c, rowEnd] == 0) {
                    col = c;
                    row = rowEnd;
                    return true;
                }
            }
            colmovement = !colmovement;
        }
        // With no legal move, both outputs are -1.
        col = -1;
        row = -1;
        return false;
    }

    /// <summary>
    /// Same pattern in the opposite direction (in right style, lower columns and higher rows), used
    /// only when no forward move exists. Limits are plain board edges, and the first direction
    /// again follows a diagonal test.
    /// </summary>
    bool BackSideMove (bool continuing, int c, int r, out int col, out int row) {
        int destination1 = (styleRight) ? 0 : 7;
        int destination2 = (styleRight) ? 1 : 6;
        int destination3 = (styleRight) ? 2 : 5;

        int rowLimit, colLimit, destination2Col, destination2Row, colEnd, rowEnd;
        bool colmovement;

        colmovement = (!styleRight) ? ((c + r) < 7) : (c > r);

        colLimit = destination1;

        // Row 7 is the far board edge; no goal-row rule applies to backward moves.
        rowLimit = 7;

        destination2Col = (styleRight) ? (c - 2) : (c + 2);
        destination2Row = r+2;

        colEnd = styleRight ? (c - 1) : (c + 1);
        rowEnd = r+1;

        int i;
        for (i = 0; i < 2; i++) {
            if (colmovement) {
                if (styleRight && destination2Col >= colLimit || !styleRight && destination2Col <= colLimit) {
                    if (pieces [destination2Col, r] == 0 && pieces [colEnd, r] != 0) {
                        col = destination2Col;
                        row = r;
                        return true;
                    }
                }
                if (!continuing) {
                    if (styleRight && colEnd >= colLimit || !styleRight && colEnd <= colLimit) {
                        if (pieces [colEnd, r] == 0) {
                            col = colEnd;
                            row = r;
                            return true;
                        }
                    }
                }
            } else {
                if (destination2Row <= rowLimit &&
                    pieces [c, destination2Row] == 0 &&
                    pieces [c, rowEnd] != 0) {
                    col = c;
                    row = destination2Row;
                    return true;
                }
                if (!continuing &&
                    rowEnd <= rowLimit &&
                    pieces [c, rowEnd] == 0) {
                    col = c;
                    row = rowEnd;
                    return true;
                }
            }
            colmovement = !colmovement;
        }
        col = -1;
        row = -1;
        return false;
    }

    /// <summary>
    /// Runs the full search for each side A piece, starting at index p and wrapping around, and
    /// returns the index with the greatest depth. The strict comparison keeps the first such piece
    /// after p, so ties still favour the random start. Steps count 1, so a piece with only a step
    /// beats one with no move. The plan and depth are cleared afterwards. The caller applies the
    /// index to an array filled by the same tag query.
    /// </summary>
    int PieceWithLongestJump (int p) {
        GameObject[] pullarA = GameObject.FindGameObjectsWithTag ("PulA");
        int longest = -1, longestPiece = p;
        for (int i = 0; i < pullarA.Length; i++) {
            int b = (p + i) % pullarA.Length;
            int c = (int)((0.4f - pullarA [b].transform.localPosition.x) / 0.1f);
            int r = (int)((0.4f + pullarA [b].transform.localPosition.z) / 0.1f);
            int depthout;
            depthglobal = 0;
            ForwardSideMoveList (false, c, r, new List<ColRow> (), 0, out depthout);
            if (depthglobal > longest) {
                longest = depthglobal;
                longestPiece = b;
            }
        }
        ColRowListGlobal.Clear ();
        depthglobal = 0;
        return longestPiece;
    }

    /// <summary>
    /// True when the side that just moved fills every cell of its goal corner. For A, that is
    /// columns 5–7 (right) or 0–2 (left) of rows 0–2, all -1. For B, it is columns 0–2 (right) or
    /// 5–7 (left) of rows 5–7, all 1. A single cell holding any other value returns false.
    /// </summary>
    bool GameOver () {
        int col, row;
        if (itsTurnA) {
            row = 0;
            if (styleRight) {
                col = 5;    
            } else {
                col = 0;
            }
            for (int i = 0; i < 3; i++) {
                for (int j = 0; j < 3; j++) {
                    int ipul = pieces [col + i, row + j];
                    if (ipul == 0 || ipul == 1) {
                        return false;
                    }
                }
            }
        } else {
            row = 5;
            if (styleRight) {
                col = 0;
            } else {
                col = 5;    
            }
            for (int i = 0; i < 3; i++) {
                for (int j = 0; j < 3; j++) {
                    int ipul = pieces [col + i, row + j];
                    if (ipul == 0 || ipul == -1) {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Credits the side still in itsTurnA, saves the score and records that side as last winner,
    /// which makes the other side start the next game.
    /// </summary>
    void GameOverAnimation () {
        StartCoroutine (animateWinner (itsTurnA ? winnerA : winnerB));

        if (itsTurnA) {
            playerAScoreInt++;
            PlayerPrefs.SetInt ("playerAScoreInt", playerAScoreInt);
            playerAScore.GetComponent<TextMesh>().text = playerAScoreInt.ToString();
            PlayerPrefs.SetInt ("lastWinnerIsA", 1);
        } else {
            playerBScoreInt++;
            PlayerPrefs.SetInt ("playerBScoreInt", playerBScoreInt);
            playerBScore.GetComponent<TextMesh>().text = playerBScoreInt.ToString();
            PlayerPrefs.SetInt ("lastWinnerIsA", 0);
        }
    }

    /// <summary>
    /// Grows the winner banner to 100 times its x and z scale over about 1 s, shrinks it back and
    /// hides it. It then reloads through ShowReplayQuestion.
    /// </summary>
    IEnumerator animateWinner (GameObject winner) {
        playSound (winnerSound);
        Vector3 startingScale;
        Vector3 destinationScale;

        yield return (new WaitForSeconds (0.5f));
        winner.GetComponent<Renderer>().enabled = true;
        startingScale = winner.transform.localScale;
        destinationScale = startingScale * 100;
        float t = 0f;
        while (t <= 1.0f) {
            t += Time.deltaTime * 1f;
            winner.transform.localScale = new Vector3 (Mathf.SmoothStep (startingScale.x, destinationScale.x, t), winner.transform.localScale.y, Mathf.SmoothStep (startingScale.z, destinationScale.z, t));
            yield return 0;
        }
        t = 0f;
        if (winner.transform.localScale.x >= destinationScale.x) {
            while (t <= 1.0f) {
                t += Time.deltaTime * 1f;
                winner.transform.localScale = new Vector3 (Mathf.SmoothStep (destinationScale.x, startingScale.x, t), winner.transform.localScale.y, Mathf.SmoothStep (destinationScale.z, startingScale.z, t));
                yield return 0;
            }
        }
        winner.GetComponent<Renderer>().enabled = false;
        yield return (new WaitForSeconds (0.5f));
        ShowReplayQuestion ();
    }

    /// <summary>
    /// Reloads the active scene to begin a new game. Scores persist through statics and
    /// PlayerPrefs, while Awake rebuilds everything else.
    /// </summary>
    void ShowReplayQuestion () {
        if (turnCountForAd > TURN_COUNT_FOR_AD) {
            ShowRewardedAd ();
        }
        SceneManager.LoadScene (SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Bounces a button to 1.1 times its x and z scale and back, about 0.1 s each way at speed 10,
    /// with taps disabled meanwhile. Taps are re-enabled only when the return phase completes, and
    /// that phase runs only if the grow phase reached full size.
    /// </summary>
    IEnumerator animateButton(GameObject _btn) {
        canTap = false;
        Vector3 startingScale = _btn.transform.localScale;
        Vector3 destinationScale = startingScale * 1.1f;
        float t = 0f;
        while(t <= 1.0){
            t += Time.deltaTime*10;
            _btn.transform.localScale = new Vector3(Mathf.SmoothStep(startingScale.x, destinationScale.x, t), _btn.transform.localScale.y, Mathf.SmoothStep(startingScale.z, destinationScale.z, t));
            yield return 0;
        }
        t = 0f;
        if (_btn.transform.localScale.x >= destinationScale.x) {
            while(t <= 1.0){
                t += Time.deltaTime*10;
                _btn.transform.localScale = new Vector3(Mathf.SmoothStep(destinationScale.x, startingScale.x, t), _btn.transform.localScale.y, Mathf.SmoothStep(destinationScale.z, startingScale.z, t));
                yield return 0;
            }
        }
        if (t >= 1.0) {
            canTap = true;
        }
    }

    /// <summary>
    /// Slides the menu between x -10 and 0 in about 0.33 s. After closing, it restarts the
    /// computer's turn if the device plays, side A is to move and no computer move is in progress.
    /// </summary>
    IEnumerator MenuAreaInOut (bool movein) {
        float t = 0f;
        while(t<1f){
            t += Time.deltaTime*3;
            if (movein) {
                menuArea.transform.position = new Vector3(Mathf.SmoothStep(-10, 0, t), menuArea.transform.position.y, menuArea.transform.position.z);
                yield return 0;
            } else {
                menuArea.transform.position = new Vector3(Mathf.SmoothStep(0, -10, t), menuArea.transform.position.y, menuArea.transform.position.z);
                yield return 0;
            }
        }
        if (!movein) {
            if (itsTurnA && computerMode != 0 && !computerMoveRunning) {
                DoComputerMove (false);
            }
        }
    }

    void MenuButtonPressed () {
        StartCoroutine (MenuAreaInOut (true));
    }

    void ResumeButtonPressed () {
        StartCoroutine (MenuAreaInOut (false));
    }

    /// <summary>
    /// The scene loads right away, so the slide-out just started does not complete. Only the board
    /// resets; scores remain.
    /// </summary>
    void RestartButtonPressed () {
        StartCoroutine (MenuAreaInOut (false));
        if (turnCountForAd > TURN_COUNT_FOR_AD) {
            ShowRewardedAd ();
        }
        SceneManager.LoadScene (SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Toggles from the saved flag rather than from the mute state, and saves the new value.
    /// </summary>
    void MusicButtonPressed () {
        if (PlayerPrefs.GetInt ("musicOn", 1) == 1) {
            backgroundAudio.GetComponent<AudioSource>().mute = true;
            musicBtn.GetComponent<Renderer>().material = musicOffMat;
            PlayerPrefs.SetInt ("musicOn", 0);
        } else {
            backgroundAudio.GetComponent<AudioSource>().mute = false;
            musicBtn.GetComponent<Renderer>().material = musicOnMat;
            PlayerPrefs.SetInt ("musicOn", 1);
        }
    }

    void SoundButtonPressed () {
        if (PlayerPrefs.GetInt ("soundOn", 1) == 1) {
            GetComponent<AudioSource>().mute = true;
            soundBtn.GetComponent<Renderer>().material = soundOffMat;
            PlayerPrefs.SetInt ("soundOn", 0);
        } else {
            GetComponent<AudioSource>().mute = false;
            soundBtn.GetComponent<Renderer>().material = soundOnMat;
            PlayerPrefs.SetInt ("soundOn", 1);
        }
    }

    /// <summary>
    /// Cycles 3, 5, 7, 9 and back to 3, since 9 + 2 = 11 ≥ 10. A running countdown keeps its old
    /// length, because TurnCounter copied the value when it started.
    /// </summary>
    void WaitTimeButtonPressed () {
        TurnWaitTime += 2;
        if (TurnWaitTime >= 10) {
            TurnWaitTime = 3;
        }
        PlayerPrefs.SetInt ("TurnWaitTime", TurnWaitTime);
        turnWaitTimeText.GetComponent<TextMesh>().text = TurnWaitTime.ToString();
    }

    /// <summary>
    /// Advances the background index, wrapping over the textures held by this object's
    /// TextureRandomizer. It saves the index, then asks this object and the button image to change
    /// texture.
    /// </summary>
    void BackfotoButtonPressed () {
        backfotoIndex++;
        backfotoIndex %= GetComponent<TextureRandomizer> ().availableTextures.Length;
        PlayerPrefs.SetInt("backfotoIndex", backfotoIndex);
        GetComponent<TextureRandomizer> ().ChangeTexture ();
        BackfotoButtonImage.GetComponent<TextureRandomizer> ().ChangeTexture ();
    }

    /// <summary>
    /// Steps to the next of the eight colors with wrap-around and saves it. Recoloring the shared
    /// materials changes every A piece and the turn indicator at once.
    /// </summary>
    void PlayerAColorButtonPressed ()
    {
        playerAColorIndex++;
        playerAColorIndex %= PieceColors.Length;

        PlayerPrefs.SetInt ("playerAColorIndex", playerAColorIndex);

        playerAMatHolded.color = PieceColors [playerAColorIndex];
        playerAMatUnholded.color = PieceColors [playerAColorIndex];

        turnAIndicatorMat.color = PieceColors [playerAColorIndex];
    }

    /// <summary>
    /// Same as for side A, using side B's materials and index.
    /// </summary>
    void PlayerBColorButtonPressed()
    {
        playerBColorIndex++;
        playerBColorIndex %= PieceColors.Length;

        PlayerPrefs.SetInt("playerBColorIndex", playerBColorIndex);

        playerBMatHolded.color = PieceColors[playerBColorIndex];
        playerBMatUnholded.color = PieceColors[playerBColorIndex];

        turnBIndicatorMat.color = PieceColors[playerBColorIndex];
    }

    /// <summary>
    /// Moving the plane to z 0 shows it; LeaveHelpButtonPressed moves it back to z -15.
    /// </summary>
    void HelpButtonPressed () {
        helpPlane.transform.position = new Vector3(helpPlane.transform.position.x,helpPlane.transform.position.y,0);
    }

    void LeaveHelpButtonPressed () {
        helpPlane.transform.position = new Vector3(helpPlane.transform.position.x,helpPlane.transform.position.y,-15);
    }

    /// <summary>
    /// Opens an external store page; no game state changes.
    /// </summary>
    void ValvotroButtonPressed () {
        Application.OpenURL("market://search?q=pub:valvotro");
    }

    void LikeButtonPressed () {
        Application.OpenURL("market://details?id=com.valvotro.cindamasi");
    }

    /// <summary>
    /// Toggles the style from the saved flag and mirrors the current position, so it also works in
    /// the middle of a game.
    /// </summary>
    void StyleButtonPressed () {
        if (PlayerPrefs.GetInt("styleRight", 1) == 1) {
            styleBtn.GetComponent<Renderer>().material = styleLeftMat;
            PlayerPrefs.SetInt("styleRight", 0);
            styleRight = false;
            StyleReverser();
        } else {
            styleBtn.GetComponent<Renderer>().material = styleRightMat;
            PlayerPrefs.SetInt ("styleRight", 1);
            styleRight = true;
            StyleReverser ();
        }
    }

    /// <summary>
    /// Mirrors every piece object's local x and swaps columns c and 7 - c in pieces, keeping the
    /// two consistent. Example: column 2 sits at x 0.15; negated to -0.15, it maps to (0.4 +
    /// 0.15)/0.1 = 5.5 → 5, which is 7 - 2.
    /// </summary>
    void StyleReverser () {
        GameObject[] pullarA = GameObject.FindGameObjectsWithTag("PulA");
        foreach (GameObject pul in pullarA) {
            pul.transform.localPosition = new Vector3(-pul.transform.localPosition.x,pul.transform.localPosition.y,pul.transform.localPosition.z);
        }
        GameObject[] pullarB = GameObject.FindGameObjectsWithTag("PulB");
        foreach (GameObject pul in pullarB) {
            pul.transform.localPosition = new Vector3(-pul.transform.localPosition.x,pul.transform.localPosition.y,pul.transform.localPosition.z);
        }
        int temp;
        for (int r = 0; r < 8; r++) {
            for (int c = 0; c < 4; c++) {
                temp = pieces[c,r];
                pieces[c,r] = pieces[7-c,r];
                pieces[7-c,r] = temp;
            }
        }
    }

    /// <summary>
    /// Saves both names and resets both saved scores to 0 for the next launch. After more than 10
    /// turns it may show an ad. It then slides the farewell panel from x 10 to 0, waits 1.5 s and
    /// quits.
    /// </summary>
    IEnumerator ExitButtonPressed () {
        PlayerPrefs.SetString ("playerANameStr", playerANameStr);
        PlayerPrefs.SetInt ("playerAScoreInt", DEFAULT_SCORE);
        PlayerPrefs.SetString ("playerBNameStr", playerBNameStr);
        PlayerPrefs.SetInt ("playerBScoreInt", DEFAULT_SCORE);
        yield return (new WaitForSeconds (0.5f));
        if (turnCountForAd > TURN_COUNT_FOR_AD) {
            ShowRewardedAd ();
        }
        float t = 0f;
        while (t < 1f) {
            t += Time.deltaTime * 3;
            byeArea.transform.position = new Vector3(Mathf.SmoothStep(10,0,t), byeArea.transform.position.y, byeArea.transform.position.z);
            yield return 0;
        }
        yield return (new WaitForSeconds (1.5f));
        Application.Quit ();
    }

    /// <summary>
    /// Alternates between the two rewarded-ad methods of AdsManager on successive calls.
    /// </summary>
    void ShowRewardedAd () {
        if (AdmobNotUnity) {
            AdsManagerObj.ShowAdmobRewardbased ();
        } else {
            AdsManagerObj.ShowRewardedUnityAd ();
        }
        AdmobNotUnity = !AdmobNotUnity;
    }

}
