/*
 * Enum of game outcomes: still in progress, either side mated, stalemate or repetition.
 */
#region Using Statements
#endregion

#region Public Enums
public enum BoardState
{
    InProgress,
    BlackMate,
    WhiteMate,
    StaleMate,
    Repetition,
}
#endregion
