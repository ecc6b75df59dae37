/*
 * Two small structs, each pairing a move with either a hash or a score.
 */
using UnityEngine;
#region Using Statements
#endregion

#region PV Table
public struct PVEntry { 
    public int move; 
    public long hash; 
} 
#endregion

#region SM Table
public struct SMove
{
    public int move;
    public int score;
}
#endregion
