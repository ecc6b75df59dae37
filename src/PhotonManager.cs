using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The rooms of online matches, kept across scenes: matchmaking by level ("e"), the players'
/// data, the moves, the end of a match. A waiting room has "s" = "w", a watchable one "s" = "s".
/// </summary>
public class PhotonManager : MonoBehaviour
{
    public static PhotonManager Instance;
    [HideInInspector]
    public RoomInfo[] roomInfo = new RoomInfo[0];
    [HideInInspector]
    public List<HisMove> hisMove;
    [HideInInspector]
    public bool playing;                    //A match with an opponent is on
    public float waitOpponent = 10;         //Seconds to wait for an opponent
    bool finding;                           //Waiting for an opponent
    int opponent = -1;                      //The opponent's player ID
    RoomViewerController listed;            //The watch list last filled
    readonly Queue<int[]> moves = new Queue<int[]>();   //Moves to show: from, to, promotion
    Piece moving;                           //The piece of the move shown

    public PhotonView view { get; private set; }

    public static bool IsConnected
    {
        get { return PhotonNetwork.connected; }
    }

    void Awake()
    {
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        view = gameObject.AddComponent<PhotonView>();
    }

    void Start()
    {
        PhotonNetwork.ConnectUsingSettings("1.0");
    }

    /// <summary>
    /// The lobby's watch list is filled when it opens and after each change of the rooms.
    /// </summary>
    void Update()
    {
        var rooms = RoomViewerController.Instance;
        if (rooms && rooms != listed && MenuController.Instance.currentState == SceneState.InMenu)
        {
            listed = rooms;
            rooms.RequestRoomList();
        }
        // The room's moves are shown one after another once the board is built.
        var manager = GameManager.Instance;
        if (manager && manager.wasInitialization && moves.Count > 0 && !(moving && moving.currentState != PieceState.Idle))
        {
            var move = moves.Dequeue();
            moving = manager.PieceObj[move[0]] ? manager.PieceObj[move[0]].GetComponent<Piece>() : null;
            manager.PromoteTo = (PromotePiece)move[2];
            manager.ClientMovePiece(move[0], move[1]);
        }
    }

    void OnReceivedRoomListUpdate()
    {
        roomInfo = PhotonNetwork.GetRoomList();
        listed = null;
    }

    /// <summary>
    /// Online CreateGame: joins a waiting room of the level or opens one; with no opponent after
    /// waitOpponent seconds the computer plays, disguised.
    /// </summary>
    public void FindMatch()
    {
        StopAllCoroutines();
        finding = true;
        moves.Clear();
        var menu = MenuController.Instance;
        var spc = SelectPlayerController.Instance;
        menu.typeGame = TypePlay.Online;
        menu.owedSparepart = menu.CreateDataSparepart(false, spc.sideSelected, false);
        spc.strSeverAvatar = spc.strMyAvatar;
        PhotonNetwork.JoinRandomRoom(new Hashtable { { "e", menu.lvOnline }, { "s", "w" } }, 0);
        StartCoroutine(WaitOpponent());
    }

    void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        // The start position ("f") is kept for viewers.
        var props = new Hashtable { { "e", MenuController.Instance.lvOnline }, { "s", "w" }, { "f", FEN.Default } };
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 5, CustomRoomProperties = props }, null);
    }

    IEnumerator WaitOpponent()
    {
        yield return new WaitForSeconds(waitOpponent);
        finding = false;
        PhotonNetwork.LeaveRoom();
        var menu = MenuController.Instance;
        menu.typeGame = TypePlay.FakeOnline;
        menu.enemySparepart = menu.CreateDataSparepart(true, Random.Range(0, SelectPlayerController.Instance.SidePiece.Count));
        Fade.Instance.ChangeScene("GameScene");
    }

    /// <summary>
    /// A viewer opens the match at once, the room's buffered data and moves coming before the
    /// scene. A player who joins sends its data; the master does when the other comes.
    /// </summary>
    void OnJoinedRoom()
    {
        if (MenuController.Instance.typeGame == TypePlay.Viewer)
        {
            MenuController.Instance.currentFEN = PhotonNetwork.room.CustomProperties["f"].ToString();
            Fade.Instance.ChangeScene("GameScene");
        }
        else if (!PhotonNetwork.isMasterClient)
        {
            SendSparepart();
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (finding && PhotonNetwork.isMasterClient)
        {
            SendSparepart();
        }
    }

    void SendSparepart()
    {
        view.RPC("RpcSparepart", PhotonTargets.OthersBuffered, MenuController.Instance.owedSparepart, SelectPlayerController.Instance.strMyAvatar, PhotonNetwork.player.ID, PhotonNetwork.isMasterClient);
    }

    /// <summary>
    /// The other player's data opens the match. A viewer takes the master's (white) as near side.
    /// </summary>
    [PunRPC]
    void RpcSparepart(string[] data, string avatar, int sender, bool master)
    {
        var menu = MenuController.Instance;
        var spc = SelectPlayerController.Instance;
        if (menu.typeGame == TypePlay.Viewer)
        {
            if (master)
            {
                menu.owedSparepart = data;
                spc.strSeverAvatar = avatar;
            }
            else
            {
                menu.enemySparepart = data;
                spc.strClientAvatar = avatar;
            }
            return;
        }
        if (!finding)
        {
            return;
        }
        StopAllCoroutines();
        finding = false;
        playing = true;
        opponent = sender;
        menu.enemySparepart = data;
        spc.strClientAvatar = avatar;
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.room.SetCustomProperties(new Hashtable { { "s", "s" } });
        }
        Fade.Instance.ChangeScene("GameScene");
    }

    /// <summary>
    /// A viewer replays the moves made before its board was built (hisMove).
    /// </summary>
    [PunRPC]
    void RpcMove(int from, int to, int promote)
    {
        var manager = GameManager.Instance;
        if (MenuController.Instance.typeGame == TypePlay.Viewer && !(manager && manager.wasUpdateHis))
        {
            hisMove.Add(new HisMove { from = from, to = to });
            return;
        }
        moves.Enqueue(new[] { from, to, promote });
    }

    /// <summary>
    /// The opponent leaving during the match counts as its surrender.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (playing && player.ID == opponent)
        {
            playing = false;
            GameManager.Instance.CallOverGame(4);
        }
    }

    public void JoinRoom(string roomName)
    {
        hisMove = new List<HisMove>();
        moves.Clear();
        PhotonNetwork.JoinRoom(roomName);
    }

    /// <summary>
    /// The board ended the match on this side, the side to move; the other side is told.
    /// </summary>
    public void GameOver()
    {
        if (playing)
        {
            playing = false;
            view.RPC("RpcGameOver", PhotonTargets.Others);
        }
    }

    public void DisconnectHost()
    {
        playing = false;
        PhotonNetwork.LeaveRoom();
    }

    public void Surrender()
    {
        view.RPC("RpcSurrender", PhotonTargets.Others);
    }

    public void AskOfferDraw()
    {
        view.RPC("RpcAskDraw", PhotonTargets.Others);
    }

    public void RequireOfferDraw(bool accept)
    {
        view.RPC("RpcReplyDraw", PhotonTargets.Others, accept);
    }
}

/// <summary>
/// One move played in a room, replayed for a viewer.
/// </summary>
public class HisMove
{
    public int from;
    public int to;
}
