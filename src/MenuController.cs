using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level codes of the lobby, stored in lvOnline and in the room property "e".
/// </summary>
public static class Constant
{
    public const string Beginner = "b";
    public const string Experien = "e";
    public const string Professional = "p";
}

/// <summary>
/// Fields of the sparepart data: 0 the piece-set index, then these; 6 the account key, 8..13 the
/// part strings in TypePiece order.
/// </summary>
public enum TypeSparepart
{
    Side,
    Avata,
    Flag,
    UserName
}

/// <summary>
/// The lobby's state: settings, coins and hints, statistics, the play mode, level and clocks. Kept
/// into the match; a newer one replaces an older one.
/// </summary>
public class MenuController : MonoBehaviour
{
    public static MenuController Instance;

    [HideInInspector]
    public SceneState currentState = SceneState.InMenu;
    [HideInInspector]
    public TypePlay typeGame = TypePlay.Single;
    [HideInInspector]
    public string lvOnline = Constant.Beginner;
    [HideInInspector]
    public float inTime = -1;               //Whole game clock in seconds, -1 for per turn
    [HideInInspector]
    public float timeWaitTurn = 2;          //Minutes per turn
    [HideInInspector]
    public string country = string.Empty;
    [HideInInspector]
    public string currentFEN = string.Empty;
    [HideInInspector]
    public string[] owedSparepart;
    [HideInInspector]
    public string[] enemySparepart;

    [Header("Setting")]
    [HideInInspector]
    public bool audioBack, audioAc, reduceEf, guideMove, map2D, autoSave, usingDpad;
    [HideInInspector]
    public float volumeBack, volumeAc;

    [Header("Coin and hint")]
    [HideInInspector]
    public int coinCount, hintCount;
    public Text coinText, hintText;
    public Text rewardTop;
    public GameObject rewardMonthObj;

    [Header("Statistic")]
    [HideInInspector]
    public int inMove, inPawn, inBishop, inKnight, inRock, inQueen, inChess, inBeChess;
    [HideInInspector]
    public int alWin, alLose, alDraw, alSurr, alPawn, alBishop, alKnight, alRock, alQueen;

    [Header("Lobby")]
    public Light sunLight;
    public Animator shopMess;
    public PlayerUI playerUI;

    void Awake()
    {
        if (Instance && Instance != this)
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        currentState = SceneState.InMenu;

        audioBack = ConvertBool(PlayerPrefs.GetString("AUDIO_BG", "1"));
        audioAc = ConvertBool(PlayerPrefs.GetString("AUDIO_AC", "1"));
        reduceEf = ConvertBool(PlayerPrefs.GetString("REDUCE_EF", "0"));
        guideMove = ConvertBool(PlayerPrefs.GetString("GUIDE_MOVE", "1"));
        map2D = ConvertBool(PlayerPrefs.GetString("MAP_2D", "0"));
        autoSave = ConvertBool(PlayerPrefs.GetString("AUTO_SAVE", "1"));
        usingDpad = ConvertBool(PlayerPrefs.GetString("USING_DPAD", "0"));
        volumeBack = PlayerPrefs.GetFloat("VOLUME_BG", 1);
        volumeAc = PlayerPrefs.GetFloat("VOLUME_AC", 1);
        country = PlayerPrefs.GetString("Country", string.Empty);

        coinCount = ReadInt("COINCOUNT");
        hintCount = ReadInt("HINTCOUNT");
        alWin = ReadInt("Win");
        alLose = ReadInt("Lose");
        alDraw = ReadInt("Draw");
        alSurr = ReadInt("Surrender");
        alPawn = ReadInt("Pawn");
        alBishop = ReadInt("Bishop");
        alKnight = ReadInt("Knight");
        alRock = ReadInt("Rock");
        alQueen = ReadInt("Queen");
    }

    IEnumerator Start()
    {
        if (AudioController.Instance)
        {
            AudioController.Instance.UpdateData();
        }
        GetCoins(0);
        GetHint(0);
        yield return StartCoroutine(Connector.Instance.CheckCountry());
        if (playerUI)
        {
            // The player is the owner (server side) of the card and of an offline match.
            SelectPlayerController.Instance.strSeverAvatar = SelectPlayerController.Instance.strMyAvatar;
            playerUI.CreateData();
        }
    }

    int ReadInt(string key)
    {
        int value = 0;
        int.TryParse(ReadString(key), out value);
        return value;
    }

    #region Setting
    public void SaveSetting()
    {
        PlayerPrefs.SetString("AUDIO_BG", BoolConvert(audioBack));
        PlayerPrefs.SetString("AUDIO_AC", BoolConvert(audioAc));
        PlayerPrefs.SetString("REDUCE_EF", BoolConvert(reduceEf));
        PlayerPrefs.SetString("GUIDE_MOVE", BoolConvert(guideMove));
        PlayerPrefs.SetString("MAP_2D", BoolConvert(map2D));
        PlayerPrefs.SetString("AUTO_SAVE", BoolConvert(autoSave));
        PlayerPrefs.SetString("USING_DPAD", BoolConvert(usingDpad));
        PlayerPrefs.SetFloat("VOLUME_BG", volumeBack);
        PlayerPrefs.SetFloat("VOLUME_AC", volumeAc);
        PlayerPrefs.Save();
    }
    #endregion

    #region Coin, hint and statistic
    /// <summary>
    /// Adds coins (negative to pay), saves and shows them. isShow also refreshes the match's
    /// coin count.
    /// </summary>
    public void GetCoins(int coin, bool isShow = true)
    {
        coinCount += coin;
        SaveString("COINCOUNT", coinCount.ToString());
        if (coinText)
        {
            coinText.text = coinCount.ToString();
        }
        if (GameManager.Instance && (isShow || coin != 0))
        {
            GameManager.Instance.countCount.text = coinCount.ToString();
        }
    }

    public void GetHint(int hint)
    {
        hintCount += hint;
        SaveString("HINTCOUNT", hintCount.ToString());
        if (hintText)
        {
            hintText.text = hintCount.ToString();
        }
    }

    /// <summary>
    /// Saves the lifetime statistics under the keys that the login syncs.
    /// </summary>
    public void SaveData()
    {
        SaveString("Win", alWin.ToString());
        SaveString("Lose", alLose.ToString());
        SaveString("Draw", alDraw.ToString());
        SaveString("Surrender", alSurr.ToString());
        SaveString("Pawn", alPawn.ToString());
        SaveString("Bishop", alBishop.ToString());
        SaveString("Knight", alKnight.ToString());
        SaveString("Rock", alRock.ToString());
        SaveString("Queen", alQueen.ToString());
        SaveString("COINCOUNT", coinCount.ToString());
        SaveString("HINTCOUNT", hintCount.ToString());
    }
    #endregion

    #region Mode, level and clock
    public void ChangeTypeGame(int type)
    {
        typeGame = (TypePlay)type;
    }

    public void ChangeColor(int color)
    {
        SelectPlayerController.Instance.colorSelected = color;
    }

    public void ChangeLevel(string level)
    {
        lvOnline = level;
    }

    /// <summary>
    /// Minutes for the whole game; 0 or less keeps the per turn clock.
    /// </summary>
    public void ChangeTime(float minutes)
    {
        inTime = minutes > 0 ? minutes * 60 : -1;
    }

    /// <summary>
    /// Opens the match in the chosen mode; the match statistics start from zero. Online, the match
    /// opens once PhotonManager has found an opponent or given up waiting.
    /// </summary>
    public void CreateGame(int avata, int piece, int color)
    {
        inMove = inPawn = inBishop = inKnight = inRock = inQueen = inChess = inBeChess = 0;
        currentState = SceneState.Intro;
        AudioController.Instance.AudioClick();
        if (typeGame == TypePlay.Online || typeGame == TypePlay.FakeOnline)
        {
            PhotonManager.Instance.FindMatch();
            return;
        }
        Fade.Instance.ChangeScene("GameScene");
    }

    /// <summary>
    /// The sparepart data of one player, field by field as TypeSparepart lays it out.
    /// </summary>
    public string[] CreateDataSparepart(bool isComputer, int side, bool isRandom = true)
    {
        var spc = SelectPlayerController.Instance;
        var data = new string[14];
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = string.Empty;
        }
        data[(int)TypeSparepart.Side] = side.ToString();
        data[(int)TypeSparepart.Avata] = isRandom ? Random.Range(0, spc.playerAvata.Count).ToString() : spc.avataSelected.ToString();
        data[(int)TypeSparepart.Flag] = isRandom ? string.Empty : country;
        data[(int)TypeSparepart.UserName] = isRandom ? spc.nameAI[Random.Range(0, spc.nameAI.Count)] : spc.nameUser;
        data[6] = isComputer ? "COMPUTER" : LoginController.Instance.strUser;
        var set = spc.SidePiece[side].PieceSet;
        var pieces = new Transform[] { set.King, set.Queen, set.Rook, set.Knight, set.Bishop, set.Pawn };
        for (int i = 0; i < pieces.Length; i++)
        {
            var name = pieces[i].GetComponent<SparepartController>().Name;
            data[8 + i] = ReadString(name) + "=" + ReadString("Skill" + name);
        }
        return data;
    }
    #endregion

    #region Equipment
    /// <summary>
    /// An army card chosen; SelectPlayerController then opens its shop.
    /// </summary>
    public void EquippedPiece()
    {
        AudioController.Instance.AudioClick();
    }

    /// <summary>
    /// A shop row pressed, on the piece the shop shows: an owned part is put on, or taken off
    /// (scrapped) when in use; one not owned is tried on, to be bought with the row's Buy.
    /// </summary>
    public void EquippedBuy(int i, int j, bool owned, int p)
    {
        var spc = SelectPlayerController.Instance.parent3DShop.GetChild(0).GetComponent<SparepartController>();
        if (!owned)
        {
            spc.TrySparepart(i, j);
        }
        else if (spc.pieceSparepart[i].SparepartItem[j].Using)
        {
            spc.ScrapSparepart(i, j);
        }
        else
        {
            spc.UseSparepart(i, j);
        }
        AudioController.Instance.AudioClick();
    }
    #endregion

    #region Storage
    /// <summary>
    /// Each change of local data is also uploaded to the logged-in account (LoginController.AutoSync).
    /// </summary>
    public static void SaveString(string key, string value)
    {
        LoginController.SaveString(key, value);
        if (LoginController.Instance)
        {
            LoginController.Instance.AutoSync();
        }
    }

    public static string ReadString(string key)
    {
        return LoginController.ReadString(key);
    }

    public static string BoolConvert(bool value)
    {
        return value ? "1" : "0";
    }

    public static bool ConvertBool(string value)
    {
        return value == "1";
    }

    public static Sprite SpriteFromString(string base64, float scale = 1f)
    {
        return LoginController.SpriteFromString(base64, scale);
    }
    #endregion
}
