using UnityEngine;

/// <summary>
/// The player's input against the computer or for two players on one device, who take the side
/// to play in turn.
/// </summary>
public class PlayerOfflineChessController : MonoBehaviour
{
    public static PlayerOfflineChessController Instance;
    int pendingCell = -1;       //Cell of a promotion waiting for the dialog

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Sets the player's side, builds the board and starts the first turn; the computer moves
    /// first when it is to play.
    /// </summary>
    void Start()
    {
        var manager = GameManager.Instance;
        // Colour 0, the first pick, is white.
        manager.mySide = SelectPlayerController.Instance.colorSelected == 0 || MenuController.Instance.typeGame == TypePlay.Two ? FEN.WHITE : FEN.BLACK;
        manager.Initialization();
        if (MenuController.Instance.typeGame == TypePlay.Two)
        {
            manager.mySide = manager.SideToPlay();
        }
        manager.turnAI = manager.SideToPlay() != manager.mySide;
        manager.ChangeTurn();
    }

    /// <summary>
    /// Reads the touched cell (the pointer's cell, or the d-pad's) and plays it.
    /// </summary>
    public void CheckUserInput()
    {
        var manager = GameManager.Instance;
        if (!manager.allowControl)
        {
            return;
        }
        int cell = manager.currentCellSelected;
        if (!MenuController.Instance.usingDpad)
        {
            RaycastHit hit;
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100, manager.CellLayerMask))
            {
                return;
            }
            cell = hit.transform.GetComponent<CellController>().index;
        }
        int piece = manager.DragingFrom != -1 ? manager.GetPieceAt(manager.DragingFrom) : FEN.EMPTY;
        if ((piece == FEN.WHITE_PAWN && cell >= 56 || piece == FEN.BLACK_PAWN && cell < 8) && manager.Move(cell))
        {
            pendingCell = cell;
            manager.CallDialogPromotion();
            return;
        }
        Play(cell);
    }

    /// <summary>
    /// Plays the move waiting for the promotion dialog.
    /// </summary>
    public void ReCallMoveChess()
    {
        Play(pendingCell);
        pendingCell = -1;
    }

    void Play(int cell)
    {
        var manager = GameManager.Instance;
        int side = manager.SideToPlay();
        manager.ActionMove(cell, true);
        if (MenuController.Instance.typeGame == TypePlay.Two && manager.SideToPlay() != side)
        {
            manager.mySide = manager.SideToPlay();
        }
    }
}
