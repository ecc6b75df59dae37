/*
 * Implements chess rules and a computer player on a 64-cell array of piece codes, with an
 * incrementally kept Zobrist hash. InitChess loads a FEN string and GetFen writes one back.
 * TryToMove plays a legal move, TryCheckMove only tests one, and UndoMove takes back the last one.
 * Every played move goes through Make, which records an Undo entry and refuses moves that leave
 * the mover's king attacked; Unmake pops that entry. ComputerPlay runs an iterative-deepening
 * alpha-beta search with a capture-only quiescence search and a hash-keyed best-move table, then
 * hands the move to the subclass through OnComputerPlayed.
 */
#region Using Statements
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
#endregion

#region FEN
/// <summary>
/// Piece codes on the board: the low three bits are the type (pawn 1 .. king 6), bit 8 marks
/// black. WHITE and BLACK are side codes, so BLACK shares 0 with EMPTY.
/// </summary>
public static class FEN
{
    public const string Default = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
    public const int EMPTY = 0;
    public const int WHITE = 1;
    /// <summary>
    /// Side codes index king[], so the white king's cell is king[1].
    /// </summary>
    public const int BLACK = 0;
    public const int WHITE_PAWN = 1;
    public const int WHITE_KNIGHT = 2;
    public const int WHITE_BISHOP = 3;
    public const int WHITE_ROOK = 4;
    public const int WHITE_QUEEN = 5;
    public const int WHITE_KING = 6;
    /// <summary>
    /// Black codes are white ones plus 8; for example, BLACK_ROOK is 4 | 8 = 12.
    /// </summary>
    public const int BLACK_PAWN = 9;
    public const int BLACK_KNIGHT = 10;
    public const int BLACK_BISHOP = 11;
    public const int BLACK_ROOK = 12;
    public const int BLACK_QUEEN = 13;
    public const int BLACK_KING = 14;
}
#endregion

#region Squares
/// <summary>
/// Board cells in GameManager's order: A1 = 0 .. H8 = 63, row by row.
/// </summary>
public enum Squares
{
    A1, B1, C1, D1, E1, F1, G1, H1,
    A2, B2, C2, D2, E2, F2, G2, H2,
    A3, B3, C3, D3, E3, F3, G3, H3,
    A4, B4, C4, D4, E4, F4, G4, H4,
    A5, B5, C5, D5, E5, F5, G5, H5,
    A6, B6, C6, D6, E6, F6, G6, H6,
    A7, B7, C7, D7, E7, F7, G7, H7,
    A8, B8, C8, D8, E8, F8, G8, H8,
    /// <summary>
    /// None (64) is what IsInCheck returns when the king is not attacked.
    /// </summary>
    None
}
#endregion

#region Move
/// <summary>
/// A move packed in an int: bits 0-5 from, 6-11 to, 12-14 promotion type, then the flags.
/// </summary>
public static class Move
{
    /// <summary>
    /// Flag bits sit above the 15 packed bits. For example, e2-e4 packs as 12 + 28 × 64 + Double =
    /// 132876.
    /// </summary>
    public const int Castle = 1 << 15;
    public const int EnPassant = 1 << 16;
    public const int Double = 1 << 17;

    public static int GetFrom(int move)
    {
        return move & 63;
    }

    public static int GetTo(int move)
    {
        return (move >> 6) & 63;
    }

    /// <summary>
    /// The promotion uses piece types 2 to 5, knight to queen, and 0 means no promotion.
    /// </summary>
    public static int GetPromo(int move)
    {
        return (move >> 12) & 7;
    }
}
#endregion

/// <summary>
/// Chess rules and the computer player. GameManager supplies OnComputerPlayed, which receives
/// the move ComputerPlay found.
/// </summary>
public abstract class Engine : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// The piece a human promotion is made to. ComputerPlay also writes it for the engine's own
    /// promotions.
    /// </summary>
    public PromotePiece PromoteTo = PromotePiece.Queen;

    /// <summary>
    /// The deepest ply the move lists and search reach. moves has MaxPly + 1 lists, so Quiesce at
    /// ply MaxPly still has one.
    /// </summary>
    const int MaxPly = 64;
    /// <summary>
    /// Mate scores are -Mate + ply, and Infinite lies above any of them.
    /// </summary>
    const int Mate = 30000;
    const int Infinite = 32000;
    /// <summary>
    /// Centipawn values by piece type, from index 0 (empty) to 6 (king). The king's 0 keeps it out
    /// of the material sum.
    /// </summary>
    static readonly int[] Value = { 0, 100, 320, 330, 500, 900, 0 };
    /// <summary>
    /// File and rank step pairs: the first four pairs are orthogonal lines, the last four are
    /// diagonals.
    /// </summary>
    static readonly int[] Dirs = { 1, 0, -1, 0, 0, 1, 0, -1, 1, 1, 1, -1, -1, 1, -1, -1 };
    /// <summary>
    /// The eight knight jumps, as file and rank pairs.
    /// </summary>
    static readonly int[] Jumps = { 1, 2, 2, 1, -1, 2, -2, 1, 1, -2, 2, -1, -1, -2, -2, -1 };
    /// <summary>
    /// Keys for 15 codes times 64 cells, then 16 castling states, 65 en passant states (none plus
    /// each cell) and one side key.
    /// </summary>
    static readonly long[] Zobrist = new long[15 * 64 + 16 + 65 + 1];
    const int ZCastle = 15 * 64, ZEp = ZCastle + 16, ZSide = ZEp + 65;

    /// <summary>
    /// Undo record of one played move.
    /// </summary>
    struct Undo
    {
        /// <summary>
        /// The state Make overwrites and Unmake restores: the captured code, castling rights, en
        /// passant cell, half-move clock and the whole hash.
        /// </summary>
        public int move, captured, castle, ep, half;
        public long hash;
    }

    int[] board = new int[64];
    /// <summary>
    /// The cell of each side's king, indexed by side code and updated by Put.
    /// </summary>
    int[] king = new int[2];
    /// <summary>
    /// ep is -1 when no en passant capture is possible. half counts plies since the last pawn move
    /// or capture, and full is the move number.
    /// </summary>
    int side, castle, ep = -1, half, full = 1;
    long hash;
    /// <summary>
    /// One entry per played move, including moves made during search. Repetition checks read the
    /// hashes stored here.
    /// </summary>
    List<Undo> history = new List<Undo>();
    /// <summary>
    /// One move list per ply, so a nested search does not overwrite its caller's list.
    /// </summary>
    SMove[][] moves = new SMove[MaxPly + 1][];
    /// <summary>
    /// 65536 slots, each holding a best move and the hash of the position it belongs to.
    /// </summary>
    PVTable pvTable = new PVTable { data = new PVEntry[1 << 16], numEntries = 1 << 16 };
    Stopwatch clock = new Stopwatch();
    /// <summary>
    /// timeLimit is in milliseconds, and rootBest is the move Think returns.
    /// </summary>
    int nodes, rootBest, timeLimit = 4000;
    bool stop;
    #endregion

    static Engine()
    {
        // The fixed seed makes the keys, and so every hash, the same on each run. Keys start at
        // index 64, which leaves the empty code's 64 keys at zero, so empty cells add nothing to
        // the hash.
        var random = new System.Random(2024);
        for (int i = 64; i < Zobrist.Length; i++)
        {
            Zobrist[i] = random.NextInt64();
        }
        // With these two keys zero, no en passant cell and no castling rights leave the hash
        // unchanged.
        Zobrist[ZEp] = 0; // no en passant square
        Zobrist[ZCastle] = 0; // no castling rights
    }

    #region Public API
    public void InitChess(string fen)
    {
        // Fields after the placement are optional: side defaults to white, rights and en passant
        // to none, and the clocks to 0 and 1.
        var parts = fen.Trim().Split(' ');
        // The board and hash are reset before Put, so each piece adds just its own key.
        board = new int[64];
        hash = 0;
        // Placement runs rightwards from A8 (56). After a full rank sq is 64, and '/' takes it
        // back 16 to A7 (48); digits skip empty cells.
        int sq = (int)Squares.A8;
        foreach (var c in parts[0])
        {
            if (c == '/')
            {
                sq -= 16;
            }
            else if (char.IsDigit(c))
            {
                sq += c - '0';
            }
            else
            {
                // Letter case gives the colour: 'n' gives type 2, stored as 2 | 8 = 10.
                int type = "pnbrqk".IndexOf(char.ToLower(c)) + 1;
                Put(sq++, char.IsUpper(c) ? type : type | 8);
            }
        }
        side = parts.Length > 1 && parts[1] == "b" ? FEN.BLACK : FEN.WHITE;
        castle = 0;
        if (parts.Length > 2)
        {
            foreach (var c in parts[2])
            {
                // Rights are bits K = 1, Q = 2, k = 4, q = 8, so "KQkq" gives 15.
                castle |= c == 'K' ? 1 : c == 'Q' ? 2 : c == 'k' ? 4 : c == 'q' ? 8 : 0;
            }
        }
        // "e3" gives file 4 plus rank 2 times 8, which is cell 20.
        ep = parts.Length > 3 && parts[3] != "-" ? (parts[3][0] - 'a') + (parts[3][1] - '1') * 8 : -1;
        half = parts.Length > 4 ? int.Parse(parts[4]) : 0;
        full = parts.Length > 5 ? int.Parse(parts[5]) : 1;
        // These keys are combined the same way Make combines them, so a position reached by play
        // hashes like the same one loaded from FEN.
        hash ^= Zobrist[ZCastle + castle] ^ Zobrist[ZEp + ep + 1] ^ (side == FEN.WHITE ? Zobrist[ZSide] : 0);
        // History and the best-move table start empty for the new position.
        history.Clear();
        System.Array.Clear(pvTable.data, 0, pvTable.numEntries);
    }

    public string GetFen()
    {
        var sb = new StringBuilder();
        // Ranks are written from 8 down and files from a to h, with each run of empty cells
        // written as one digit.
        for (int r = 7; r >= 0; r--)
        {
            int empty = 0;
            for (int f = 0; f < 8; f++)
            {
                int p = board[r * 8 + f];
                if (p == FEN.EMPTY)
                {
                    empty++;
                    continue;
                }
                if (empty > 0)
                {
                    sb.Append(empty);
                }
                empty = 0;
                // " pnbrqk" maps type 1 to 'p' through 6 to 'k', and white pieces are written in
                // upper case.
                char c = " pnbrqk"[p & 7];
                sb.Append((p & 8) == 0 ? char.ToUpper(c) : c);
            }
            if (empty > 0)
            {
                sb.Append(empty);
            }
            if (r > 0)
            {
                sb.Append('/');
            }
        }
        sb.Append(side == FEN.WHITE ? " w " : " b ");
        sb.Append(castle == 0 ? "-" : ((castle & 1) != 0 ? "K" : "") + ((castle & 2) != 0 ? "Q" : "") +
            ((castle & 4) != 0 ? "k" : "") + ((castle & 8) != 0 ? "q" : ""));
        // An ep of 20 is written as " e3".
        sb.Append(ep < 0 ? " -" : " " + (char)('a' + (ep & 7)) + (char)('1' + (ep >> 3)));
        sb.Append(" " + half + " " + full);
        return sb.ToString();
    }

    public int GetPieceAt(int cell)
    {
        return board[cell];
    }

    public int CheckColor(int piece)
    {
        // An empty cell (0) also reads as white.
        return (piece & 8) == 0 ? FEN.WHITE : FEN.BLACK;
    }

    public int SideToPlay()
    {
        return side;
    }

    /// <summary>
    /// Tests a move of the side to play; a promotion is tested as one to PromoteTo.
    /// </summary>
    public bool TryCheckMove(int from, int to)
    {
        // FindMove has already played a found move, so it is taken straight back; the board ends
        // unchanged either way.
        int m = FindMove(from, to);
        if (m == 0)
        {
            return false;
        }
        Unmake();
        return true;
    }

    public bool TryToMove(int from, int to)
    {
        // Unlike TryCheckMove, a found legal move stays played.
        return FindMove(from, to) != 0;
    }

    public void UndoMove()
    {
        if (history.Count > 0)
        {
            Unmake();
        }
    }

    public Squares IsInCheck()
    {
        // Returns the side to play's king cell when the other side attacks it.
        return Attacked(king[side], side ^ 1) ? (Squares)king[side] : Squares.None;
    }

    /// <summary>
    /// XMate means side X is mated. Repetition is the same position for the third time.
    /// </summary>
    public BoardState GameState()
    {
        // With no legal move, the result is stalemate without check; otherwise the side to play is
        // mated.
        if (!HasLegalMove())
        {
            if (IsInCheck() == Squares.None)
            {
                return BoardState.StaleMate;
            }
            return side == FEN.WHITE ? BoardState.WhiteMate : BoardState.BlackMate;
        }
        // The current position counts once, and each history entry whose before-move hash matches
        // adds one. Two earlier matches therefore make a threefold repetition.
        int seen = 1;
        foreach (var u in history)
        {
            if (u.hash == hash)
            {
                seen++;
            }
        }
        return seen >= 3 ? BoardState.Repetition : BoardState.InProgress;
    }

    public int Hint()
    {
        return Think();
    }

    /// <summary>
    /// Finds a move for the side to play and hands it to GameManager, which plays it. A
    /// promotion is handed over through PromoteTo.
    /// </summary>
    public void ComputerPlay()
    {
        int m = Think();
        if (Move.GetPromo(m) != 0)
        {
            // Engine promotion types 2 to 5 become PromotePiece values 4 to 7, so FindMove, which
            // subtracts 2, selects the same promotion.
            PromoteTo = (PromotePiece)(Move.GetPromo(m) + 2);
        }
        OnComputerPlayed(Move.GetFrom(m), Move.GetTo(m));
    }

    public abstract void OnComputerPlayed(int from, int to);
    #endregion

    #region Board
    /// <summary>
    /// Changes one cell, keeping the hash and the king squares in step.
    /// </summary>
    void Put(int sq, int p)
    {
        // The XOR removes the old code's key and adds the new one. Empty cells have zero keys, so
        // only pieces count.
        hash ^= Zobrist[board[sq] * 64 + sq] ^ Zobrist[p * 64 + sq];
        board[sq] = p;
        // Type 6 is a king, and king[] follows it on every Put, including those made by Unmake.
        if ((p & 7) == 6)
        {
            king[CheckColor(p)] = sq;
        }
    }

    /// <summary>
    /// The cell df files and dr ranks away, or -1 off the board.
    /// </summary>
    static int Step(int sq, int df, int dr)
    {
        int f = (sq & 7) + df, r = (sq >> 3) + dr;
        // A file or rank outside 0 to 7 sets bits above the low three. For example, one file right
        // of H1 (7) gives f = 8, so the result is -1.
        return ((f | r) & ~7) != 0 ? -1 : r * 8 + f;
    }

    bool Attacked(int sq, int by)
    {
        // color is the attacker's colour bit. White pawns attack a cell from the rank below it,
        // black pawns from the rank above.
        int color = by == FEN.WHITE ? 0 : 8;
        int t = Step(sq, 1, by == FEN.WHITE ? -1 : 1);
        int u = Step(sq, -1, by == FEN.WHITE ? -1 : 1);
        if ((t >= 0 && board[t] == (1 | color)) || (u >= 0 && board[u] == (1 | color)))
        {
            return true;
        }
        // Each of the eight pairs checks a knight jump, a king step and the sliding line in that
        // direction. A line stops at its first piece.
        for (int i = 0; i < 16; i += 2)
        {
            t = Step(sq, Jumps[i], Jumps[i + 1]);
            if (t >= 0 && board[t] == (2 | color))
            {
                return true;
            }
            t = Step(sq, Dirs[i], Dirs[i + 1]);
            if (t >= 0 && board[t] == (6 | color))
            {
                return true;
            }
            // Orthogonal lines (i < 8) look for rooks and diagonals for bishops, while queens
            // (type 5) count on both.
            int slider = i < 8 ? 4 : 3;
            for (t = Step(sq, Dirs[i], Dirs[i + 1]); t >= 0; t = Step(t, Dirs[i], Dirs[i + 1]))
            {
                int p = board[t];
                if (p != FEN.EMPTY)
                {
                    if (p == (slider | color) || p == (5 | color))
                    {
                        return true;
                    }
                    break;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Plays a pseudo-legal move; false (and nothing changed) when it leaves the king in check.
    /// </summary>
    bool Make(int m)
    {
        int from = Move.GetFrom(m), to = Move.GetTo(m), p = board[from];
        // The Undo keeps the pre-move hash, so Unmake restores it directly instead of reversing
        // each key.
        var u = new Undo { move = m, captured = board[to], castle = castle, ep = ep, half = half };
        u.hash = hash;
        // Removes the old rights, en passant and side keys. The new rights and en passant keys are
        // added back once they are updated below.
        hash ^= Zobrist[ZCastle + castle] ^ Zobrist[ZEp + ep + 1] ^ Zobrist[ZSide];
        if ((m & Move.EnPassant) != 0)
        {
            // The captured pawn stands behind the target cell. For white capturing onto d6 (43),
            // it is on d5 (35).
            int cap = to + (side == FEN.WHITE ? -8 : 8);
            u.captured = board[cap];
            Put(cap, FEN.EMPTY);
        }
        // A promotion stores the chosen type with the pawn's colour bit.
        Put(to, Move.GetPromo(m) != 0 ? Move.GetPromo(m) | (p & 8) : p);
        Put(from, FEN.EMPTY);
        if ((m & Move.Castle) != 0)
        {
            // Kingside, E1 to G1 moves the rook from H1 (7) to F1 (5). Queenside, E1 to C1 moves
            // it from A1 (0) to D1 (3).
            int rf = to > from ? from + 3 : from - 4, rt = to > from ? from + 1 : from - 1;
            Put(rt, board[rf]);
            Put(rf, FEN.EMPTY);
        }
        // A move from or to a king's or rook's home cell clears the rights tied to it, so
        // capturing a rook at home removes that right too.
        castle &= CastleMask(from) & CastleMask(to);
        // A double push leaves the skipped cell as the en passant target; e2-e4 (12 to 28) gives
        // 20.
        ep = (m & Move.Double) != 0 ? (from + to) / 2 : -1;
        half = (p & 7) == 1 || u.captured != FEN.EMPTY ? 0 : half + 1;
        // The move number grows after each black move.
        full += side == FEN.BLACK ? 1 : 0;
        side ^= 1;
        hash ^= Zobrist[ZCastle + castle] ^ Zobrist[ZEp + ep + 1];
        history.Add(u);
        // After the flip, side ^ 1 is the mover. If the mover's king stands attacked, the move is
        // taken back.
        if (Attacked(king[side ^ 1], side))
        {
            Unmake();
            return false;
        }
        return true;
    }

    void Unmake()
    {
        var u = history[history.Count - 1];
        history.RemoveAt(history.Count - 1);
        // The side flips back first, so the full-move and en passant steps below use the mover.
        side ^= 1;
        full -= side == FEN.BLACK ? 1 : 0;
        int m = u.move, from = Move.GetFrom(m), to = Move.GetTo(m);
        bool enPassant = (m & Move.EnPassant) != 0;
        // A promoted piece returns as a pawn of its colour.
        Put(from, Move.GetPromo(m) != 0 ? 1 | (board[to] & 8) : board[to]);
        Put(to, enPassant ? FEN.EMPTY : u.captured);
        if (enPassant)
        {
            Put(to + (side == FEN.WHITE ? -8 : 8), u.captured);
        }
        if ((m & Move.Castle) != 0)
        {
            int rf = to > from ? from + 3 : from - 4, rt = to > from ? from + 1 : from - 1;
            Put(rf, board[rt]);
            Put(rt, FEN.EMPTY);
        }
        castle = u.castle;
        ep = u.ep;
        half = u.half;
        // The Put calls above changed the hash along the way, and the saved value overrides it.
        hash = u.hash;
    }

    /// <summary>
    /// Castling rights kept when a move starts or ends on this cell.
    /// </summary>
    static int CastleMask(int sq)
    {
        // Clears K (1) for H1, Q (2) for A1 and both for E1; likewise k (4) for H8, q (8) for A8
        // and both for E8.
        return sq == (int)Squares.A1 ? ~2 : sq == (int)Squares.H1 ? ~1 : sq == (int)Squares.E1 ? ~3 :
            sq == (int)Squares.A8 ? ~8 : sq == (int)Squares.H8 ? ~4 : sq == (int)Squares.E8 ? ~12 : ~0;
    }
    #endregion

    #region Move Generation
    void Add(int ply, ref int n, int m, int score)
    {
        moves[ply][n].move = m;
        moves[ply][n++].score = score;
    }

    /// <summary>
    /// Pseudo-legal moves of the side to play into moves[ply]; captures and their
    /// MVV-LVA scores only when caps is set.
    /// </summary>
    int Generate(int ply, bool caps)
    {
        // Each ply's list is allocated once, with room for 256 moves, and reused.
        if (moves[ply] == null)
        {
            moves[ply] = new SMove[256];
        }
        // own is the mover's colour bit, and dr is its forward rank step.
        int n = 0, own = side == FEN.WHITE ? 0 : 8, dr = side == FEN.WHITE ? 1 : -1;
        for (int sq = 0; sq < 64; sq++)
        {
            int p = board[sq], t;
            if (p == FEN.EMPTY || (p & 8) != own)
            {
                continue;
            }
            int type = p & 7;
            if (type == 1)
            {
                int rank = sq >> 3;
                t = Step(sq, 0, dr);
                // Quiet pushes, including the double push, are left out when caps is set.
                if (!caps && board[t] == FEN.EMPTY)
                {
                    AddPawn(ply, ref n, sq | t << 6, 0);
                    int two = Step(t, 0, dr);
                    // The double push starts only from rank index 1 for white or 6 for black.
                    if (rank == (side == FEN.WHITE ? 1 : 6) && board[two] == FEN.EMPTY)
                    {
                        Add(ply, ref n, sq | two << 6 | Move.Double, 0);
                    }
                }
                for (int df = -1; df <= 1; df += 2)
                {
                    t = Step(sq, df, dr);
                    if (t < 0)
                    {
                        continue;
                    }
                    if (board[t] != FEN.EMPTY && (board[t] & 8) != own)
                    {
                        // The score is 1000 plus ten times the victim's type minus the attacker's
                        // type. A pawn taking a queen gets 1049; a queen taking a pawn gets 1005.
                        AddPawn(ply, ref n, sq | t << 6, 1000 + (board[t] & 7) * 10 - 1);
                    }
                    else if (t == ep)
                    {
                        // 1009 is the score of a pawn taking a pawn.
                        Add(ply, ref n, sq | t << 6 | Move.EnPassant, 1009);
                    }
                }
                continue;
            }
            int[] dirs = type == 2 ? Jumps : Dirs;
            // Bishops use the diagonal half of Dirs and rooks the orthogonal half. Queens and
            // kings use all eight directions, and knights all eight jumps.
            int first = type == 3 ? 8 : 0, last = type == 4 ? 8 : 16;
            for (int i = first; i < last; i += 2)
            {
                for (t = Step(sq, dirs[i], dirs[i + 1]); t >= 0; t = Step(t, dirs[i], dirs[i + 1]))
                {
                    if (board[t] == FEN.EMPTY)
                    {
                        if (!caps)
                        {
                            Add(ply, ref n, sq | t << 6, 0);
                        }
                    }
                    else
                    {
                        if ((board[t] & 8) != own)
                        {
                            Add(ply, ref n, sq | t << 6, 1000 + (board[t] & 7) * 10 - type);
                        }
                        break;
                    }
                    // Knights and kings stop after one step.
                    if (type == 2 || type == 6)
                    {
                        break;
                    }
                }
            }
            // Castling is generated only from the king's home cell and only in full generation.
            if (type == 6 && !caps && sq == (side == FEN.WHITE ? (int)Squares.E1 : (int)Squares.E8))
            {
                int rights = side == FEN.WHITE ? castle : castle >> 2;
                // The king's cell and the cell it passes must not be attacked. Make checks the
                // landing cell afterwards.
                if ((rights & 1) != 0 && board[sq + 1] == FEN.EMPTY && board[sq + 2] == FEN.EMPTY &&
                    !Attacked(sq, side ^ 1) && !Attacked(sq + 1, side ^ 1))
                {
                    Add(ply, ref n, sq | (sq + 2) << 6 | Move.Castle, 0);
                }
                // Queenside castling also needs the cell sq - 3 empty.
                if ((rights & 2) != 0 && board[sq - 1] == FEN.EMPTY && board[sq - 2] == FEN.EMPTY && board[sq - 3] == FEN.EMPTY &&
                    !Attacked(sq, side ^ 1) && !Attacked(sq - 1, side ^ 1))
                {
                    Add(ply, ref n, sq | (sq - 2) << 6 | Move.Castle, 0);
                }
            }
        }
        return n;
    }

    /// <summary>
    /// A pawn move, as four promotions when it reaches the last rank.
    /// </summary>
    void AddPawn(int ply, ref int n, int m, int score)
    {
        int rank = Move.GetTo(m) >> 3;
        if (rank != 0 && rank != 7)
        {
            Add(ply, ref n, m, score);
            return;
        }
        // Generates four promotions, from queen (5) down to knight (2). The queen's 900 bonus
        // orders it first.
        for (int promo = 5; promo >= 2; promo--)
        {
            Add(ply, ref n, m | promo << 12, score + (promo == 5 ? 900 : 0));
        }
    }

    /// <summary>
    /// Plays the legal move from-to (a promotion to PromoteTo) and returns it, or returns 0.
    /// </summary>
    int FindMove(int from, int to)
    {
        // PromoteTo minus 2 is the engine's promotion type, and other promotions with the same
        // from and to are skipped.
        int n = Generate(0, false), promo = (int)PromoteTo - 2;
        for (int i = 0; i < n; i++)
        {
            int m = moves[0][i].move;
            // The first match that Make accepts is played and returned. If Make refuses a move,
            // the board is unchanged and the loop goes on.
            if (Move.GetFrom(m) == from && Move.GetTo(m) == to &&
                (Move.GetPromo(m) == 0 || Move.GetPromo(m) == promo) && Make(m))
            {
                return m;
            }
        }
        return 0;
    }

    bool HasLegalMove()
    {
        // This uses ply 0's list, so it overwrites what was stored there.
        int n = Generate(0, false);
        for (int i = 0; i < n; i++)
        {
            if (Make(moves[0][i].move))
            {
                Unmake();
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Search
    /// <summary>
    /// Iterative deepening to the depth of the lobby level (Beginner 2, Experienced 4,
    /// Professional 5 plies, plus captures), within timeLimit ms. Returns the best move.
    /// </summary>
    int Think()
    {
        // Without a lobby MenuController, the Beginner depth is used.
        string level = MenuController.Instance != null ? MenuController.Instance.lvOnline : Constant.Beginner;
        int depth = level == Constant.Professional ? 5 : level == Constant.Experien ? 4 : 2;
        stop = false;
        nodes = 0;
        rootBest = 0;
        clock.Restart();
        // Each depth can update rootBest. The loop ends early once the time check in Search sets
        // stop.
        for (int d = 1; d <= depth && !stop; d++)
        {
            Search(d, -Infinite, Infinite, 0);
        }
        return rootBest;
    }

    int Search(int depth, int alpha, int beta, int ply)
    {
        // A repeated position inside the tree scores as a draw; the root position is exempt.
        if (ply > 0 && Repeated())
        {
            return 0;
        }
        bool inCheck = Attacked(king[side], side ^ 1);
        // A check extends the search by one ply, but only in the first half of MaxPly.
        if (inCheck && ply < MaxPly / 2)
        {
            depth++;
        }
        // At depth 0, or near the end of the move lists, only captures are searched.
        if (depth <= 0 || ply >= MaxPly - 1)
        {
            return Quiesce(alpha, beta, ply);
        }
        // The clock is read only every 1024 nodes.
        if ((++nodes & 1023) == 0 && clock.ElapsedMilliseconds > timeLimit)
        {
            stop = true;
        }
        // The move stored for this position gets score 100000, so PickNext tries it first.
        int n = Generate(ply, false), legal = 0, bestMove = 0, pv = ProbePV();
        for (int i = 0; i < n; i++)
        {
            if (moves[ply][i].move == pv)
            {
                moves[ply][i].score = 100000;
            }
        }
        for (int i = 0; i < n; i++)
        {
            int m = PickNext(ply, i, n);
            if (!Make(m))
            {
                continue;
            }
            legal++;
            int score = -Search(depth - 1, -beta, -alpha, ply + 1);
            Unmake();
            // A search cut by time returns 0 at every level. The move in progress then updates
            // neither alpha nor rootBest.
            if (stop)
            {
                return 0;
            }
            if (score > alpha)
            {
                alpha = score;
                bestMove = m;
                if (ply == 0)
                {
                    rootBest = m; // fully searched, so kept even if time runs out later
                }
                if (score >= beta)
                {
                    break;
                }
            }
        }
        if (legal == 0)
        {
            // Being mated at ply 1 scores -29999 and at ply 3 -29997, so the winning side prefers
            // the quicker mate. No legal move without check is stalemate, scored 0.
            return inCheck ? -Mate + ply : 0;
        }
        if (bestMove != 0)
        {
            // A best move is stored only when some move raised alpha.
            StorePV(bestMove);
        }
        return alpha;
    }

    /// <summary>
    /// Captures only, until the position is quiet.
    /// </summary>
    int Quiesce(int alpha, int beta, int ply)
    {
        nodes++;
        int stand = Evaluate();
        // Stand-pat: the side to play may decline to capture, so the static score is a lower
        // bound. At MaxPly the search stops here.
        if (stand >= beta || ply >= MaxPly)
        {
            return stand;
        }
        if (stand > alpha)
        {
            alpha = stand;
        }
        int n = Generate(ply, true);
        for (int i = 0; i < n; i++)
        {
            int m = PickNext(ply, i, n);
            if (!Make(m))
            {
                continue;
            }
            int score = -Quiesce(-beta, -alpha, ply + 1);
            Unmake();
            if (score > alpha)
            {
                alpha = score;
                if (score >= beta)
                {
                    break;
                }
            }
        }
        return alpha;
    }

    /// <summary>
    /// Swaps the best scored of the remaining moves to index i and returns it.
    /// </summary>
    int PickNext(int ply, int i, int n)
    {
        var list = moves[ply];
        int best = i;
        // One selection-sort step per call, so the list is ordered only as far as moves are tried.
        for (int j = i + 1; j < n; j++)
        {
            if (list[j].score > list[best].score)
            {
                best = j;
            }
        }
        var tmp = list[i];
        list[i] = list[best];
        list[best] = tmp;
        return list[i].move;
    }

    /// <summary>
    /// The position already occurred since the last capture or pawn move.
    /// </summary>
    bool Repeated()
    {
        // Steps back two plies at a time, to positions with the same side to play. It goes no
        // further than half plies back, because no earlier position can recur after a capture or
        // pawn move.
        for (int i = history.Count - 2; i >= 0 && i >= history.Count - half; i -= 2)
        {
            if (history[i].hash == hash)
            {
                return true;
            }
        }
        return false;
    }

    int ProbePV()
    {
        // The slot is the hash, read as unsigned, modulo 65536. The stored hash must match, or 0
        // (no move) is returned.
        var entry = pvTable.data[(int)((ulong)hash % (ulong)pvTable.numEntries)];
        return entry.hash == hash ? entry.move : 0;
    }

    void StorePV(int move)
    {
        // A store always replaces the slot's entry.
        int i = (int)((ulong)hash % (ulong)pvTable.numEntries);
        pvTable.data[i].move = move;
        pvTable.data[i].hash = hash;
    }

    /// <summary>
    /// Material plus simple placement: centralised knights, bishops and queens, advanced pawns,
    /// rooks on the seventh, a sheltered king until the endgame, then a central one. Side to play's view.
    /// </summary>
    int Evaluate()
    {
        int score = 0, pieces = 0;
        for (int sq = 0; sq < 64; sq++)
        {
            // Sums the non-pawn material of both sides. The start position gives 2 × 3200 = 6400,
            // and a sum under 1500 counts as the endgame.
            pieces += (board[sq] & 7) > 1 ? Value[board[sq] & 7] : 0;
        }
        bool endgame = pieces < 1500;
        for (int sq = 0; sq < 64; sq++)
        {
            int p = board[sq];
            if (p == FEN.EMPTY)
            {
                continue;
            }
            // rank counts from the piece's own side. centre is the distance to the nearest edge
            // file plus the nearest edge rank, 0 to 6; d4 gives 3 + 3 = 6.
            int color = CheckColor(p), f = sq & 7, rank = color == FEN.WHITE ? sq >> 3 : 7 - (sq >> 3);
            int centre = System.Math.Min(f, 7 - f) + System.Math.Min(sq >> 3, 7 - (sq >> 3));
            int v = Value[p & 7];
            switch (p & 7)
            {
                case 1:
                    // A white pawn on e4 (rank 3, centre file) adds 18 + 12 = 30.
                    v += rank * rank * 2 + (f == 3 || f == 4 ? rank * 4 : 0);
                    break;
                case 2:
                    // A knight on d4 gains 48, and one on its back rank loses 10.
                    v += centre * 8 - (rank == 0 ? 10 : 0);
                    break;
                case 3:
                    v += centre * 4 - (rank == 0 ? 10 : 0);
                    break;
                case 4:
                    v += rank == 6 ? 20 : 0;
                    break;
                case 5:
                    v += centre * 2;
                    break;
                case 6:
                    // In the middlegame a king on e1 gets 20 - 10 = 10, and each rank up costs 15.
                    // In the endgame it gains 10 per step of centre.
                    v += endgame ? centre * 10 : (rank == 0 ? 20 : -rank * 15) + (f == 3 || f == 4 ? -10 : 0);
                    break;
            }
            // Own pieces add and the opponent's subtract, so the score is from the side to play's
            // view, as the negamax search needs.
            score += color == side ? v : -v;
        }
        if (endgame && System.Math.Abs(score) > 200)
        {
            // The side ahead brings its king to the other one
            int a = king[0], b = king[1];
            // near is 14 minus the kings' file and rank distance. Kings two files and one rank
            // apart give 11, which moves the score 44 further in favour of the side ahead.
            int near = 14 - System.Math.Abs((a & 7) - (b & 7)) - System.Math.Abs((a >> 3) - (b >> 3));
            score += score > 0 ? near * 4 : -near * 4;
        }
        return score;
    }
    #endregion
}
