#region Using Statements
using UnityEngine;
#endregion

#region Public Enums
public enum PieceState
{
    None,
    Idle,
    Selected,
    TurnLeft,
    TurnRight,
    Move,
    Attack,
    ReturnIdle,
    Die,
    DieByPawn
}

public enum PieceType
{
    Pawn,
    Bishop,
    Knight,
    Rook,
    Queen,
    King
}

/// <summary>
/// PieceType.Queen is 4, but PromotePiece 4 is Knight, so casting between them mismatches pieces.
/// </summary>
public enum PromotePiece
{
    Queen = 7,
    Rook = 6,
    Bishop = 5,
    Knight = 4

}

public enum PieceFlip
{
    None,
    Random,
    Sequentially
}

public enum AttackType { 
    AttackThenMove,
    MoveThenAttack,
    MoveAndAttack
}
#endregion
