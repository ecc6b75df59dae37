/*
 * Runs a chess match scene on top of Engine, which holds the position, and keeps 64 cell objects,
 * one piece model per occupied cell, markers, clocks, chat, settings and end dialogs in step with
 * it. A local tap goes from ActionMove to MovePiece, and computer moves in offline games go
 * through ClientMovePiece. Both change the engine with TryToMove and then call Move to start the
 * animation. OnMoveComplete repairs models after promotion, en passant or castling and calls
 * ChangeTurn, which passes play to the player, the computer or the network controller.
 * Initialization must run before play, and FixedUpdate drives the clocks while allowCount is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using UnityEngine.SceneManagement;

/// <summary>
/// Derives from Engine, so GetPieceAt, TryToMove, SideToPlay, GameState and IsInCheck read or
/// change the engine's own position, not the scene objects.
/// </summary>
public class GameManager : Engine
{
    /// <summary>
    /// Assigned in Awake, so the most recently woken GameManager is the one other scripts reach.
    /// </summary>
    public static GameManager Instance;
    [HideInInspector]
    public PieceSet WhitePieces;		//Reference Class to Pieces white
    [HideInInspector]
    public PieceSet BlackPieces;		//Reference Class to Pieces black

    /// <summary>
    /// Indexed by square 0–63. Child 0 of each cell is the reachable-target marker and child 1 a
    /// second marker lit on the destination of a local move; UpdateMove, CancelMove and ActionMove
    /// depend on that child order.
    /// </summary>
    [HideInInspector]
    public Transform[] CellsObj;		//Board Object
    /// <summary>
    /// Filled by CreatePiece at the same index as CellsObj, or null for an empty square; Undo
    /// destroys all entries and rebuilds them through UpdateBoard.
    /// </summary>
    [HideInInspector]
    public Transform[] PieceObj;		//Pieces on board
    public Transform cellObj;		//A Cell
    public Transform pointSelected;		//A Point of Cell selected
    public Transform pointFrom;			//A Point Show where is Form
    public Transform pointTo;			//A Point Show where is To
    public Transform pointChess;		//A Point where has Chess
    public Transform pointBlackMark;	//A Point is Black make move
    public Transform pointWhiteMark;	//A Point is White make move
    /// <summary>
    /// Square of the selected piece, -1 when nothing is selected; Move(int) and CheckMove test
    /// targets from it, so it must be set before either is used.
    /// </summary>
    [HideInInspector]
    public int DragingFrom;		//Index of Dragging Icon in list
    public Vector3 offset;				//A offset
    public LayerMask CellLayerMask;		//A Layer of Cell
    public int mySide;					//Side of client
    public bool allowControl = false;	//Phím của người chơi
    /// <summary>
    /// Replaced by a fresh 64-entry array in CheckMove and CancelCheckMove.
    /// </summary>
    [HideInInspector]
    public bool[] canBeMove;			//Cells the selected piece can move to

    [Header("UI Control")]
    public Animator checkAni;			//Ani of check icon
    public Animator overObj;			//Ani of judge object
    public Animator promotionObj;		//Ani of promotion
    public Animator surrenderObj;		//Ani of surrender confirm
    public Animator notificationObj;	//Ani of hint notification
    public Animator callOfferDraw;      //Ani of call  draw
    public Animator waitRequireDraw;    //Ani of wait require draw
    public Animator askOfferDraw;       //Ani of ask opponent  draw
    public Animator requireOfferDraw;  //Ani of require draw
    public Text checkTitle;				//Title of check
    public Text timeCount;				//Time count
    public Text chatCount;				//Chat count

    public Text contentChatPopup;       //Chat content

    public Text hintCount;				//Hint count
    public InputField chatContent;      //Chat client input
    public Animator chatAni;            //Chat ani
    public Animator timerAni;           //Time ani counter
    public Animator chatPopup;			//Animator Chat notification

    public GameObject waitingObj;		//Object to hide when ani time start
    public GameObject inGame;			//Ingame UI
    public GameObject outGame;			//Outgame UI
    public GameObject butSurrender;		//Surrender button
    public GameObject butLockCam;		//Lock Camera button
    public GameObject butFreeCam;		//Free Camera button
    public GameObject butSave;			//Save button
    public GameObject butMore;			//More button
    public GameObject butSetting;		//Setting button
    public Button butHint;				//Hint button
    public Animator moreSetting;		//Ani setting more

    public Toggle togBGAudio;		    //Background audio toggle
    public Toggle togACAudio;		    //Action audio toggle
    public Toggle togReduceEf;		    //Reduce effect toggle
    public Toggle togShowGuide;		    //Show guide toggle
    public Toggle tog2DMap;		    //2D map toggle
    public Toggle togAutoSave;		    //Auto save toggle
    public Toggle togUsingDpad;		    //Dpad toggle
    /// <summary>
    /// FixedUpdate counts it down only in games without the computer, and this class never resets
    /// it.
    /// </summary>
    [HideInInspector]
    public float timePing = 30f;        //Countdown ping

    public GameObject viewer;	        //Viewer object
    public GameObject touchControl;		//Touch control
    public GameObject dpadControl;		//Dpad control

    public Text countCount;             //Text count off coin
    public GameObject effectCoin;       //Effect coin
    public GameObject targetFlyOut;     //Target effect coin will fly out
    public Animator bagAnim;            //Animator of bag
    public List<Sprite> spriteCoin;     //Sprite coin

    public GameObject infoLoading;      //Loading info
    public GameObject infoLoading2;     //Loading info
    /// <summary>
    /// LoadInfo1 clears isLoading and sets isLoaded from whether the reply text was non-empty; the
    /// pair ending in 2 does the same in LoadInfo2.
    /// </summary>
    private bool isLoading = false;
    private bool isLoaded = false;
    private bool isLoading2 = false;
    private bool isLoaded2 = false;

    public Text infoContent;     //Content info from Db
    public Text infoContent2;     //Content info from Db
    public Animator infoAni;            //Animator of infoContent
    public Animator infoAni2;           //Animator of infoContent
    public Text owedRank;           //Rank of owed
    public Text enemyRank;          //Rank of enemy
    /// <summary>
    /// Stays false until UpdateSetting has filled the toggles once, so ChangeSetting does nothing
    /// before that.
    /// </summary>
    private bool wasUpdate = false;     //Setting is Up
    public Image unlimitTime;           //Unlimit time

    [Header("Map 2D")]
    public Transform camera2D;          //Camera 2D that will rotate around X 90 and auto owedside;
    public Transform map2D;             //Show map 2D
    public Color black;                 //Color of black
    public Color white;                 //Color of white
    /// <summary>
    /// Opponent's string fields, read by TypeSparepart position: entry 0 picks the piece set, entry
    /// 6 is the key passed to LoadInfo, and a piece of type value n reads entry n + 8 in
    /// CreatePiece.
    /// </summary>
    [HideInInspector]
    public string[] enemySparepart;
    /// <summary>
    /// The player's own fields, in the same layout as enemySparepart.
    /// </summary>
    [HideInInspector]
    public string[] owedSparepart;

    [Header("Light")]
    public Light sunLight;              //Sun light
    /// <summary>
    /// Guards Initialization so the board, map and piece sets are built once.
    /// </summary>
    [HideInInspector]
    public bool wasInitialization;
    /// <summary>
    /// Set by OnTurnSwitched when lvOnline is "p"; FixedUpdate then runs UpdateBlitzTime instead of
    /// UpdateTime.
    /// </summary>
    private bool allowBlizt = false;
    /// <summary>
    /// Set by ChangePromotionTo or ClientMovePiece; OnMoveComplete rebuilds the model on the target
    /// square and clears it.
    /// </summary>
    public bool isPromotion = false;
    /// <summary>
    /// Set after a viewer's move history has been replayed in CreateBoard; Awake clears it for
    /// playing modes.
    /// </summary>
    [HideInInspector]
    public bool wasUpdateHis = false;



    public Text contentNotification;    //Notification hint
    /// <summary>
    /// True after any non-deleting SaveGame, so GameOver knows a save exists and erases it.
    /// </summary>
    private bool isSaving = false;

    [Header("Effect can be Reduce")]
    public List<GameObject> listEffectReduce;   //Effect can be reduce

    [Header("Audio")]
    public AudioClip clipStart;  //Audio effect game start
    public AudioClip clipWin;   //Audio effect win game
    public AudioClip clipDraw;  //Audio effect draw game
    public AudioClip clipLose;  //Audio effect lose game
    public AudioClip clipCoin; //Audio effect collect coin
    public AudioClip collectCoin; //Audio effect collect coin

    [Header("Audio killing")]
    public AudioClip killingBRock;
    public AudioClip killingWRock;
    public AudioClip killingBQueen;
    public AudioClip killingWQueen;
    public AudioClip killingBKnight;
    public AudioClip killingWKnight;
    public AudioClip killingBBishop;
    public AudioClip killingWBishop;

    [HideInInspector]
    public bool wasOver = false;        //To check is over game

    [HideInInspector]
    private BoardState st;              //State of over game
    [HideInInspector]
    public bool isSurrender;        //State when player surrender
    /// <summary>
    /// Makes CallOverGame one-shot, so a timeout, surrender and draw arriving together open the
    /// dialog only once.
    /// </summary>
    private bool wasCallOver;            //State when cell over
    private int from;           //Form of move
    private int to;           //To of move
    /// <summary>
    /// Set while the rook half of castling animates, so the next OnMoveComplete only clears it and
    /// the turn changes once for the two animations.
    /// </summary>
    private bool rockRoundKing;             //Was Rock
    [HideInInspector]
    private string StartingFen = FEN.Default;      //New Fen
    /// <summary>
    /// Awake sets it false only for Online; FakeOnline counts as a game against the computer.
    /// </summary>
    public bool playWithComputer = true;
    [HideInInspector]
    public float timeCounter = 600;       //Time countdown
    [HideInInspector]
    public float timeBlitzCounter = 600;       //Time countdown
    /// <summary>
    /// Destination square of the last local move whose marker is lit, -1 when none; Move resets it.
    /// </summary>
    private int currentCellPiece = -1;       //Cell of moved piece
    public int currentCellSelected = 32;       //Cell is selected
    [HideInInspector]
    public bool turnAI = false;      //Turn AI
    [HideInInspector]
    private bool allowCount = false;     //Allow time countdown
    [HideInInspector]
    public int chatCounter = 0;     //Chat Counter
    /// <summary>
    /// King square of the last check shown; ChessCheck hides the check marker only once this has
    /// been set.
    /// </summary>
    private Squares LastSquare = Squares.None;
    /// <summary>
    /// Squares of the computer's last move, recorded in OnComputerPlayed.
    /// </summary>
    private Squares LastSquareFrom = Squares.None;
    private Squares LastSquareTo = Squares.None;
    //Who is piece to kill
    public int pieceto = -1;

    //Piece do the damage
    private int pieceKill = -1;

    bool isFirstTalk = true;
    /// <summary>
    /// Objects hidden by HideViewer and HideSingle respectively; entries whose game object is
    /// missing are skipped.
    /// </summary>
    [Header("")]
    public List<GameObject> hideWithViewer;
    public List<GameObject> hideInSingle;

    /// <summary>
    /// Plays a coin reward for a captured piece whose colour is not the player's. A pawn gives 3
    /// coins with sprite 0, a bishop or knight 15 with sprite 1, a rook 20 with sprite 2, a queen
    /// 25 with sprite 3; any other code keeps 0 coins and sprite 0. A black knight captured by a
    /// white player thus spawns the effect with 15.
    /// </summary>
    public void EffectUpdateCoin(Vector3 pos, int who)
    {
        // Spectators get no rewards.
        if (MenuController.Instance.typeGame == TypePlay.Viewer)
        {
            return;
        }
        if (CheckColor(who) != mySide)
        {
            int money = 0;
            int index = 0;
            switch (who)
            {
                case FEN.WHITE_PAWN:
                case FEN.BLACK_PAWN:
                    money = 3;
                    index = 0;
                    break;
                case FEN.BLACK_BISHOP:
                case FEN.WHITE_BISHOP:
                    money = 15;
                    index = 1;
                    break;
                case FEN.WHITE_KNIGHT:
                case FEN.BLACK_KNIGHT:
                    money = 15;
                    index = 1;
                    break;
                case FEN.WHITE_ROOK:
                case FEN.BLACK_ROOK:
                    money = 20;
                    index = 2;
                    break;
                case FEN.WHITE_QUEEN:
                case FEN.BLACK_QUEEN:
                    money = 25;
                    index = 3;
                    break;

            }

            // Spawned under targetFlyOut keeping its world transform, then placed at a fixed local
            // start point from which EffectCoin animates it.
            GameObject fx = Instantiate(effectCoin, targetFlyOut.transform, true);
            fx.SetActive(true);
            fx.transform.localPosition = new Vector3(-375, 165);
            var efx = fx.GetComponent<EffectCoin>();
            efx.sprite.sprite = spriteCoin[index];
            efx.UpdateData(money);
            //Audio collet
            AudioController.Instance.PlaySound(clipCoin);
        }
    }

    /// <summary>
    /// Requests profile text for the key in entry 6 of each side's sparepart array. Offline modes
    /// have no real opponent, so only the player's own text is requested and the enemy rank shows a
    /// question mark. Replies arrive through LoadInfo2 for the player and LoadInfo1 for the
    /// opponent.
    /// </summary>
    public void LoadInfo()
    {
        if (MenuController.Instance.typeGame == TypePlay.Single ||
            MenuController.Instance.typeGame == TypePlay.None || MenuController.Instance.typeGame == TypePlay.Two)
        {
            Connector.Instance.LoadInfo(owedSparepart[6], LoadInfo2);
            enemyRank.text = "RANK: ?";
        }
        else
        {
            Connector.Instance.LoadInfo(owedSparepart[6], LoadInfo2);
            Connector.Instance.LoadInfo(enemySparepart[6], LoadInfo1);
        }
    }
    /// <summary>
    /// Opens the opponent's info panel only in networked modes, and only when its animator is not
    /// already in Open, so repeated taps do not retrigger it.
    /// </summary>
    public void SeeInfo()
    {
        if (MenuController.Instance.typeGame == TypePlay.Single ||
            MenuController.Instance.typeGame == TypePlay.None || MenuController.Instance.typeGame == TypePlay.Two)
        {
            return;
        }
        if (!infoAni.GetCurrentAnimatorStateInfo(0).IsName("Open"))
        {
            AudioController.Instance.AudioClick();
            infoAni.SetTrigger("Open");
        }
    }

    /// <summary>
    /// Same as SeeInfo for the player's own panel, which LoadInfo2 fills.
    /// </summary>
    public void SeeInfo2()
    {
        if (MenuController.Instance.typeGame == TypePlay.Single ||
            MenuController.Instance.typeGame == TypePlay.None || MenuController.Instance.typeGame == TypePlay.Two)
        {
            return;
        }
        if (!infoAni2.GetCurrentAnimatorStateInfo(0).IsName("Open"))
        {
            AudioController.Instance.AudioClick();
            infoAni2.SetTrigger("Open");
        }
    }

    /// <summary>
    /// Triggers Close only when the panel is open, so calling it on a closed panel queues nothing.
    /// </summary>
    public void CloseInfo()
    {
        if (infoAni.GetCurrentAnimatorStateInfo(0).IsName("Open"))
        {
            infoAni.SetTrigger("Close");
        }
    }

    /// <summary>
    /// Same guard for the player's own panel.
    /// </summary>
    public void CloseInfo2()
    {
        if (infoAni2.GetCurrentAnimatorStateInfo(0).IsName("Open"))
        {
            infoAni2.SetTrigger("Close");
        }
    }
    /// <summary>
    /// Handles the opponent's reply: fields are separated by '='. With at least six fields the
    /// sixth is the rank, so "a=b=c=d=e=12" shows "RANK: 12". The whole text is then shown one
    /// field per line, and an empty reply leaves isLoaded false.
    /// </summary>
    private void LoadInfo1(string text)
    {
        string[] values = text.Split('=');
        if (values.Length >= 6)
        {
            enemyRank.text = "RANK: " + values[5];
        }
        isLoaded = text != "";
        isLoading = false;
        infoLoading.SetActive(false);
        infoContent.text = text.Replace("=", "\n");
    }

    /// <summary>
    /// Same handling for the player's own reply, updating owedRank and the second panel.
    /// </summary>
    private void LoadInfo2(string text)
    {
        string[] values = text.Split('=');
        if (values.Length >= 6)
        {
            owedRank.text = "RANK: " + values[5];
        }
        isLoaded2 = text != "";
        isLoading2 = false;
        infoLoading2.SetActive(false);
        infoContent2.text = text.Replace("=", "\n");
    }

    /// <summary>
    /// Exactly one of the two input schemes is active, chosen by the dpad setting.
    /// </summary>
    void ChangeControl()
    {
        touchControl.SetActive(!MenuController.Instance.usingDpad);
        dpadControl.SetActive(MenuController.Instance.usingDpad);
    }

    /// <summary>
    /// Closing the more menu also closes quick settings and chat; opening only plays the fade
    /// sound. Both info panels close either way.
    /// </summary>
    public void MoreSetting(bool isMore)
    {
        if (!isMore)
        {
            FastSetting(false);
            COChat(false);
        }
        else
        {
            AudioController.Instance.AudioFade();
        }
        CloseInfo();
        CloseInfo2();
    }

    /// <summary>
    /// Opening fills the toggles from stored settings before the panel shows and closes chat;
    /// closing persists settings through MenuController.SaveSetting. Each branch acts only when the
    /// animator is in the opposite state.
    /// </summary>
    public void FastSetting(bool isOpen)
    {
        if (isOpen)
        {
            if (moreSetting.GetCurrentAnimatorStateInfo(0).IsName("Close"))
            {
                UpdateSetting();
                moreSetting.SetTrigger("Open");
                AudioController.Instance.AudioFade();
            }
            COChat(false);

        }
        else
        {
            if (moreSetting.GetCurrentAnimatorStateInfo(0).IsName("Open"))
            {
                moreSetting.SetTrigger("Close");
                AudioController.Instance.AudioFade();
                MenuController.Instance.SaveSetting();
            }
        }
    }

    /// <summary>
    /// Copies stored settings into the toggles and only then sets wasUpdate, so ChangeSetting
    /// ignores any call made before the first fill finishes.
    /// </summary>
    void UpdateSetting()
    {
        togBGAudio.isOn = MenuController.Instance.audioBack;
        togACAudio.isOn = MenuController.Instance.audioAc;
        togReduceEf.isOn = MenuController.Instance.reduceEf;
        togShowGuide.isOn = MenuController.Instance.guideMove;
        tog2DMap.isOn = MenuController.Instance.map2D;
        togAutoSave.isOn = MenuController.Instance.autoSave;
        togUsingDpad.isOn = MenuController.Instance.usingDpad;
        // The unlimited-time icon shows for every level except "p", the level that switches the
        // clocks to blitz.
        unlimitTime.gameObject.SetActive(MenuController.Instance.lvOnline != "p");
        wasUpdate = true;

    }

    /// <summary>
    /// Writes the toggles back into MenuController and applies them at once: audio refresh, effect
    /// and 2D map visibility, and input scheme. Persisting happens when FastSetting closes.
    /// </summary>
    public void ChangeSetting()
    {
        if (!wasUpdate)
        {
            return;
        }
        MenuController.Instance.audioBack = togBGAudio.isOn;
        MenuController.Instance.audioAc = togACAudio.isOn;
        MenuController.Instance.reduceEf = togReduceEf.isOn;
        MenuController.Instance.guideMove = togShowGuide.isOn;
        MenuController.Instance.map2D = tog2DMap.isOn;
        MenuController.Instance.autoSave = togAutoSave.isOn;
        MenuController.Instance.usingDpad = togUsingDpad.isOn;
        // The audio refresh is skipped when no AudioController exists.
        if (AudioController.Instance)
        {
            AudioController.Instance.UpdateData();
            AudioController.Instance.AudioClick();
        }
        ReduceEffect();
        ChangeControl();
    }

    /// <summary>
    /// Registers the singleton, keeps the screen awake and marks the scene state, then adds the
    /// controller that carries moves: PlayerChessController for Online and FakeOnline,
    /// PlayerOfflineChessController for the rest. Viewer returns before adding any controller, and
    /// both networked types hide the save button.
    /// </summary>
    void Awake()
    {
        Instance = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        MenuController.Instance.currentState = SceneState.InGame;
        switch (MenuController.Instance.typeGame)
        {
            case TypePlay.Online:
                playWithComputer = false;
                butSave.gameObject.SetActive(false);
                gameObject.AddComponent<PlayerChessController>();
                break;
            case TypePlay.FakeOnline:
                playWithComputer = true;
                butSave.gameObject.SetActive(false);
                gameObject.AddComponent<PlayerChessController>();
                break;
            case TypePlay.Viewer:
                return;
            default:
                playWithComputer = true;
                butSave.gameObject.SetActive(!(MenuController.Instance.typeGame == TypePlay.FakeOnline));
                gameObject.AddComponent<PlayerOfflineChessController>();
                break;
        }
        wasUpdateHis = false;
    }

    /// <summary>
    /// Resets panels, chat counter and timer to their closed state, then shows an interstitial and
    /// refreshes coins. A viewer watches from white with no control and initializes at once;
    /// playing modes do not initialize here, and None or Single first hide their multiplayer-only
    /// objects.
    /// </summary>
    void Start()
    {
        UpdateSetting();
        ReduceEffect();
        UpdateChatCounter(false);
        MoreSetting(false);
        ChangeControl();
        COTimer(false);

        ADSController.Instance.ShowInterstitial();
        MenuController.Instance.GetCoins(0, true);
        if (MenuController.Instance.typeGame == TypePlay.Viewer)
        {
            allowControl = false;
            mySide = FEN.WHITE;
            Initialization();
            HideViewer();
            return;
        }
        else if (MenuController.Instance.typeGame == TypePlay.None ||
            MenuController.Instance.typeGame == TypePlay.Single)
        {
            HideSingle();
        }
        wasOver = false;



    }

    /// <summary>
    /// Sets up the match; a second call returns at once. It picks the piece sets and sparepart
    /// arrays for the game type, builds the board, turns the 2D camera, loads the chosen map with
    /// its light and skybox, and fetches profile info. Both sparepart arrays must be filled before
    /// CreateBoard, since CreatePiece and UpdateAvata read them.
    /// </summary>
    public void Initialization()
    {
        if (wasInitialization)
        {
            return;
        }

        wasInitialization = true;
        CameraController.Instance.ChangeSide(Instance.mySide);
        var selectPlayerController = SelectPlayerController.Instance;
        // A resumed game reads the "fen;time;side" string that SaveGame writes. Only a three-field
        // string is used: the FEN becomes the start position and the time is parsed into inTime;
        // any other string keeps the default position.
        if (MenuController.Instance.typeGame == TypePlay.None)
        {
            var data = PlayerPrefs.GetString("DATA_GAME", string.Empty);
            var values = data.Split(';');
            if (values.Length == 3)
            {
                StartingFen = values[0];
                float.TryParse(values[1], out MenuController.Instance.inTime);
            }
            else
            {
                if (StartingFen == string.Empty)
                {
                    StartingFen = FEN.Default;
                }
            }
        }

        switch (MenuController.Instance.typeGame)
        {
            case TypePlay.None:
            case TypePlay.Single:
            case TypePlay.Two:
                int enemySide = UnityEngine.Random.Range(0, selectPlayerController.SidePiece.Count);
                enemySide = 1 - SelectPlayerController.Instance.sideSelected;
                // Offline games take the player's chosen set for their own colour and set 1 -
                // sideSelected for the other, so choices 0 and 1 pair up; spareparts for both
                // sides are generated locally.
                if (mySide == FEN.WHITE)
                {

                    WhitePieces = selectPlayerController.SidePiece[selectPlayerController.sideSelected].PieceSet;
                    BlackPieces = selectPlayerController.SidePiece[enemySide].PieceSet;
                }
                else
                {
                    BlackPieces = selectPlayerController.SidePiece[selectPlayerController.sideSelected].PieceSet;
                    WhitePieces = selectPlayerController.SidePiece[enemySide].PieceSet;
                }
                enemySparepart = MenuController.Instance.CreateDataSparepart(true, enemySide);
                owedSparepart = MenuController.Instance.CreateDataSparepart(false, 1 - enemySide, false);

                break;
            case TypePlay.Online:
            case TypePlay.FakeOnline:
                enemySparepart = MenuController.Instance.enemySparepart;
                owedSparepart = MenuController.Instance.owedSparepart;
                // Networked games take both sparepart arrays from MenuController, and the
                // opponent's set index comes from entry 0 of its array.
                if (mySide == FEN.BLACK)
                {
                    BlackPieces = selectPlayerController.SidePiece[selectPlayerController.sideSelected].PieceSet;
                    WhitePieces = selectPlayerController.SidePiece[int.Parse(enemySparepart[0])].PieceSet;

                }
                else
                {
                    WhitePieces = selectPlayerController.SidePiece[selectPlayerController.sideSelected].PieceSet;
                    BlackPieces = selectPlayerController.SidePiece[int.Parse(enemySparepart[0])].PieceSet;
                }
                break;
            case TypePlay.Viewer:
                // A viewer takes both sets from each player's entry 0, with the owed side as
                // white, and starts from the watched game's current FEN.
                enemySparepart = MenuController.Instance.enemySparepart;
                owedSparepart = MenuController.Instance.owedSparepart;
                {
                    WhitePieces = selectPlayerController.SidePiece[int.Parse(owedSparepart[0])].PieceSet;
                    BlackPieces = selectPlayerController.SidePiece[int.Parse(enemySparepart[0])].PieceSet;
                    StartingFen = MenuController.Instance.currentFEN;
                }

                break;
        }
        CreateBoard();
        // Yaw is (1 - mySide) * 180: 0 when mySide is 1 and 180 when it is 0, so the 2D view faces
        // the player's side.
        camera2D.transform.rotation = Quaternion.Euler(new Vector3(90, (1 - mySide) * 180));

        UpdateAvata();
        Mathf.Clamp(SelectPlayerController.Instance.mapSelected, 0, SelectPlayerController.Instance.playerMap.Count - 1);
        var map = Instantiate(SelectPlayerController.Instance.playerMap[SelectPlayerController.Instance.mapSelected].transform);
        // Each optional TurnOff component on the map instance is applied when present.
        if (map.GetComponent<TurnOffSailboat>() != null)
        {
            map.GetComponent<TurnOffSailboat>().TurnOff();

        }
        if (map.GetComponent<TurnOffArena>() != null)
        {
            map.GetComponent<TurnOffArena>().TurnOff();

        }
        if (map.GetComponent<TurnOffFloatLand>() != null)
        {
            map.GetComponent<TurnOffFloatLand>().TurnOff();

        }
        sunLight.color = SelectPlayerController.Instance.playerMap[SelectPlayerController.Instance.mapSelected].lightColor;
        Camera.main.GetComponent<Skybox>().material = SelectPlayerController.Instance.playerMap[SelectPlayerController.Instance.mapSelected].skyBox;
        ChatController.Instance.AddForm(true);
        // A player on black gets turnAI set, so the first ChangeTurn lets the computer move first.
        turnAI = mySide == FEN.BLACK ? true : false;
        LoadInfo();
    }

    /// <summary>
    /// Fills the chat header for both players from their sparepart arrays. An avatar value of -1
    /// means a sprite built from an avatar string; any other out-of-range value falls back to the
    /// last built-in avatar, so 12 with ten avatars shows number 9. A non-numeric value leaves the
    /// avatar as it is, and an unknown flag code hides the flag.
    /// </summary>
    void UpdateAvata()
    {
        var index = 0;
        if (Int32.TryParse(owedSparepart[(int)TypeSparepart.Avata], out index))
        {
            if (index != -1)
            {
                if (index < 0 || index >= SelectPlayerController.Instance.playerAvata.Count)
                {
                    index = SelectPlayerController.Instance.playerAvata.Count - 1;
                }
                ChatController.Instance.avataSever.sprite = SelectPlayerController.Instance.playerAvata[index].sprite;
            }
            else
            {
                ChatController.Instance.avataSever.sprite = MenuController.SpriteFromString(SelectPlayerController.Instance.strSeverAvatar, 0.5f);
            }
        }
        if (owedSparepart[(int)TypeSparepart.Flag]!=string.Empty)
        {
            var sp = RankingController.Instance.GetFlag(owedSparepart[(int)TypeSparepart.Flag]);
            if (sp)
            {
                ChatController.Instance.flagSever.sprite = sp;
            }
            else
            {
                ChatController.Instance.flagSever.gameObject.SetActive(false);
            }
        }
        ChatController.Instance.nameSever.text = owedSparepart[(int)TypeSparepart.UserName];
        if (Int32.TryParse(enemySparepart[(int)TypeSparepart.Avata], out index))
        {
            if (index != -1)
            {
                if (index < 0 || index >= SelectPlayerController.Instance.playerAvata.Count)
                {
                    index = SelectPlayerController.Instance.playerAvata.Count - 1;
                }
                ChatController.Instance.avataClient.sprite = SelectPlayerController.Instance.playerAvata[index].sprite;
            }
            else
            {
                var sp = MenuController.SpriteFromString(SelectPlayerController.Instance.strClientAvatar, 0.5f);
                if (sp)
                {
                    ChatController.Instance.avataClient.sprite = sp;
                }
            }
        }
        if (enemySparepart[(int)TypeSparepart.Flag] != string.Empty)
        {
            var flag = RankingController.Instance.GetFlag(enemySparepart[(int)TypeSparepart.Flag]);
            if (flag)
            {
                ChatController.Instance.flagClient.sprite = flag;
            }
            else
            {
                ChatController.Instance.flagClient.gameObject.SetActive(false);
            }
        }
        ChatController.Instance.nameClient.text = enemySparepart[(int)TypeSparepart.UserName];

    }




    /// <summary>
    /// Advances the active clock once per physics step by fixedDeltaTime, so clocks drop in real
    /// seconds whatever the frame rate. While counting is paused the tick sound is stopped on every
    /// step.
    /// </summary>
    void FixedUpdate()
    {
        if (allowCount)
        {
            if (!allowBlizt)
            {
                UpdateTime();
            }
            else
            {
                UpdateBlitzTime();
            }
        }
        else
        {
            AudioController.Instance.StopTick();
        }
        if (!playWithComputer)
        {
            timePing -= Time.fixedDeltaTime;
        }

    }

    public void ChangeToAI()
    {

    }

    /// <summary>
    /// With inTime not -1 a whole-game clock runs: 75.4 s left shows "1:15", the tick starts at 10
    /// s, and reaching zero ends the game with code -1 and clamps inTime to 0. With inTime at -1
    /// the per-turn timeCounter runs instead; when it expires the side to play loses, which is code
    /// 0 if that is the player and 1 otherwise.
    /// </summary>
    public void UpdateTime()
    {
        if (MenuController.Instance.inTime != -1)
        {
            MenuController.Instance.inTime -= Time.fixedDeltaTime;
            if (MenuController.Instance.inTime > 0)
            {
                if (MenuController.Instance.inTime <= 10)
                {
                    AudioController.Instance.StartTick();
                }
                int minutes = Mathf.FloorToInt(MenuController.Instance.inTime / 60F);
                int seconds = Mathf.FloorToInt(MenuController.Instance.inTime - minutes * 60);
                timeCount.text = string.Format("{0:0}:{1:00}", minutes, seconds);
            }
            else
            {
                // Pausing keeps FixedUpdate from entering this branch again; CallOverGame also
                // ignores repeats.
                CallOverGame(-1);
                PauseCount();
                MenuController.Instance.inTime = 0;
            }
        }
        else
        {
            timeCounter -= Time.fixedDeltaTime;
            if (timeCounter > 0)
            {
                int minutes = Mathf.FloorToInt(timeCounter / 60F);
                int seconds = Mathf.FloorToInt(timeCounter - minutes * 60);
                timeCount.text = string.Format("{0:0}:{1:00}", minutes, seconds);
                if (timeCounter <= 10)
                {
                    AudioController.Instance.StartTick();
                }
            }
            else
            {
                if (mySide == SideToPlay())
                {
                    //LoseTime
                    CallOverGame(0);
                }
                else
                {
                    //WinTime
                    CallOverGame(1);
                }
                PauseCount();
                timeCounter = 0;
            }
        }
    }

    /// <summary>
    /// Blitz keeps two reserves: timeCounter drains only on the player's turn (allowControl) and
    /// timeBlitzCounter only otherwise. OnTurnSwitched does not reload them in blitz, so each lasts
    /// the whole game; running out gives code 0 for the player and 1 for the opponent.
    /// </summary>
    private void UpdateBlitzTime()
    {
        if (allowControl)
        {
            timeCounter -= Time.fixedDeltaTime;
            if (timeCounter > 0)
            {
                int minutes = Mathf.FloorToInt(timeCounter / 60F);
                int seconds = Mathf.FloorToInt(timeCounter - minutes * 60);
                timeCount.text = string.Format("{0:0}:{1:00}", minutes, seconds);
                if (timeCounter <= 10)
                {
                    AudioController.Instance.StartTick();
                }
            }
            else
            {
                //LoseTime
                CallOverGame(0);
                PauseCount();
                timeCounter = 0;
            }
        }
        else
        {
            timeBlitzCounter -= Time.fixedDeltaTime;
            if (timeBlitzCounter > 0)
            {
                int minutes = Mathf.FloorToInt(timeBlitzCounter / 60F);
                int seconds = Mathf.FloorToInt(timeBlitzCounter - minutes * 60);
                timeCount.text = string.Format("{0:0}:{1:00}", minutes, seconds);
                if (timeBlitzCounter <= 10)
                {
                    AudioController.Instance.StartTick();
                }
            }
            else
            {
                //WinTime
                CallOverGame(1);
                PauseCount();
                timeBlitzCounter = 0;
            }
        }
    }

    /// <summary>
    /// isbeCheck true means the player is the one in check, as ChessCheck passes it when the side
    /// to play is the player. Open and Close are played directly on the animator, each only when it
    /// is not already in that state.
    /// </summary>
    public void Check(bool incheck = false, bool isbeCheck = false)
    {
        if (incheck)
        {
            if (isbeCheck)
            {
                checkTitle.text = Translator.Text("IN_G_BCHECK");
            }
            else
            {
                checkTitle.text = Translator.Text("IN_G_CHECK");
            }
            if (!checkAni.GetCurrentAnimatorStateInfo(0).IsName("Open"))
                checkAni.Play("Open");
        }
        else
        {
            if (checkAni.GetCurrentAnimatorStateInfo(0).IsName("Open"))
                checkAni.Play("Close");
        }
    }

    /// <summary>
    /// Shows the turn timer on the player's turn and hides it otherwise; the waiting object does
    /// the opposite. The recorder starts each time the timer goes to Open from another state, and
    /// the hint button follows the timer, so hints are used only on the player's turn.
    /// </summary>
    public void COTimer(bool isOpen)
    {
        waitingObj.SetActive(!isOpen);
        if (isOpen)
        {
            if (!timerAni.GetCurrentAnimatorStateInfo(0).IsName("Open"))
            {
                timerAni.SetTrigger("Open");
                waitingObj.SetActive(false);
                Recorder.Instance.StartRecord();
            }
        }
        UpdateHintCount(false, isOpen);
    }

    /// <summary>
    /// minus spends one hint through GetHint(-1) before the count is read. The badge and button
    /// follow isShow, but with no hints left both are hidden whatever isShow says.
    /// </summary>
    private void UpdateHintCount(bool minus = false, bool isShow = false)
    {
        if (minus)
            MenuController.Instance.GetHint(-1);
        hintCount.transform.parent.gameObject.SetActive(isShow);
        butHint.interactable = isShow;
        if (MenuController.Instance.hintCount > 0)
        {
            hintCount.text = MenuController.Instance.hintCount.ToString();
        }
        else
        {
            hintCount.transform.parent.gameObject.SetActive(false);
            butHint.interactable = false;
        }
    }

    /// <summary>
    /// Closes the promotion dialog and passes the choice on: to PlayerChessController when one
    /// exists, otherwise it sets the piece locally and has the offline controller replay the
    /// pending move.
    /// </summary>
    public void ChangePromotion(int index)
    {
        promotionObj.SetTrigger("Close");
        if (PlayerChessController.Instance && PlayerChessController.Instance.gameObject)
        {
            PlayerChessController.Instance.ChangePromotionTo(index);
        }
        else
        {
            ChangePromotionTo(index);
            PlayerOfflineChessController.Instance.ReCallMoveChess();
        }

    }

    /// <summary>
    /// 0 queen, 1 rook, 2 bishop, 3 knight; any other index keeps the earlier PromoteTo but still
    /// sets isPromotion, so OnMoveComplete rebuilds the model.
    /// </summary>
    public void ChangePromotionTo(int index)
    {
        switch (index)
        {
            case 0:
                PromoteTo = PromotePiece.Queen;
                break;
            case 1:
                PromoteTo = PromotePiece.Rook;
                break;
            case 2:
                PromoteTo = PromotePiece.Bishop;
                break;
            case 3:
                PromoteTo = PromotePiece.Knight;
                break;
        }

        isPromotion = true;
    }

    public void CallDialogPromotion()
    {
        promotionObj.SetTrigger("Open");
        AudioController.Instance.AudioFade();
    }

    /// <summary>
    /// Routes input to the controller Awake added: Online and FakeOnline use PlayerChessController,
    /// the rest the offline one, and viewers get none.
    /// </summary>
    public void CheckUserInput()
    {
        if (MenuController.Instance.typeGame == TypePlay.Viewer)
        {
            return;
        }
        if (!playWithComputer)
        {
            PlayerChessController.Instance.CheckUserInput();
        }
        else if (MenuController.Instance.typeGame == TypePlay.FakeOnline)
        {
            PlayerChessController.Instance.CheckUserInput();
        }
        else
        {
            PlayerOfflineChessController.Instance.CheckUserInput();
        }
    }

    /// <summary>
    /// Clones the template cell 64 times and places each by column x = i % 8 and row y = i / 8,
    /// stepping back by offset per column and row. Square 10, for example, is column 2, row 1 at
    /// (pos.x - 2·offset.x, offset.y, pos.z - offset.z). Cells whose x and y share parity get the
    /// white colour, the rest black. The engine then loads StartingFen and models are made for it.
    /// </summary>
    public void CreateBoard()
    {
        DragingFrom = -1;
        CellsObj = new Transform[64];
        PieceObj = new Transform[64];
        var pos = cellObj.transform.localPosition;
        for (int i = 0; i < 64; i++)
        {
            int x = i % 8;
            int y = i / 8;
            var cell = Instantiate(cellObj.gameObject, cellObj.parent, false);
            cell.transform.localPosition = new Vector3(pos.x - (offset.x * x), offset.y, pos.z - (offset.z * y));
            var ctlcell = cell.GetComponent<CellController>();
            ctlcell.UpdateData(i);
            if (x % 2 == 0)
            {
                if (y % 2 == 0)
                {
                    ctlcell.Cell2D.color = white;
                }
                else
                {
                    ctlcell.Cell2D.color = black;
                }
            }
            else
            {
                if (y % 2 == 0)
                {
                    ctlcell.Cell2D.color = black;
                }
                else
                {
                    ctlcell.Cell2D.color = white;
                }
            }
            CellsObj[i] = cell.transform;
        }
        // Hidden only after the loop, so clones keep the template's active state.
        cellObj.gameObject.SetActive(false);
        InitChess(StartingFen);

        // A viewer replays the received history on the engine before any model exists, so
        // UpdateBoard builds the current position directly without animating past moves.
        if (MenuController.Instance.typeGame == TypePlay.Viewer)
        {
            if (PhotonManager.Instance.hisMove!=null)
            {
                foreach (var hismove in PhotonManager.Instance.hisMove)
                {
                    TryToMove(hismove.from, hismove.to);
                }
            }
            wasUpdateHis = true;
        }

        UpdateBoard();
    }

    /// <summary>
    /// Handles a tap on a square. On a piece, a legal target for the selected piece is captured;
    /// otherwise a local tap on one of the player's own pieces moves the selection there, lighting
    /// its cell and, with move guides on, its targets. On an empty square the selected piece moves
    /// there when legal. Tapping the selected square again does nothing.
    /// </summary>
    public void ActionMove(int indexPiece, bool isLocal)
    {
        currentCellSelected = indexPiece;
        var tappedPiece = GetPieceAt(indexPiece);
        if (tappedPiece != FEN.EMPTY)
        {
            if (!Move(indexPiece))
            {
                if (indexPiece != DragingFrom)
                {
                    if (isLocal && CheckColor(tappedPiece) == mySide)
                    {
                        // The previous selection returns to idle and loses its cell highlight, if
                        // its model still exists, before the new one is highlighted.
                        if (DragingFrom != -1 && PieceObj[DragingFrom])
                        {
                            PieceObj[DragingFrom].GetComponent<Piece>().ReturnIdle();
                            CellsObj[DragingFrom].GetComponent<CellController>().selected.gameObject.SetActive(false);
                        }
                        PieceObj[indexPiece].GetComponent<Piece>().Selected();
                        CellsObj[indexPiece].GetComponent<CellController>().selected.gameObject.SetActive(true);
                        DragingFrom = indexPiece;
                        if (MenuController.Instance.guideMove)
                        {
                            CheckMove();
                        }

                    }
                }
            }
            else
            {
                if (DragingFrom != -1)
                {
                    MovePiece(DragingFrom, indexPiece);
                    if (isLocal)
                    {
                        CellsObj[indexPiece].GetChild(1).gameObject.SetActive(true);
                        if (currentCellPiece != -1 && CheckColor(tappedPiece) == mySide)
                        {
                            PieceObj[currentCellPiece].GetComponent<Piece>().ReturnIdle();
                        }
                        currentCellPiece = indexPiece;
                    }
                }
            }
        }
        else
        {
            // DragingFrom is tested first, so an empty-square tap with nothing selected never
            // reaches the legality check.
            if (DragingFrom != -1 && Move(indexPiece))
            {
                MovePiece(DragingFrom, indexPiece);
                if (isLocal)
                {
                    CellsObj[indexPiece].GetChild(1).gameObject.SetActive(true);
                }
                // Turns off the marker on the previous destination before recording the new one.
                if (currentCellPiece != -1)
                {
                    CellsObj[currentCellPiece].GetChild(1).gameObject.SetActive(false);
                }
                currentCellPiece = indexPiece;
            }
        }
    }

    /// <summary>
    /// Moves the cursor marker onto the given cell without changing DragingFrom.
    /// </summary>
    public void ChangeCellSelected(int cell)
    {
        pointSelected.SetParent(CellsObj[cell], false);
        currentCellSelected = cell;

    }

    /// <summary>
    /// Builds one model per occupied square from the engine position, white from WhitePieces and
    /// black from BlackPieces. It creates without destroying, so PieceObj must be empty first; Undo
    /// clears it before calling.
    /// </summary>
    public void UpdateBoard()
    {
        for (int i = 0; i < 64; i++)
        {
            switch (GetPieceAt(i))
            {
                case FEN.WHITE_PAWN:
                    CreatePiece(WhitePieces.Pawn, i, (int)TypePiece.Pawn);
                    break;
                case FEN.WHITE_BISHOP:
                    CreatePiece(WhitePieces.Bishop, i, (int)TypePiece.Bishop);
                    break;
                case FEN.WHITE_KNIGHT:
                    CreatePiece(WhitePieces.Knight, i, (int)TypePiece.Knight);
                    break;
                case FEN.WHITE_ROOK:
                    CreatePiece(WhitePieces.Rook, i, (int)TypePiece.Rook);
                    break;
                case FEN.WHITE_QUEEN:
                    CreatePiece(WhitePieces.Queen, i, (int)TypePiece.Queen);
                    break;
                case FEN.WHITE_KING:
                    CreatePiece(WhitePieces.King, i, (int)TypePiece.King);
                    break;
                case FEN.BLACK_PAWN:
                    CreatePiece(BlackPieces.Pawn, i, (int)TypePiece.Pawn, false);
                    break;
                case FEN.BLACK_BISHOP:
                    CreatePiece(BlackPieces.Bishop, i, (int)TypePiece.Bishop, false);
                    break;
                case FEN.BLACK_KNIGHT:
                    CreatePiece(BlackPieces.Knight, i, (int)TypePiece.Knight, false);
                    break;
                case FEN.BLACK_ROOK:
                    CreatePiece(BlackPieces.Rook, i, (int)TypePiece.Rook, false);
                    break;
                case FEN.BLACK_QUEEN:
                    CreatePiece(BlackPieces.Queen, i, (int)TypePiece.Queen, false);
                    break;
                case FEN.BLACK_KING:
                    CreatePiece(BlackPieces.King, i, (int)TypePiece.King, false);
                    break;
                // Empty squares pass a null prefab, which CreatePiece ignores.
                case FEN.EMPTY:
                    CreatePiece(null, i, -1);
                    break;
            }
        }
    }

    public void OpenNotification()
    {
        notificationObj.SetTrigger("Open");
    }

    public void UpdateNotification(string str)
    {
        contentNotification.text = str;
    }

    public void CloseNotification()
    {
        notificationObj.SetTrigger("Close");
    }

    /// <summary>
    /// Sets the waiting text and asks the engine for a hint in the same call, so the result is
    /// handled before this returns.
    /// </summary>
    public void Hints()
    {
        UpdateNotification("Preparing suggestions...");
        HintCompleted(HintAsyn());
    }

    private object HintAsyn()
    {
        return Hint();
    }

    /// <summary>
    /// The engine returns a packed move; Move.GetFrom and Move.GetTo unpack its squares for the two
    /// markers. One hint is spent and the badge hidden, and ChangeTurn hides the markers after the
    /// next move.
    /// </summary>
    private void HintCompleted(object hint)
    {
        var hintMove = (Int32)hint;
        pointFrom.SetParent(CellsObj[global::Move.GetFrom(hintMove)], false);
        pointFrom.gameObject.SetActive(true);
        pointTo.SetParent(CellsObj[global::Move.GetTo(hintMove)], false);
        pointTo.gameObject.SetActive(true);
        AudioController.Instance.AudioClick();
        UpdateHintCount(true);
        CloseNotification();
    }

    /// <summary>
    /// Button entry point: a manual save that plays the click sound.
    /// </summary>
    public void SaveGame()
    {
        SaveGame(false, false);
    }

    /// <summary>
    /// Stores "fen;inTime;sideSelected" under DATA_GAME, the format Initialization reads back for
    /// TypePlay.None; isDelete writes an empty string instead, which Initialization ignores. An
    /// empty FEN leaves the earlier save as it was.
    /// </summary>
    void SaveGame(bool isAuto = false, bool isDelete = false)
    {
        isSaving = !isDelete;
        if (!isDelete)
        {
            if (GetFen() != string.Empty)
            {
                PlayerPrefs.SetString("DATA_GAME", GetFen() + ";" + MenuController.Instance.inTime + ";" + SelectPlayerController.Instance.sideSelected);
            }
        }
        else
        {
            PlayerPrefs.SetString("DATA_GAME", string.Empty);
        }
        if (!isAuto)
        {
            AudioController.Instance.AudioClick();
        }
    }

    /// <summary>
    /// Toggles camera locking and shows only the button matching the new state.
    /// </summary>
    public void LockCamera()
    {
        CameraController.Instance.lockCamera = !CameraController.Instance.lockCamera;
        butFreeCam.SetActive(!CameraController.Instance.lockCamera);
        butLockCam.SetActive(CameraController.Instance.lockCamera);
    }

    /// <summary>
    /// ChangeTurn calls it in games against the computer. It updates control, auto-saves, and on an
    /// engine end state shows the result and stops before the clock resumes. Otherwise it shows any
    /// check and restarts the clock: other levels reload timeCounter from timeWaitTurn minutes, so
    /// 2 gives 120 seconds, while level "p" turns on blitz mode.
    /// </summary>
    public void OnTurnSwitched()
    {
        allowControl = (mySide == SideToPlay());
        if (MenuController.Instance.autoSave)
        {
            SaveGame(true);
        }
        var state = GameState();
        if (state != BoardState.InProgress)
        {
            GameOver(state);
            return;
        }

        ChessCheck();
        ResumeCount();
        if (MenuController.Instance.lvOnline != "p")
        {
            timeCounter = MenuController.Instance.timeWaitTurn * 60;
        }
        else
        {
            allowBlizt = true;
        }

    }

    /// <summary>
    /// IsInCheck gives the square of a king in check, or None. The check marker goes there and a
    /// counter rises: inBeChess when the player is in check, inChess when the opponent is.
    /// </summary>
    void ChessCheck()
    {
        var squareChess = IsInCheck();
        if (squareChess != Squares.None)
        {
            LastSquare = squareChess;
            pointChess.SetParent(CellsObj[(int)LastSquare], false);
            pointChess.gameObject.SetActive(true);
            if (SideToPlay() == mySide)
            {
                MenuController.Instance.inBeChess++;

                Check(true, true);
            }
            else
            {
                MenuController.Instance.inChess++;
                Check(true, false);

            }
        }
        else
        {
            if (LastSquare != Squares.None)
            {
                pointChess.gameObject.SetActive(false);
                Check(false);
            }
        }
    }

    /// <summary>
    /// Applies the reduce-effects and 2D map settings; the 2D camera and the 2D map are always
    /// shown or hidden together.
    /// </summary>
    void ReduceEffect()
    {
        foreach (var ef in listEffectReduce)
        {
            ef.gameObject.SetActive(!MenuController.Instance.reduceEf);
        }
        camera2D.gameObject.SetActive(MenuController.Instance.map2D);
        map2D.gameObject.SetActive(MenuController.Instance.map2D);
    }

    /// <summary>
    /// Checkmate shows the losing king dying and points the camera at it. Stalemate and repetition
    /// frame both kings, then open the dialog after 2 s through Invoke; a mate opens it after 5 s
    /// through WaitToOverGame.
    /// </summary>
    public void GameOver(BoardState state)
    {
        // Networked games report the end to PhotonManager first.
        if (MenuController.Instance.typeGame == TypePlay.Online || MenuController.Instance.typeGame == TypePlay.FakeOnline)
            PhotonManager.Instance.GameOver();
        // The save of a finished game is erased so it cannot be resumed.
        if (isSaving)
        {
            SaveGame(true, true);
        }

        Transform fromKing = null;
        Transform toKing = null;
        switch (state)
        {
            case BoardState.BlackMate:
                for (int i = 0; i < 64; i++)
                {
                    if (GetPieceAt(i) == FEN.BLACK_KING)
                    {
                        fromKing = PieceObj[i];
                        PieceObj[i].GetComponent<Piece>().Die();
                        break;
                    }
                }
                break;
            case BoardState.WhiteMate:
                for (int i = 0; i < 64; i++)
                {
                    if (GetPieceAt(i) == FEN.WHITE_KING)
                    {
                        fromKing = PieceObj[i];
                        PieceObj[i].GetComponent<Piece>().Die();
                        break;
                    }
                }
                break;
            case BoardState.StaleMate:
            case BoardState.Repetition:
                for (int i = 0; i < 64; i++)
                {
                    var piece = GetPieceAt(i);
                    if (piece == FEN.BLACK_KING)
                    {
                        fromKing = PieceObj[i];
                    }
                    if (piece == FEN.WHITE_KING)
                    {
                        toKing = PieceObj[i];
                    }
                    // The loop stops once both king models are found.
                    if (fromKing && toKing)
                    {
                        break;
                    }
                }
                Invoke("GameOver", 2);
                break;
            default:
                break;
        }
        if (state == BoardState.BlackMate || state == BoardState.WhiteMate)
            StartCoroutine(WaitToOverGame(state));
        // For a mate toKing stays null, so the camera turns toward the losing king alone.
        CameraController.Instance.RotateToNew(fromKing, toKing);

        st = state;
    }

    /// <summary>
    /// Holds the dialog five seconds so the king's death animation plays first.
    /// </summary>
    IEnumerator WaitToOverGame(BoardState state)
    {
        yield return new WaitForSeconds(5f);
        st = state;
        GameOver();

    }

    /// <summary>
    /// Opens the result dialog with st, stops recording and sets wasOver.
    /// </summary>
    public void GameOver()
    {
        overObj.SetTrigger("Open");
        DialogOver.Instance.UpdateData(st);
        Recorder.Instance.StopRecord();
        wasOver = true;
    }

    public void ShareVideo()
    {
        Recorder.Instance.ShareRecord();
    }

    /// <summary>
    /// Hides the in-game interface and shows the out-of-game one.
    /// </summary>
    public void ReCheck()
    {
        inGame.SetActive(false);
        outGame.SetActive(true);
    }

    public void Share()
    {
        print("Call share");
        FacebookController.Instance.ShareLink(string.Empty);
    }

    /// <summary>
    /// Ends the game for a reason outside the board: the dialog gets the engine state plus a code.
    /// Here -1 is the whole-game clock running out, 0 and 1 a turn-clock loss and win, 2 a draw by
    /// agreement or with two pieces left, and 4 surrender. Only the first call has any effect.
    /// </summary>
    public void CallOverGame(int stateTime = -1)
    {
        if (wasCallOver)
        {
            return;
        }
        Recorder.Instance.StopRecord();
        overObj.SetTrigger("Open");
        DialogOver.Instance.UpdateData(GameState(), stateTime);
        wasCallOver = true;
    }

    /// <summary>
    /// Instantiates a model on a cell and registers it in PieceObj; a null prefab does nothing.
    /// Black models turn their first child 180° so the sides face each other, and both record the
    /// engine's piece code in whoIam. Spareparts come from the opponent's array when the colour is
    /// not the player's, otherwise from the player's, at entry numbered + 8.
    /// </summary>
    void CreatePiece(Transform piece, int index, int numbered = -1, bool isWhite = true, float scale = 1)
    {
        if (piece != null)
        {
            var pieceObj = Instantiate(piece.gameObject, CellsObj[index].transform, true);
            pieceObj.transform.localPosition = Vector3.zero;
            if (isWhite)
            {
                pieceObj.transform.GetChild(0).transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                var pie = pieceObj.GetComponent<Piece>();
                if (pie)
                {
                    pie.whoIam = GetPieceAt(index);
                }
            }
            else
            {
                pieceObj.transform.GetChild(0).transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                var pie = pieceObj.GetComponent<Piece>();
                if (pie)
                {
                    pie.whoIam = GetPieceAt(index);
                }
            }
            PieceObj[index] = pieceObj.transform;
            // The 2D sprite gets the same (1 - mySide) * 180 turn as camera2D so it reads upright
            // from the player's side.
            if (camera2D != null)
            {
                pieceObj.GetComponent<Piece>().piece2D.transform.rotation = Quaternion.Euler(new Vector3(90, 0, (1 - mySide) * 180));
            }

            // With the player on black, white models are the opponent's, so a white piece of type
            // value n reads enemySparepart[n + 8].
            if (mySide == FEN.BLACK)
            {
                if (isWhite)
                {
                    pieceObj.GetComponent<SparepartController>().CreateSparepart(enemySparepart[numbered + 8]);
                }
                else
                {
                    pieceObj.GetComponent<SparepartController>().CreateSparepart(owedSparepart[numbered + 8]);
                }
            }
            else
            {
                if (!isWhite)
                {
                    pieceObj.GetComponent<SparepartController>().CreateSparepart(enemySparepart[numbered + 8]);
                }
                else
                {
                    pieceObj.GetComponent<SparepartController>().CreateSparepart(owedSparepart[numbered + 8]);

                }
            }
        }
    }

    /// <summary>
    /// Engine callback with the computer's move. It records the squares, may send a delayed random
    /// chat, then applies the move: FakeOnline sends it through PlayerChessController as if from a
    /// remote player, and games against the computer apply it with ClientMovePiece.
    /// </summary>
    public override void OnComputerPlayed(int from, int to)
    {
        LastSquareFrom = (Squares)from;
        LastSquareTo = (Squares)to;
        StartCoroutine(ComputerChat("RANDOM", true));
        if (MenuController.Instance.typeGame == TypePlay.FakeOnline)
        {
            PlayerChessController.Instance.MoveChess(from, to);
        }
        else
        {
            if (playWithComputer)
            {
                ClientMovePiece(from, to);
            }
        }
    }

    /// <summary>
    /// Two players take back one move, and the side to play moves next. Against the computer the
    /// player's last move goes back with the reply, and the computer moves again when it is to play.
    /// </summary>
    public void Undo()
    {
        // allowControl is false while a move animates, so undo waits for the player's own turn.
        if (!allowControl)
            return;
        bool two = MenuController.Instance.typeGame == TypePlay.Two;
        UndoMove();
        if (!two && SideToPlay() != mySide)
            UndoMove();
        // Undoing in the engine moves nothing on screen, so every model is destroyed and rebuilt
        // from the engine position.
        foreach (var piece in PieceObj)
        {
            if (piece)
                Destroy(piece.gameObject);
        }
        PieceObj = new Transform[64];
        // Clears all markers; the selection is dropped on the next line.
        CancelMove();
        DragingFrom = -1;
        UpdateBoard();
        if (two)
            mySide = SideToPlay();
        else if (SideToPlay() != mySide)
        {
            turnAI = true;
            ChangeTurn();
        }
    }

    /// <summary>
    /// Clears all markers, then tests each of the 64 squares as a target of DragingFrom, lighting
    /// child 0 on legal ones and recording them in canBeMove.
    /// </summary>
    public void CheckMove()
    {
        CancelMove();
        canBeMove = new bool[64];
        for (int i = 0; i < 64; i++)
        {
            UpdateMove(TryCheckMove(DragingFrom, i), i);
        }
    }

    /// <summary>
    /// Forgets legal targets without touching the cell markers.
    /// </summary>
    public void CancelCheckMove()
    {
        canBeMove = new bool[64];
        for (int i = 0; i < 64; i++)
        {
            canBeMove[i] = false;
        }
    }

    void UpdateMove(bool state, int index)
    {
        canBeMove[index] = state;
        CellsObj[index].GetChild(0).gameObject.SetActive(state);
        CellsObj[index].GetChild(1).gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns off both markers on every cell.
    /// </summary>
    public void CancelMove()
    {
        for (int i = 0; i < 64; i++)
        {
            CellsObj[i].GetChild(0).gameObject.SetActive(false);
            CellsObj[i].GetChild(1).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Applies a move made on this device. The piece on the target is read before TryToMove changes
    /// the engine; an illegal move does nothing. A legal move is sent to the network controller
    /// when one exists, the timer hides and Move starts the animation. When the side to play is
    /// then not the player, the move counts in the player's statistics, adding to the counter for
    /// the captured kind, and pieceKill keeps it for the capture sound.
    /// </summary>
    public void MovePiece(int from, int to)
    {
        CancelMove();
        pieceto = GetPieceAt(to);
        if (TryToMove(from, to))
        {
            if (PlayerChessController.Instance != null)
            {
                PlayerChessController.Instance.MoveChess(from, to);
            }
            COTimer(false);
            Move(from, to);
            if (mySide != SideToPlay())
            {
                MenuController.Instance.inMove++;
                pieceKill = pieceto;

                switch (pieceto)
                {
                    case FEN.WHITE_PAWN:
                    case FEN.BLACK_PAWN:
                        MenuController.Instance.inPawn++;
                        break;
                    case FEN.WHITE_BISHOP:
                    case FEN.BLACK_BISHOP:
                        MenuController.Instance.inBishop++;
                        break;
                    case FEN.WHITE_KNIGHT:
                    case FEN.BLACK_KNIGHT:
                        MenuController.Instance.inKnight++;
                        break;
                    case FEN.WHITE_ROOK:
                    case FEN.BLACK_ROOK:
                        MenuController.Instance.inRock++;
                        break;
                    case FEN.WHITE_QUEEN:
                    case FEN.BLACK_QUEEN:
                        MenuController.Instance.inQueen++;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Applies an opponent or computer move with no network echo and no statistics. A pawn that
    /// arrives as another piece was promoted.
    /// </summary>
    public void ClientMovePiece(int from, int to)
    {
        pieceto = GetPieceAt(to);
        int moved = GetPieceAt(from);
        if (TryToMove(from, to))
        {
            // isPromotion is rewritten on every applied move and is false for an ordinary one.
            isPromotion = GetPieceAt(to) != moved;
            COTimer(false);
            Move(from, to);
        }
    }

    /// <summary>
    /// Shows a move the engine has already made. The engine has switched sides, so white to play
    /// means black just moved and the black marker goes on the source. The clock pauses and control
    /// stays off until OnMoveComplete; a king moving two squares also starts its rook.
    /// </summary>
    public void Move(int from, int to)
    {
        if (SideToPlay() == FEN.WHITE)
        {
            pointBlackMark.SetParent(CellsObj[from], false);
            pointBlackMark.gameObject.SetActive(true);
            CellsObj[to].GetComponent<CellController>().targeted.gameObject.SetActive(true);
        }
        else
        {
            pointWhiteMark.SetParent(CellsObj[from], false);
            pointWhiteMark.gameObject.SetActive(true);
            CellsObj[to].GetComponent<CellController>().targeted.gameObject.SetActive(true);
        }
        PauseCount();
        currentCellPiece = -1;
        if (PieceObj[from])
        {
            PieceObj[from].GetComponent<Piece>().LookAtTo(from, to);
            Instance.allowControl = false;
            CheckRockRoundKing(from, to);
        }
    }

    /// <summary>
    /// Detects castling by the king landing two squares away. Moving to lower indices, a corner
    /// square one or two beyond the king holds the rook, which goes to from - 1; moving higher, the
    /// corner is checked two then one beyond and the rook goes to from + 1. A king from k to k + 2
    /// thus moves a rook on corner k + 4 or k + 3 to k + 1.
    /// </summary>
    void CheckRockRoundKing(int from, int to)
    {
        int piece = GetPieceAt(to);
        if (piece == FEN.BLACK_KING || piece == FEN.WHITE_KING)
        {
            if (Mathf.Abs(from - to) == 2)
            {
                if (from > to)
                {
                    if (to - 1 == (int)Squares.A1 || to - 1 == (int)Squares.H1 || to - 1 == (int)Squares.A8 || to - 1 == (int)Squares.H8)
                    {
                        RockRound(to - 1, from - 1);
                    }
                    else if (to - 2 == (int)Squares.A1 || to - 2 == (int)Squares.H1 || to - 2 == (int)Squares.A8 || to - 2 == (int)Squares.H8)
                    {
                        RockRound(to - 2, from - 1);
                    }
                }
                else
                {
                    if (to + 2 == (int)Squares.H1 || to + 2 == (int)Squares.A8 || to + 2 == (int)Squares.H8)
                    {
                        RockRound(to + 2, from + 1);
                    }
                    else if (to + 1 == (int)Squares.H1 || to + 1 == (int)Squares.A8 || to + 1 == (int)Squares.H8)
                    {
                        RockRound(to + 1, from + 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flags castling so OnMoveComplete skips one completion, then animates the rook; the engine
    /// already has it on its new square, and since the piece there is a rook, Move does not start
    /// another castling.
    /// </summary>
    void RockRound(int from, int to)
    {
        rockRoundKing = true;
        Move(from, to);
    }

    /// <summary>
    /// Removes an en passant victim the engine has taken but whose model remains. It scans the two
    /// middle rows, indices 24–39, for a cell the engine shows empty that still has a model and
    /// lies directly beside the target in row order (to - 8 or to + 8). A pawn landing on 43 thus
    /// clears a leftover model on 35.
    /// </summary>
    void CheckPawnCrossRoad(int from, int to)
    {
        for (int i = 24; i < 40; i++)
        {
            if (GetPieceAt(i) == FEN.EMPTY)
            {
                if (i == to - 8 || i == to + 8)
                {
                    if (PieceObj[i] != null)
                    {
                        PieceObj[i].GetComponent<Piece>().Die(null, true);
                        PieceObj[i] = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts occupied squares, stopping at three; true only with exactly two pieces left, which
    /// OnMoveComplete treats as a draw.
    /// </summary>
    bool Check2King()
    {
        int count = 0;
        for (int i = 0; i < 64; i++)
        {
            if (GetPieceAt(i) != FEN.EMPTY)
            {
                count++;
            }
            if (count >= 3)
            {
                return false;
            }
        }
        return (count == 2);
    }

    /// <summary>
    /// Searches cells with more than four children for extra piece models; when two or more Piece
    /// components are found, every one but the last is killed with its effect unless already dying.
    /// </summary>
    void RecheckDestroy()
    {
        foreach (var cell in CellsObj)
        {
            if (cell.childCount > 4)
            {
                var list = cell.transform.GetComponentsInChildren<Piece>();
                if (list.Length >= 2)
                {
                    for (int i = 0; i < list.Length - 1; i++)
                    {
                        if (list[i].currentState != PieceState.Die)
                            list[i].EffectDie();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs when a move animation ends. After castling the first call only clears rockRoundKing.
    /// Otherwise it rebuilds a promoted model, clears the selection, gives control by side to play,
    /// sets turnAI when that is not the player so ChangeTurn lets the computer move, removes en
    /// passant and duplicate models, ends the game with two pieces left, and changes the turn.
    /// </summary>
    public void OnMoveComplete(int from, int to)
    {
        if (!rockRoundKing)
        {
            if (isPromotion)
            {
                // The engine already holds the promoted piece at 'to'. The pawn model is destroyed
                // and rebuilt from the matching piece set.
                PieceObj[to].GetComponent<Piece>().spAnimator.EAction("Promotion");
                Destroy(PieceObj[to].gameObject);
                switch (GetPieceAt(to))
                {
                    case FEN.WHITE_BISHOP:
                        CreatePiece(WhitePieces.Bishop, to, (int)TypePiece.Bishop);
                        break;
                    case FEN.WHITE_KNIGHT:
                        CreatePiece(WhitePieces.Knight, to, (int)TypePiece.Knight);
                        break;
                    case FEN.WHITE_ROOK:
                        CreatePiece(WhitePieces.Rook, to, (int)TypePiece.Rook);
                        break;
                    case FEN.WHITE_QUEEN:
                        CreatePiece(WhitePieces.Queen, to, (int)TypePiece.Queen);
                        break;
                    case FEN.BLACK_BISHOP:
                        CreatePiece(BlackPieces.Bishop, to, (int)TypePiece.Bishop, false);
                        break;
                    case FEN.BLACK_KNIGHT:
                        CreatePiece(BlackPieces.Knight, to, (int)TypePiece.Knight, false);
                        break;
                    case FEN.BLACK_ROOK:
                        CreatePiece(BlackPieces.Rook, to, (int)TypePiece.Rook, false);
                        break;
                    case FEN.BLACK_QUEEN:
                        CreatePiece(BlackPieces.Queen, to, (int)TypePiece.Queen, false);
                        break;
                }
                isPromotion = false;
            }
            DragingFrom = -1;
            currentCellPiece = -1;
            allowControl = (mySide == SideToPlay());
            // turnAI is only raised here; ChangeTurn lowers it before the computer plays.
            if (!turnAI && !allowControl)
            {
                turnAI = true;
            }
            CheckPawnCrossRoad(from, to);
            RecheckDestroy();
            if (Check2King())
            {
                CallOverGame(2);
            }
            ChangeTurn();
        }
        else
        {
            rockRoundKing = false;
        }
    }

    /// <summary>
    /// Hands the turn on after a move. Against the computer it runs OnTurnSwitched, then either
    /// opens the player's timer (telling PlayerChessController in a connected FakeOnline game) or,
    /// with turnAI set, clears it and starts ComputerPlay. In Online play only the player's own
    /// turn is acted on here. Hint markers are then hidden and any capture sound played.
    /// </summary>
    [HideInInspector]
    public void ChangeTurn()
    {
        if (MenuController.Instance.typeGame == TypePlay.Viewer)
        {
            return;
        }
        if (playWithComputer)
        {
            OnTurnSwitched();
            if (!turnAI)
            {
                if (MenuController.Instance.typeGame == TypePlay.FakeOnline)
                {
                    if (PhotonManager.IsConnected)
                    {
                        PlayerChessController.Instance.ChangeTurn();
                    }
                }
                COTimer(true);
            }
            else
            {
                turnAI = false;
                ComputerPlay();
            }
        }
        else
        {
            if (SideToPlay() == mySide)
            {
                PlayerChessController.Instance.ChangeTurn();
                COTimer(true);
            }
        }
        if (pointFrom.gameObject.activeSelf)
        {
            pointFrom.gameObject.SetActive(false);
            pointTo.gameObject.SetActive(false);

        }

        AudioKill();
    }

    /// <summary>
    /// Plays the sound for the captured kind MovePiece recorded, by colour; pawns, kings and -1 are
    /// silent. Clearing pieceKill afterwards makes each capture sound once.
    /// </summary>
    private void AudioKill()
    {
        switch (pieceKill)
        {
            case FEN.WHITE_PAWN:
            case FEN.BLACK_PAWN:
                break;
            case FEN.BLACK_BISHOP:
                AudioController.Instance.PlaySound(killingBBishop);
                break;
            case FEN.WHITE_BISHOP:
                AudioController.Instance.PlaySound(killingWBishop);
                break;
            case FEN.BLACK_KNIGHT:
                AudioController.Instance.PlaySound(killingBKnight);
                break;
            case FEN.WHITE_KNIGHT:
                AudioController.Instance.PlaySound(killingWKnight);
                break;
            case FEN.BLACK_ROOK:
                AudioController.Instance.PlaySound(killingBRock);
                break;
            case FEN.WHITE_ROOK:
                AudioController.Instance.PlaySound(killingWRock);
                break;
            case FEN.BLACK_QUEEN:
                AudioController.Instance.PlaySound(killingBQueen);
                break;
            case FEN.WHITE_QUEEN:
                AudioController.Instance.PlaySound(killingWQueen);
                break;

        }
        pieceKill = -1;
    }

    /// <summary>
    /// Legality test from the selected piece to a target; no move is made.
    /// </summary>
    public bool Move(int to)
    {
        return TryCheckMove(DragingFrom, to);
    }

    /// <summary>
    /// FixedUpdate stops the tick sound on each step while counting is paused.
    /// </summary>
    public void PauseCount()
    {
        allowCount = false;
    }

    public void ResumeCount()
    {
        allowCount = true;
    }

    /// <summary>
    /// Sends typed chat over the network controller when one exists, otherwise straight into the
    /// local chat log. Empty input sends nothing but still clicks.
    /// </summary>
    public void SendMess()
    {
        if (chatContent.text != string.Empty)
        {
            if (PlayerChessController.Instance != null)
            {
                PlayerChessController.Instance.SendMess(false, chatContent.text);
            }
            else
            {
                ChatController.Instance.AddChat(false, chatContent.text);
            }
            chatContent.text = string.Empty;
        }
        AudioController.Instance.AudioClick();
    }

    /// <summary>
    /// Sends a preset message or face by key or number, through the same route as typed chat.
    /// </summary>
    public void SendMess(string key = "", int numKey = -1)
    {
        if (PlayerChessController.Instance != null)
        {
            PlayerChessController.Instance.SendMess(true, key, numKey);
        }
        else
        {
            ChatController.Instance.AddChat(true, key, numKey);
        }
    }

    /// <summary>
    /// Counts unread messages: each new one adds one and flashes the popup, while false resets to
    /// zero and hides the badge.
    /// </summary>
    public void UpdateChatCounter(bool isEnable = true)
    {
        if (isEnable)
        {
            chatCounter++;
            chatPopup.SetTrigger("Highlighted");
        }
        else
        {
            chatCounter = 0;
        }
        chatCount.text = chatCounter.ToString();
        chatCount.transform.parent.gameObject.SetActive(isEnable);
    }

    /// <summary>
    /// Lets the computer chat. With delay it waits 1–4 whole seconds, since integer Random.Range
    /// excludes its upper bound. A fixed key is sent as it is; RANDOM sends, with a 25% chance, a
    /// face picked from index 1 to the last.
    /// </summary>
    public IEnumerator ComputerChat(string key = "RANDOM", bool delay = false)
    {
        if (delay)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1, 5));
        }
        if (key != "RANDOM")
        {
            ChatController.Instance.AddChat(true, key, -1, false);
        }
        else
        {
            if (UnityEngine.Random.value <= 0.25f)
            {
                ChatController.Instance.AddChat(true, string.Empty, UnityEngine.Random.Range(1, ChatController.Instance.keyFace.Count), false);
            }
        }
    }

    /// <summary>
    /// Opens or closes chat, each only from the opposite animator state. Opening clears the unread
    /// count and closes quick settings; closing also closes the chat form.
    /// </summary>
    public void COChat(bool isOpen)
    {
        if (isOpen)
        {
            if (!chatAni.GetCurrentAnimatorStateInfo(0).IsName("Close")) return;
            chatAni.SetTrigger("Open");
            UpdateChatCounter(false);
            AudioController.Instance.AudioFade();
            FastSetting(false);
        }
        else
        {
            if (!chatAni.GetCurrentAnimatorStateInfo(0).IsName("Open")) return;
            chatAni.SetTrigger("Close");
            ChatController.Instance.COForm(false);
            AudioController.Instance.AudioFade();
        }
    }
    /// <summary>
    /// Shows an interstitial, drops any network connection, then loads the lobby.
    /// </summary>
    public void BackToMenu()
    {
        ADSController.Instance.ShowInterstitial();
        if (PhotonManager.IsConnected)
        {
            AudioController.Instance.AudioClick();
            PhotonManager.Instance.DisconnectHost();
        }
        BackMenu();
    }

    public void BackMenu()
    {

        SceneManager.LoadScene("LobbyScene");
    }


    /// <summary>
    /// Hides player-only objects for a spectator and shows the out-of-game interface.
    /// </summary>
    public void HideViewer()
    {
        foreach (var item in hideWithViewer)
        {
            if (item.gameObject)
            {
                item.gameObject.SetActive(false);
            }
        }
        outGame.SetActive(true);
    }

    public void HideSingle()
    {
        foreach (var item in hideInSingle)
        {
            if (item.gameObject)
            {
                item.gameObject.SetActive(false);
            }
        }
    }
    #region Surrender
    /// <summary>
    /// Only opens the confirmation; OKSurrender ends the game.
    /// </summary>
    public void Surrender()
    {
        surrenderObj.SetTrigger("Open");
        AudioController.Instance.AudioClick();
        AudioController.Instance.AudioFade();
    }

    /// <summary>
    /// Ends with code 4 and tells the opponent through PhotonManager in Online and FakeOnline
    /// games.
    /// </summary>
    public void OKSurrender()
    {
        CancelSurrender();
        isSurrender = true;

        CallOverGame(4);
        if (!playWithComputer || MenuController.Instance.typeGame == TypePlay.FakeOnline)
            PhotonManager.Instance.Surrender();
    }

    public void CancelSurrender()
    {
        surrenderObj.SetTrigger("Close");
        AudioController.Instance.AudioClick();
    }

    #endregion
    #region Draw

    public void CallOfferDraw()
    {
        callOfferDraw.SetTrigger("Open");
    }

    /// <summary>
    /// Sends a draw offer and shows the waiting panel. FakeOnline has no opponent to answer, so
    /// FakeDelayRequire produces the reply.
    /// </summary>
    public void AskOfferDraw()
    {
        callOfferDraw.SetTrigger("Close");
        waitRequireDraw.SetTrigger("Open");
        if (MenuController.Instance.typeGame != TypePlay.FakeOnline)
        {
            PhotonManager.Instance.AskOfferDraw();
        }
        else
        {
            StartCoroutine(FakeDelayRequire());
        }
    }

    /// <summary>
    /// After 1–5 s a single random roll decides: at 0.25 or below the offer is accepted and the
    /// acceptance is also sent through PhotonManager. The same roll drives the local result, so
    /// both agree.
    /// </summary>
    private IEnumerator FakeDelayRequire()
    {
        yield return new WaitForSeconds(UnityEngine.Random.RandomRange(1f, 5f));
        var roll = UnityEngine.Random.value;
        CallRequireOfferDraw(roll <= 0.25f);
        if (roll <= 0.25f)
        {
            PhotonManager.Instance.RequireOfferDraw(true);
        }
    }

    /// <summary>
    /// Shows the opponent's draw offer to the player.
    /// </summary>
    public void CallAskOfferDraw()
    {
        askOfferDraw.SetTrigger("Open");
    }

    /// <summary>
    /// Sends the player's answer to the opponent; accepting ends the game as a draw with code 2.
    /// </summary>
    public void RequireOfferDraw(bool accept)
    {
        askOfferDraw.SetTrigger("Close");
        PhotonManager.Instance.RequireOfferDraw(accept);
        if (accept)
        {
            wasOver = true;
            CallOverGame(2);
        }
    }

    /// <summary>
    /// The opponent's answer to the player's offer: acceptance ends the game as a draw with code 2,
    /// refusal shows the refusal panel.
    /// </summary>
    public void CallRequireOfferDraw(bool accept)
    {
        if (accept)
        {
            waitRequireDraw.SetTrigger("Close");
            CallOverGame(2);
        }
        else
        {
            waitRequireDraw.SetTrigger("Close");
            requireOfferDraw.SetTrigger("Open");
        }
    }

    #endregion
}
