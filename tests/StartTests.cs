/*
 * Checks the launch path and the opening of a match. Each test starts through Play with a new
 * PlayerPrefs folder, except Play.ToLobby(true), which keeps the folder so saved settings can be
 * read back. AssertBoard is the shared check that the board's models match the game's pieces.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The start: splash, guest login with no server, settings kept over a restart, and the match
    /// opening in each offline mode.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void SplashFadesIntoLoginThenLoginFadesIn()
        {
            Play.Start();
            // The wait times add up: still on the splash at 3 seconds, on Login at 5, faded in
            // fully 1.5 seconds later.
            Assert.Equal("ok\nTrademark", Play.Run("wait 3", "scene"));
            Assert.Equal("ok\nLogin", Play.Run("wait 2", "scene"));
            Assert.Equal("ok\nFade.fade.alpha = 0", Play.Run("wait 1.5", "show Fade.fade.alpha"));
        }

        [Fact]
        public void GuestWithNoServerGoesToLobby()
        {
            // Clearing the variable makes guest login run with no server address.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
            Play.ToLobby();
            Assert.Equal("LobbyScene", Play.Run("scene"));
            Assert.Contains("Knights", Play.Run("texts"));
        }

        [Fact]
        public void SettingsChangedInAMatchAreReadBackAfterARestart()
        {
            Play.ToMatch("1");
            Play.Run("call GameManager.FastSetting true", "toggle GameManager.togReduceEf on", "toggle GameManager.togShowGuide off",
                "call GameManager.FastSetting false");
            // The restart keeps the PlayerPrefs folder, so the toggles set in the match must come
            // back through MenuController.
            Play.ToLobby(true);
            Assert.Equal("MenuController.reduceEf = True", Play.Run("show MenuController.reduceEf"));
            Assert.Equal("MenuController.guideMove = False", Play.Run("show MenuController.guideMove"));
        }

        /// <summary>
        /// Against the computer, two players, and the saved game resumed: 32 models on the cells
        /// of their pieces, each with its part on the mount.
        /// </summary>
        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void MatchOpensWithEveryPieceOnItsCell(string mode)
        {
            Play.ToMatch(mode);
            AssertBoard();
        }

        [Fact]
        public void SavedGameResumes()
        {
            Play.ToMatch("1");
            // The two taps make one move, and the FEN is read after saving so the resumed board
            // can be compared with it.
            Play.Run("tap 12", "tap 28", "wait 3", "call GameManager.SaveGame");
            string fen = GameManager.Instance.GetFen();
            // Mode 0 is TypePlay.None, which must resume the saved game rather than start a new
            // one.
            Play.Run("call GameManager.BackMenu", "wait 3", "call MenuController.ChangeTypeGame 0", "call SelectPlayerController.CreateGame", "wait 3");
            Assert.Equal(TypePlay.None, MenuController.Instance.typeGame);
            Assert.Equal(fen, GameManager.Instance.GetFen());
            AssertBoard();
        }

        static void AssertBoard()
        {
            var manager = GameManager.Instance;
            int models = 0;
            for (int i = 0; i < 64; i++)
            {
                var piece = manager.PieceObj[i];
                // For each of the 64 cells, a model exists exactly when the game has a piece
                // there.
                Assert.Equal(manager.GetPieceAt(i) != FEN.EMPTY, piece != null);
                if (piece != null)
                {
                    models++;
                    Assert.Equal(manager.CellsObj[i], piece.parent);
                    Assert.Equal(1, piece.GetComponent<SparepartController>().pieceSparepart[0].Parent.childCount);
                }
            }
            // Exactly 32 models, so any capture before this check would fail it.
            Assert.Equal(32, models);
        }
    }
}
