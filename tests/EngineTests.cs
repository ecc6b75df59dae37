/*
 * Tests the chess engine through its public move calls. TestEngine overrides OnComputerPlayed to
 * record the move the computer picks. Start loads a FEN and plays scripted moves, given as pairs
 * of cells, through TryToMove. Perft walks the move tree with TryCheckMove, TryToMove and UndoMove
 * and compares its leaf counts with known values. The remaining tests cover refused moves,
 * promotion choices, end states, FEN round trips, undo, and Hint and ComputerPlay finding a mate
 * in one.
 */
using Xunit;

namespace Tests
{
    /// <summary>
    /// The chess engine as GameManager uses it: cells A1 = 0 .. H8 = 63.
    /// </summary>
    public class EngineTests
    {
        // Engine with GameManager's hand-over replaced by a recorder
        class TestEngine : Engine
        {
            /// <summary>
            /// -1 until OnComputerPlayed reports a move.
            /// </summary>
            public int From = -1, To = -1;

            public override void OnComputerPlayed(int from, int to)
            {
                From = from;
                To = to;
            }
        }

        /// <summary>
        /// Kiwipete, a widely used perft test position with castling rights on both sides, pins and
        /// many captures.
        /// </summary>
        const string Kiwipete = "r3k2r/p1ppqpb1/bn2pnp1/3PN3/1p2P3/2N2Q1p/PPPBBPPP/R3K2R w KQkq - 0 1";
        /// <summary>
        /// Kept in the same order as the white and black piece arrays in PromotesToEachPiece, whose
        /// index i uses both.
        /// </summary>
        static readonly PromotePiece[] Promotions =
            { PromotePiece.Queen, PromotePiece.Rook, PromotePiece.Bishop, PromotePiece.Knight };

        /// <summary>
        /// Moves are flat from, to pairs. For example Start(FEN.Default, 12, 28) plays e2-e4,
        /// because e2 is 8 + 4 = 12 and e4 is 24 + 4 = 28.
        /// </summary>
        static TestEngine Start(string fen, params int[] moves)
        {
            var e = new TestEngine();
            e.InitChess(fen);
            return Play(e, moves);
        }

        static TestEngine Play(TestEngine e, params int[] moves)
        {
            for (int i = 0; i < moves.Length; i += 2)
            {
                // An odd-length moves array would read past the end on the last pair; asserting
                // each move makes a wrong script fail at that move.
                Assert.True(e.TryToMove(moves[i], moves[i + 1]));
            }
            return e;
        }

        // Counts leaf positions through TryCheckMove, TryToMove and UndoMove only
        static long Perft(Engine e, int depth)
        {
            // Each position reached at depth zero counts as one leaf.
            if (depth == 0)
            {
                return 1;
            }
            long n = 0;
            // Tries every from-to cell pair for the side to play; only pairs the engine accepts
            // are counted.
            for (int from = 0; from < 64; from++)
            {
                int p = e.GetPieceAt(from);
                if (p == FEN.EMPTY || e.CheckColor(p) != e.SideToPlay())
                {
                    continue;
                }
                for (int to = 0; to < 64; to++)
                {
                    // White promotes on cells 56..63 and black on 0..7; each of the four promotion
                    // pieces is then a separate leaf, as perft counts require. Other moves are
                    // tried once with Queen set.
                    bool promotion = (p == FEN.WHITE_PAWN && to >= 56) || (p == FEN.BLACK_PAWN && to < 8);
                    foreach (var piece in promotion ? Promotions : new[] { PromotePiece.Queen })
                    {
                        e.PromoteTo = piece;
                        // TryCheckMove rejects a move without playing it, and the && keeps
                        // TryToMove from being called on a refused move.
                        if (e.TryCheckMove(from, to) && e.TryToMove(from, to))
                        {
                            n += Perft(e, depth - 1);
                            // Restores the position so the loops go on from the same board. The
                            // GetFen check in PerftCountsMatch shows the whole tree was undone
                            // exactly.
                            e.UndoMove();
                        }
                    }
                }
            }
            return n;
        }

        /// <summary>
        /// Standard perft counts for these four positions at the given depths.
        /// </summary>
        [Theory]
        [InlineData(FEN.Default, 3, 8902)]
        [InlineData(Kiwipete, 2, 2039)]
        [InlineData("8/2p5/3p4/KP5r/1R3p1k/8/4P1P1/8 w - - 0 1", 3, 2812)]
        [InlineData("r3k2r/Pppp1ppp/1b3nbN/nP6/BBP1P3/q4N2/Pp1P2PP/R2Q1RK1 w kq - 0 1", 2, 264)]
        public void PerftCountsMatch(string fen, int depth, long expected)
        {
            var e = Start(fen);
            Assert.Equal(expected, Perft(e, depth));
            // Also checks that undo restored the castling rights, the en passant square and both
            // clocks.
            Assert.Equal(fen, e.GetFen());
        }

        [Fact]
        public void IllegalMovesAreRefused()
        {
            // The white bishop on e2 is pinned by the rook on e7. e2-f3 (12 to 21) is refused by
            // both calls, e1-d1 (4 to 3) is allowed, and the e7 rook (52) may not move because it
            // is white's turn.
            var pinned = Start("4k3/4r3/8/8/8/8/4B3/4K3 w - - 0 1");
            Assert.False(pinned.TryCheckMove(12, 21));
            Assert.False(pinned.TryToMove(12, 21));
            Assert.True(pinned.TryCheckMove(4, 3));
            Assert.False(pinned.TryCheckMove(52, 44)); // not the side to play

            // The rook on f2 covers f1, so castling e1-g1 is refused while e1-c1 is not.
            var castling = Start("r3k2r/8/8/8/8/8/5r2/R3K2R w KQkq - 0 1");
            Assert.False(castling.TryCheckMove(4, 6)); // through f1
            Assert.True(castling.TryCheckMove(4, 2));
            // The rook on e2 gives check, so castling is refused.
            var inCheck = Start("r3k2r/8/8/8/8/8/4r3/R3K2R w KQkq - 0 1");
            Assert.False(inCheck.TryCheckMove(4, 2));
            // h1-h2, Ke8-d8, h2-h1, Kd8-e8 put the pieces back, but the moved rook and king lose
            // their rights. Only Q is left, with 4 quiet half-moves and move number 3.
            var moved = Start("r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1", 7, 15, 60, 59, 15, 7, 59, 60);
            Assert.False(moved.TryCheckMove(4, 6));
            Assert.True(moved.TryCheckMove(4, 2));
            Assert.Equal("r3k2r/8/8/8/8/8/8/R3K2R w Q - 4 3", moved.GetFen());
        }

        [Fact]
        public void PromotesToEachPiece()
        {
            int[] white = { FEN.WHITE_QUEEN, FEN.WHITE_ROOK, FEN.WHITE_BISHOP, FEN.WHITE_KNIGHT };
            int[] black = { FEN.BLACK_QUEEN, FEN.BLACK_ROOK, FEN.BLACK_BISHOP, FEN.BLACK_KNIGHT };
            for (int i = 0; i < 4; i++)
            {
                // The a7 pawn (48) captures the knight on b8 (57) and promotes.
                var e = Start("1n5k/P7/8/8/8/8/8/K7 w - - 0 1");
                e.PromoteTo = Promotions[i];
                Assert.True(e.TryToMove(48, 57)); // a7xb8
                Assert.Equal(white[i], e.GetPieceAt(57));
                // The black pawn on a2 (8) promotes on a1 (0), and its old cell must be left
                // empty.
                var b = Start("7k/8/8/8/8/8/p7/2K5 b - - 0 1");
                b.PromoteTo = Promotions[i];
                Assert.True(b.TryToMove(8, 0));
                Assert.Equal(black[i], b.GetPieceAt(0));
                Assert.Equal(FEN.EMPTY, b.GetPieceAt(8));
            }
        }

        [Fact]
        public void EndsInMateStalemateAndRepetition()
        {
            // Fool's mate: f2-f3, e7-e5, g2-g4, Qd8-h4, with the white king on e1 in check.
            var fool = Start(FEN.Default, 13, 21, 52, 36, 14, 30, 59, 31);
            Assert.Equal(BoardState.WhiteMate, fool.GameState());
            Assert.Equal(Squares.E1, fool.IsInCheck());
            // The queen on b7, guarded by the king on b6, mates black on a8.
            var black = Start("k7/1Q6/1K6/8/8/8/8/8 b - - 0 1");
            Assert.Equal(BoardState.BlackMate, black.GameState());
            // Black to move has no legal move and is not in check.
            var stale = Start("k7/8/1Q6/8/8/8/8/7K b - - 0 1");
            Assert.Equal(BoardState.StaleMate, stale.GameState());
            Assert.Equal(Squares.None, stale.IsInCheck());

            // Knights out and back once gives the start position a second time, which is still in
            // progress. Repeating the cycle gives a third occurrence and Repetition.
            var knights = Start(FEN.Default, 6, 21, 62, 45, 21, 6, 45, 62);
            Assert.Equal(BoardState.InProgress, knights.GameState());
            Play(knights, 6, 21, 62, 45, 21, 6, 45, 62);
            Assert.Equal(BoardState.Repetition, knights.GameState());
        }

        /// <summary>
        /// The last two rows carry an en passant square and nonzero clocks (37 and 90), so reading
        /// and writing those fields is checked too.
        /// </summary>
        [Theory]
        [InlineData(FEN.Default)]
        [InlineData(Kiwipete)]
        [InlineData("rnbqkbnr/pp1ppppp/8/2pP4/8/8/PPP1PPPP/RNBQKBNR w Kq c6 0 3")]
        [InlineData("8/8/4k3/8/8/8/8/4K3 b - - 37 90")]
        public void FenOutEqualsFenIn(string fen)
        {
            Assert.Equal(fen, Start(fen).GetFen());
        }

        [Fact]
        public void UndoRestoresThePosition()
        {
            // After e2-e4 the en passant square e3 is written and black is to play.
            var e = Start(FEN.Default, 12, 28);
            Assert.Equal("rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR b KQkq e3 0 1", e.GetFen());
            // castling, en passant (d5xc6), a capture, a promotion to a knight
            e = Start(Kiwipete);
            var fens = new System.Collections.Generic.List<string>();
            // Pairs decode as e1-g1, c7-c5, d5xc6, e8-g8, c6xd7, b4-b3 and d7-d8. PromoteTo is set
            // on every move but only acts on the last one.
            int[] moves = { 4, 6, 50, 34, 35, 42, 60, 62, 42, 51, 25, 17, 51, 59 };
            for (int i = 0; i < moves.Length; i += 2)
            {
                fens.Add(e.GetFen());
                e.PromoteTo = PromotePiece.Knight;
                Assert.True(e.TryToMove(moves[i], moves[i + 1]));
            }
            Assert.Equal(FEN.WHITE_KNIGHT, e.GetPieceAt(59));
            // Undoes in reverse, comparing each position with the FEN saved just before that move.
            for (int i = fens.Count - 1; i >= 0; i--)
            {
                e.UndoMove();
                Assert.Equal(fens[i], e.GetFen());
            }
        }

        [Fact]
        public void HintAndComputerPlayTakeMateInOne()
        {
            var e = Start("k7/7Q/1K6/8/8/8/8/8 w - - 0 1");
            // Hint encodes a move that Move.GetFrom and Move.GetTo decode. The FEN check shows the
            // search leaves the position as it was.
            int hint = e.Hint();
            Assert.Equal("k7/7Q/1K6/8/8/8/8/8 w - - 0 1", e.GetFen());
            Assert.True(e.TryToMove(Move.GetFrom(hint), Move.GetTo(hint)));
            Assert.Equal(BoardState.BlackMate, e.GameState());

            var c = Start("8/8/8/8/8/1k6/7q/K7 b - - 0 1");
            // The move arrives only through OnComputerPlayed, into From and To.
            c.ComputerPlay();
            Assert.Equal(FEN.BLACK, c.SideToPlay()); // it plays nothing itself
            Assert.True(c.TryToMove(c.From, c.To));
            Assert.Equal(BoardState.WhiteMate, c.GameState());

            var start = Start(FEN.Default);
            // From the start position the hint need not mate; the test only requires it to be
            // legal.
            hint = start.Hint();
            Assert.True(start.TryCheckMove(Move.GetFrom(hint), Move.GetTo(hint)));
        }
    }
}
