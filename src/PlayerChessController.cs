using UnityEngine;

/// <summary>
/// An online match, or the disguised one against the computer: the input of a match on one
/// device (CheckUserInput, the promotion dialog), the moves and chat sent, the RPCs received.
/// </summary>
public class PlayerChessController : PlayerOfflineChessController
{
    public static new PlayerChessController Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Online the room's master plays white, disguised a random side.
    /// </summary>
    void Start()
    {
        var manager = GameManager.Instance;
        bool white = MenuController.Instance.typeGame == TypePlay.Online ? PhotonNetwork.isMasterClient : Random.value < 0.5f;
        manager.mySide = white ? FEN.WHITE : FEN.BLACK;
        manager.Initialization();
        manager.turnAI = manager.SideToPlay() != manager.mySide;
        manager.ChangeTurn();
    }

    /// <summary>
    /// A move played here goes to the room with the piece a pawn becomes. Disguised, the
    /// computer's move comes here before the engine has it (control is off) and is played.
    /// </summary>
    public void MoveChess(int from, int to)
    {
        var manager = GameManager.Instance;
        if (MenuController.Instance.typeGame == TypePlay.FakeOnline)
        {
            if (!manager.allowControl)
            {
                manager.ClientMovePiece(from, to);
            }
            return;
        }
        PhotonManager.Instance.view.RPC("RpcMove", PhotonTargets.OthersBuffered, from, to, (int)manager.PromoteTo);
    }

    /// <summary>
    /// Online, this player's turn begins: checks, end of game and clock, as against the computer.
    /// </summary>
    public void ChangeTurn()
    {
        if (MenuController.Instance.typeGame == TypePlay.Online)
        {
            GameManager.Instance.OnTurnSwitched();
        }
    }

    public void ChangePromotionTo(int index)
    {
        GameManager.Instance.ChangePromotionTo(index);
        ReCallMoveChess();
    }

    /// <summary>
    /// ChatController puts a message on the near side when its flag equals isMasterClient, so the
    /// flag says whether the master wrote it (disguised, the player always).
    /// </summary>
    public void SendMess(bool isKey, string key = "", int numKey = -1)
    {
        bool master = PhotonNetwork.isMasterClient || MenuController.Instance.typeGame == TypePlay.FakeOnline;
        ChatController.Instance.AddChat(isKey, key, numKey, master);
        PhotonManager.Instance.view.RPC("RpcChat", PhotonTargets.Others, isKey, key, numKey, master);
    }

    [PunRPC]
    void RpcChat(bool isKey, string key, int numKey, bool master)
    {
        ChatController.Instance.AddChat(isKey, key, numKey, master);
        if (!GameManager.Instance.chatAni.GetCurrentAnimatorStateInfo(0).IsName("Open"))
        {
            GameManager.Instance.UpdateChatCounter(true);
        }
    }

    [PunRPC]
    void RpcAskDraw()
    {
        GameManager.Instance.CallAskOfferDraw();
    }

    [PunRPC]
    void RpcReplyDraw(bool accept)
    {
        GameManager.Instance.CallRequireOfferDraw(accept);
    }

    [PunRPC]
    void RpcSurrender()
    {
        GameManager.Instance.CallOverGame(4);
    }

    /// <summary>
    /// The other side saw the board end the match (mate or draw) after this side's move.
    /// </summary>
    [PunRPC]
    void RpcGameOver()
    {
        PhotonManager.Instance.playing = false;
        GameManager.Instance.GameOver(GameManager.Instance.GameState());
    }
}
