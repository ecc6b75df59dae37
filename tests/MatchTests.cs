/*
 * Plays single-device matches by tapping board cells through the host, then checks the GameManager
 * board, its dialogs and the MenuController counters. Cells are numbered 0 to 63 from a1 along
 * each rank, so a square's index is rank × 8 + file, both counted from 0: e2 is 1 × 8 + 4 = 12 and
 * e4 is 28. FromFen writes DATA_GAME and starts game type 0, so play resumes from a chosen
 * position, while Play.ToMatch starts from the opening. Moves taps and then waits three seconds,
 * and Over waits for the end dialog before reading its title.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A match on one device, played through the host's taps and buttons.
    /// </summary>
    public class MatchTests
    {
        static GameManager Manager
        {
            get { return GameManager.Instance; }
        }

        /// <summary>
        /// The saved game resumed from a position, the player white against the computer.
        /// </summary>
        static void FromFen(string fen)
        {
            Play.ToLobby();
            Resume(fen);
        }

        static void Resume(string fen)
        {
            // The saved game is the FEN followed by ';'-separated fields, the same form AutoSave
            // writes; ChangeTypeGame 0 and CreateGame then load it.
            PlayerPrefs.SetString("DATA_GAME", fen + ";-1;0");
            Play.Run("call MenuController.ChangeTypeGame 0", "call SelectPlayerController.CreateGame", "wait 3");
        }

        /// <summary>
        /// Taps go in order, selection then target, and the single wait after them covers the move
        /// and any computer reply.
        /// </summary>
        static void Moves(params int[] cells)
        {
            foreach (int cell in cells)
            {
                Play.Run("tap " + cell);
            }
            Play.Run("wait 3");
        }

        static string Over()
        {
            Play.Run("wait 6");
            Assert.Equal("Open", Manager.overObj.state);
            return DialogOver.Instance.titleOver.text;
        }

        [Fact]
        public void GuideShowsTargetsAndComputerAnswers()
        {
            Play.ToMatch("1");
            // A cell's first child is its target marker, hidden until a piece is selected.
            Assert.False(Manager.CellsObj[20].GetChild(0).gameObject.activeSelf);
            // Tapping e2 (12) selects the pawn and marks e3 (20) and e4 (28), but not e5 (36),
            // which is out of its reach.
            Play.Run("tap 12");
            Assert.True(Manager.CellsObj[20].GetChild(0).gameObject.activeSelf);
            Assert.True(Manager.CellsObj[28].GetChild(0).gameObject.activeSelf);
            Assert.False(Manager.CellsObj[36].GetChild(0).gameObject.activeSelf);
            // The selection from the previous tap remains, so one tap on 28 completes e2–e4.
            Moves(28);
            Assert.Equal(FEN.WHITE, Manager.SideToPlay());
            // The FEN's last field is the move number, which is 2 after white's move and the
            // computer's reply.
            Assert.EndsWith(" 2", Manager.GetFen());
            Assert.True(Manager.allowControl);
        }

        [Fact]
        public void TwoPlayersFoolsMateEndsInResult()
        {
            Play.ToMatch("2");
            // Fool's mate: f2–f3 (13→21), e7–e5 (52→36), g2–g4 (14→30), Qd8–h4 (59→31).
            Moves(13, 21);
            Moves(52, 36);
            Moves(14, 30);
            Moves(59, 31);
            // White is checkmated, and the dialog reads from white's side.
            Assert.Equal(BoardState.WhiteMate, Manager.GameState());
            Assert.Equal("You lose", Over());
            Assert.Equal(1, MenuController.Instance.alLose);
        }

        [Theory]
        [InlineData(6, 7, 5)]
        [InlineData(2, 0, 3)]
        public void CastlingHopsTheRook(int king, int rookFrom, int rookTo)
        {
            FromFen("r3k2r/pppppppp/8/8/8/8/8/R3K2R w KQkq - 0 1");
            // The king on e1 (4) goes two files over. To g1 (6), the h1 rook moves 7→5; to c1 (2),
            // the a1 rook moves 0→3.
            Moves(4, king);
            Assert.Null(Manager.PieceObj[rookFrom]);
            Assert.Contains("Rook", Manager.PieceObj[rookTo].name);
            Assert.Contains("King", Manager.PieceObj[king].name);
        }

        [Fact]
        public void EnPassantRemovesThePawnAndCapturePaysCoins()
        {
            // The e5 pawn (36) moves to d6 (43), the FEN's en passant square, taking the d5 pawn
            // (35) beside it.
            FromFen("4k3/8/8/3pP3/8/8/8/4K3 w - d6 0 1");
            Moves(36, 43);
            // Both the model array and the board value must be cleared at 35.
            Assert.Null(Manager.PieceObj[35]);
            Assert.Equal(FEN.EMPTY, Manager.GetPieceAt(35));
            Play.Run("wait 3");
            Assert.Equal(3, MenuController.Instance.coinCount);
        }

        /// <summary>
        /// The skill in use as the rook's: no model, a model with no SkillController, or an effect
        /// that flies on along its own forward axis and calls the attack.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void SkillInUseKillsTheVictim(int model)
        {
            Play.ToLobby();
            // Both keys are saved before Resume, so the game that loads next reads them for the
            // KnightsRook piece.
            MenuController.SaveString("SkillKnightsRook", "0");
            MenuController.SaveString("SkillDataKnightsRook", "1;");
            Resume("q3k3/8/8/8/8/8/8/R3K3 w - - 0 1");
            // This is the white rook on a1 (0), whose skill model is replaced below for models 1
            // and 2.
            var skill = Manager.PieceObj[0].GetComponent<SparepartController>().pieceSkill[0];
            if (model > 0)
            {
                // Model 1 is an inactive object with no SkillController.
                skill.Transform = new GameObject("Skill").transform;
                skill.Transform.gameObject.SetActive(false);
            }
            if (model == 2)
            {
                // Model 2 moves by speed with no end, may call the attack, lives 60 seconds and
                // carries one child transform, and its animator target is cleared.
                var fly = skill.Transform.gameObject.AddComponent<SkillController>();
                fly.typeMove = TypeAction.BySpeed;
                fly.runInfinite = fly.alowCallAttack = true;
                fly.speed = 5;
                fly.timeLife = 60;
                new GameObject("Trail").transform.SetParent(skill.Transform, false);
                Manager.PieceObj[0].GetComponentsInChildren<SupportAnimator>()[0].targett = null;
            }
            // a1 to a8 (0→56) takes the black queen, which triggers whichever skill model was set.
            Moves(0, 56);
            Play.Run("wait 3");
            Assert.Contains("Rook", Manager.PieceObj[56].name);
            Assert.Equal(25, MenuController.Instance.coinCount);
            if (model == 2)
            {
                // The rook moves straight up the a-file from cell 0, so the clone's x must match
                // cell 0's to two decimal places.
                Assert.Equal(Manager.CellsObj[0].position.x, GameObject.Find("Skill(Clone)").transform.position.x, 2);
            }
        }

        [Theory]
        [InlineData(0, FEN.WHITE_QUEEN, "Queen")]
        [InlineData(1, FEN.WHITE_ROOK, "Rook")]
        [InlineData(2, FEN.WHITE_BISHOP, "Bishop")]
        [InlineData(3, FEN.WHITE_KNIGHT, "Knight")]
        public void PromotionDialogSwapsThePawn(int choice, int piece, string model)
        {
            // The pawn on a7 (48) reaches a8 (56), so the dialog opens and the move waits for a
            // choice.
            FromFen("7k/P7/8/8/8/8/8/K7 w - - 0 1");
            Play.Run("tap 48", "tap 56");
            Assert.Equal("Open", Manager.promotionObj.state);
            // Choices 0 to 3 give queen, rook, bishop and knight, as the inline data pairs them.
            Play.Run("call GameManager.ChangePromotion " + choice, "wait 3");
            Assert.Equal(piece, Manager.GetPieceAt(56));
            Assert.Contains(model, Manager.PieceObj[56].name);
        }

        [Fact]
        public void CheckIsWarned()
        {
            FromFen("4k3/8/8/8/8/8/8/R3K3 w - - 0 1");
            // a1–a8 (0→56) puts the rook on the black king's rank.
            Moves(0, 56);
            Assert.Equal("Check!", Manager.checkTitle.text);
        }

        [Fact]
        public void StalemateIsADraw()
        {
            // Queen f6 (45) to g6 (46) leaves the king on h8 with no legal move, yet not in check.
            FromFen("7k/8/5Q2/8/8/8/8/K7 w - - 0 1");
            Moves(45, 46);
            Assert.Equal("Draw", Over());
        }

        [Fact]
        public void RepetitionIsADraw()
        {
            Play.ToMatch("2");
            for (int i = 0; i < 2; i++)
            {
                // Knights g1–f3 (6→21) and g8–f6 (62→45) go out and back. Two rounds bring the
                // starting position back for the third time.
                Moves(6, 21);
                Moves(62, 45);
                Moves(21, 6);
                Moves(45, 62);
            }
            Assert.Equal("Draw by repetition", Over());
        }

        [Fact]
        public void BareKingsAreADraw()
        {
            FromFen("4k3/8/8/8/8/8/3q4/4K3 w - - 0 1");
            // Kxd2 (4→11) takes the only other piece, leaving just the two kings.
            Moves(4, 11);
            Assert.Equal("Draw", Over());
        }

        [Fact]
        public void HintMarksTheBestMoveAndIsUsedUp()
        {
            // In this back-rank position, Ra8 (0→56) mates.
            FromFen("6k1/5ppp/8/8/8/8/8/R5K1 w - - 0 1");
            MenuController.Instance.GetHint(1);
            Play.Run("call GameManager.Hints");
            // The hint markers are parented under the from and to cells of the suggested move.
            Assert.Equal(Manager.CellsObj[0], Manager.pointFrom.parent);
            Assert.Equal(Manager.CellsObj[56], Manager.pointTo.parent);
            Assert.Equal(0, MenuController.Instance.hintCount);
            Assert.False(Manager.butHint.interactable);
        }

        [Fact]
        public void UndoTakesBackBothMovesAndTheModels()
        {
            Play.ToMatch("1");
            Moves(12, 28);
            // Against the computer, one undo takes back both the player's move and the reply,
            // restoring the starting FEN.
            Play.Run("call GameManager.Undo", "wait 1");
            Assert.Equal(FEN.Default, Manager.GetFen());
            Assert.Null(Manager.PieceObj[28]);
            Assert.Contains("Pawn", Manager.PieceObj[12].name);
        }

        [Fact]
        public void UndoWhileTheComputerRepliesIsIgnored()
        {
            Play.ToMatch("1");
            // Undo is called 0.8 seconds after the move, while the reply is still due; the pawn
            // then stays on e4, and d2–d4 (11→27) plays normally.
            Play.Run("tap 12", "tap 28", "wait 0.8", "call GameManager.Undo", "wait 4");
            Assert.NotNull(Manager.PieceObj[28]);
            Moves(11, 27);
            Assert.Contains("Pawn", Manager.PieceObj[27].name);
        }

        [Fact]
        public void UndoForTwoPlayersTakesBackOneMove()
        {
            Play.ToMatch("2");
            Moves(12, 28);
            // In two-player mode, one undo takes back a single move, so white is on move again.
            Play.Run("call GameManager.Undo", "wait 1");
            Assert.Equal(FEN.WHITE, Manager.mySide);
            Moves(12, 28);
            Moves(52, 36);
            Moves(6, 21);
            // This undoes Nf3 (6→21) after e4 e5, putting the knight back on g1 and leaving
            // black's pawn on e5 (36).
            Play.Run("call GameManager.Undo", "wait 1");
            Assert.Equal(FEN.WHITE, Manager.mySide);
            Assert.Contains("Knight", Manager.PieceObj[6].name);
            Assert.Contains("Pawn", Manager.PieceObj[36].name);
        }

        /// <summary>
        /// Playing black: before the player's first move the computer moves again; after it, play
        /// goes back to the player.
        /// </summary>
        [Fact]
        public void UndoWhenTheComputerMovedFirst()
        {
            // ChangeColor 1 makes the player black, so the computer opens.
            Play.ToMatch("1", "call MenuController.ChangeColor 1");
            Play.Run("call GameManager.Undo", "wait 3");
            Assert.Equal(FEN.BLACK, Manager.SideToPlay());
            Assert.True(Manager.allowControl);
            // After the player's e7–e5 (52→36) and the computer's reply, one undo must bring back
            // exactly this FEN.
            string fen = Manager.GetFen();
            Moves(52, 36);
            Play.Run("call GameManager.Undo", "wait 1");
            Assert.Equal(fen, Manager.GetFen());
            Assert.True(Manager.allowControl);
        }

        [Fact]
        public void AutoSaveKeepsTheGame()
        {
            Play.ToMatch("1");
            Moves(12, 28);
            // DATA_GAME begins with the current FEN followed by ';'.
            Assert.StartsWith(Manager.GetFen() + ";", PlayerPrefs.GetString("DATA_GAME"));
        }

        /// <summary>
        /// Per turn the side on move loses; the whole-game clock ends as a time-out.
        /// </summary>
        [Fact]
        public void ClocksRunOut()
        {
            Play.ToMatch("1");
            // After 115 idle seconds the tick sound is already playing, and the player, still on
            // move, loses.
            Play.Run("wait 115");
            Assert.True(AudioController.Instance.sourceTimeTick.isPlaying);
            Assert.Equal("You lose", Over());

            // With ChangeTime 1, the whole-game clock ends within the next 60 seconds plus Over's
            // wait.
            Play.ToMatch("1", "call MenuController.ChangeTime 1");
            Play.Run("wait 60");
            Assert.Equal("Time out", Over());
        }

        [Fact]
        public void BlitzClockRunsOutOverTurns()
        {
            // ChangeLevel p, then one move; 600 idle seconds later the player has lost.
            Play.ToMatch("1", "call MenuController.ChangeLevel p");
            Moves(12, 28);
            Play.Run("wait 600");
            Assert.Equal("You lose", Over());
        }

        [Fact]
        public void SurrenderLoses()
        {
            Play.ToMatch("1");
            // OKSurrender confirms the surrender that Surrender asked for.
            Play.Run("call GameManager.Surrender", "call GameManager.OKSurrender");
            Assert.Equal("You surrendered", Over());
            Assert.Equal(1, MenuController.Instance.alSurr);
        }

        [Fact]
        public void ChatShowsPhraseFaceAndText()
        {
            Play.ToMatch("1");
            // ItemForm.OnClick sends a preset phrase, then the typed text is sent; "texts" must
            // list both.
            Play.Run("call ItemForm.OnClick", "type GameManager.chatContent hello", "call GameManager.SendMess");
            string texts = Play.Run("texts");
            Assert.Contains("Phrase: Hello!", texts);
            Assert.Contains("Phrase: hello", texts);
            // The computer's face message adds one item under the same parent as the player's,
            // giving two.
            Manager.StartCoroutine(Manager.ComputerChat("FORM_2"));
            Assert.Equal(2, ChatController.Instance.itemShowFaceClient.parent.childCount);
        }

        [Fact]
        public void SettingsCameraAndBackToLobby()
        {
            Play.ToMatch("1");
            // The settings are opened, the 2D map is switched on, and LockCamera turns the lock
            // off.
            Play.Run("call GameManager.FastSetting true", "toggle GameManager.tog2DMap on", "call GameManager.LockCamera");
            Assert.True(Manager.camera2D.gameObject.activeSelf);
            Assert.False(CameraController.Instance.lockCamera);
            var camera = CameraController.Instance.transform;
            Vector3 seen = camera.position;
            // Dragging moves the camera only while it is unlocked; the second LockCamera locks it
            // again.
            Play.Run("drag 5");
            Assert.NotEqual(seen, camera.position);
            Play.Run("call GameManager.LockCamera");
            seen = camera.position;
            Play.Run("drag 5");
            Assert.Equal(seen, camera.position);
            // The opponent is the computer, shown with an unknown rank.
            Assert.Equal("RANK: ?", Manager.enemyRank.text);
            Play.Run("call GameManager.FastSetting false");
            // Play.Run joins each command's output with newlines: two "ok" answers and then the
            // scene name.
            Assert.Equal("ok\nok\nLobbyScene", Play.Run("call GameManager.BackToMenu", "wait 3", "scene"));
            // The 2D map choice made in the match carries back to the lobby.
            Assert.True(MenuController.Instance.map2D);
        }
    }
}
