/*
 * Runs online matches between this process and extra copies of the game, each started as a
 * separate host process and all pointed at one GameServer. Each Copy gets its own PlayerPrefs
 * folder and device name and is driven by writing commands to its standard input and reading one
 * output line per command. Matched opens a room here and has copy "B" join it. Moves alternates
 * white's taps here with black's on the copy. Dispose kills every copy that Start recorded before
 * stopping the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Online play through the server stand-in's room relay: this process is one copy of the game
    /// (white), other copies run the host in processes of their own.
    /// </summary>
    public class OnlineTests : IDisposable
    {
        readonly GameServer server;
        readonly string url;
        /// <summary>
        /// Every copy made through Start is held here, so Dispose can kill it.
        /// </summary>
        readonly List<Copy> copies = new List<Copy>();

        public OnlineTests()
        {
            url = Play.StartServer(out server);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        }

        public void Dispose()
        {
            copies.ForEach(c => c.process.Kill());
            server.Stop();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        }

        /// <summary>
        /// Another copy of the game with its own settings folder and device, in the lobby.
        /// </summary>
        class Copy
        {
            public readonly Process process;

            public Copy(string url, string device)
            {
                // The host runs from the test output folder with all three streams redirected, so
                // the test can type commands and read the answers.
                var info = new ProcessStartInfo("dotnet", "Host.dll") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                info.Environment["GAME_SERVER_URL"] = url;
                // A new GUID folder per copy gives it empty settings, apart from every other copy
                // and from this process.
                info.Environment["GAME_PREFS_DIR"] = Path.Combine(Path.GetTempPath(), "chess-tests", Guid.NewGuid().ToString("N"));
                // The device name also serves as the player's name the opponent sees, such as "B"
                // in Matched.
                info.Environment["GAME_DEVICE_ID"] = info.Environment["GAME_DEVICE_NAME"] = device;
                process = Process.Start(info);
                // Standard error is drained asynchronously, so a full error pipe can't stall the
                // host.
                process.BeginErrorReadLine();
                // The host gets seven seconds to start, then enters the lobby as a guest.
                Run("wait 7", "call LoginController.PlayAsGuest", "wait 3");
            }

            /// <summary>
            /// Types the commands; gives what the last one printed.
            /// </summary>
            public string Run(params string[] lines)
            {
                string answer = null;
                foreach (string line in lines)
                {
                    process.StandardInput.WriteLine(line);
                    // One line is read for each command written, so answers stay paired with
                    // commands only while the host prints exactly one line each. With no commands,
                    // the result stays null.
                    answer = process.StandardOutput.ReadLine();
                }
                return answer;
            }
        }

        Copy Start(string device)
        {
            var copy = new Copy(url, device);
            copies.Add(copy);
            return copy;
        }

        /// <summary>
        /// Both copies choose online at the same level: this one opens the room and plays white.
        /// </summary>
        Copy Matched()
        {
            var black = Start("B");
            Play.ToLobby();
            // ChangeTypeGame 3 chooses online play; this process creates the room before B does
            // the same and joins.
            Play.Run("call MenuController.ChangeTypeGame 3", "call SelectPlayerController.CreateGame", "wait 1");
            black.Run("call MenuController.ChangeTypeGame 3", "call SelectPlayerController.CreateGame", "wait 1");
            Play.Run("wait 3");
            // B reports its own side, while this process must be white and show "B" as the
            // opponent's name.
            Assert.Equal("GameManager.mySide = 0", black.Run("wait 3", "show GameManager.mySide"));
            Assert.Equal(FEN.WHITE, GameManager.Instance.mySide);
            Assert.Equal("B", ChatController.Instance.nameClient.text);
            return black;
        }

        /// <summary>
        /// Pairs of moves: white's here, then black's on the other copy.
        /// </summary>
        static void Moves(Copy black, params int[] cells)
        {
            // Each group of four is white's from and to here, then black's from and to on the
            // copy, so the count must be a multiple of four.
            for (int i = 0; i < cells.Length; i += 4)
            {
                Play.Run("wait 2", "tap " + cells[i], "tap " + cells[i + 1], "wait 3");
                black.Run("wait 2", "tap " + cells[i + 2], "tap " + cells[i + 3], "wait 3");
            }
        }

        [Fact]
        public void MatchedCopiesPlayToMateAndTheResultIsRanked()
        {
            var black = Matched();
            // Fool's mate again, with this copy as white and mated.
            Moves(black, 13, 21, 52, 36, 14, 30, 59, 31);
            Play.Run("wait 7");
            Assert.Equal("You lose", DialogOver.Instance.titleOver.text);
            Assert.Equal("DialogOver.titleOver.text = You win", black.Run("wait 7", "show DialogOver.titleOver.text"));
            Play.Run("call GameManager.BackToMenu", "wait 3", "call RankingController.GetTop b", "wait 1");
            var top = RankingController.Instance.listRanking;
            // The ranking must credit B with the win and some row with the loss.
            Assert.Equal(1, top.Find(r => r.Name == "B").Win);
            Assert.Contains(top, r => r.Lose == 1);
        }

        [Fact]
        public void ChatDrawOfferAndSurrenderReachTheOpponent()
        {
            var black = Matched();
            black.Run("call GameManager.SendMess Hello!");
            Play.Run("wait 1");
            Assert.Equal("1", GameManager.Instance.chatCount.text);
            Assert.Equal(2, ChatController.Instance.itemShowFaceClient.parent.childCount);
            Play.Run("call GameManager.AskOfferDraw");
            Assert.Equal("GameManager.askOfferDraw.state = Open", black.Run("wait 1", "show GameManager.askOfferDraw.state"));
            // B declines the offer, which opens the reply dialog on this copy.
            black.Run("call GameManager.RequireOfferDraw off");
            Play.Run("wait 1");
            Assert.Equal("Open", GameManager.Instance.requireOfferDraw.state);
            black.Run("call GameManager.OKSurrender");
            Play.Run("wait 1");
            Assert.Equal("Your opponent surrendered", DialogOver.Instance.titleOver.text);
        }

        [Fact]
        public void AnOpponentWhoseGameClosesLoses()
        {
            var black = Matched();
            // Closing B's input ends the host, and this copy counts the closed game as a
            // surrender.
            black.process.StandardInput.Close();
            black.process.WaitForExit();
            Play.Run("wait 1");
            Assert.Equal("Your opponent surrendered", DialogOver.Instance.titleOver.text);
        }

        [Fact]
        public void WithNoOpponentTheComputerPlaysUnderAName()
        {
            Play.ToLobby();
            // No copy joins, so after 14 seconds the game plays FakeOnline against a name from
            // nameAI.
            Play.Run("call MenuController.ChangeTypeGame 3", "call SelectPlayerController.CreateGame", "wait 14");
            var manager = GameManager.Instance;
            Assert.Equal(TypePlay.FakeOnline, MenuController.Instance.typeGame);
            Assert.Contains(ChatController.Instance.nameClient.text, SelectPlayerController.Instance.nameAI);
            // The side is random, so the move is e2–e4 or e7–e5. Either way the FEN then shows
            // move 2, because black's move raises the number and a white reply keeps it.
            bool white = manager.mySide == FEN.WHITE;
            Play.Run(white ? "tap 12" : "tap 52", white ? "tap 28" : "tap 36", "wait 4");
            Assert.True(manager.allowControl);
            Assert.EndsWith(" 2", manager.GetFen());
        }

        [Fact]
        public void ViewerReplaysTheRoomThenFollowsItsMoves()
        {
            var black = Matched();
            // e4 d5 exd5 c6: 12→28, 51→35, 28→35, 50→42.
            Moves(black, 12, 28, 51, 35, 28, 35, 50, 42);
            Play.Run("wait 2");
            var viewer = Start("C");
            Assert.Equal("ItemRoom.State.text = Unlimit time 2/5", viewer.Run("show ItemRoom.State.text"));
            // Joining replays the room's moves so far, ending on this copy's FEN.
            Assert.Equal(GameManager.Instance.GetFen(), viewer.Run("call ItemRoom.OnClick", "wait 3", "call GameManager.GetFen"));
            // dxc6 Nf6 cxb7 Nbd7, then bxa8, promoted with choice 3 to a knight.
            Moves(black, 35, 42, 62, 45, 42, 49, 57, 51);
            Play.Run("wait 2", "tap 49", "tap 56", "call GameManager.ChangePromotion 3", "wait 3");
            Assert.StartsWith("N1bqkb1r", GameManager.Instance.GetFen());
            Assert.Equal(GameManager.Instance.GetFen(), viewer.Run("wait 8", "call GameManager.GetFen"));
            // The viewer builds the knight model for a promotion it only watched.
            Assert.Equal("GameManager.PieceObj.56 = KnightsKnight(Clone)", viewer.Run("show GameManager.PieceObj.56"));
            Assert.Equal(GameManager.Instance.GetFen(), black.Run("wait 1", "call GameManager.GetFen"));
            // The viewer leaving ends nothing; the opponent leaving counts as its surrender.
            viewer.Run("call GameManager.BackToMenu", "wait 1");
            Play.Run("wait 1");
            Assert.Equal("Close", GameManager.Instance.overObj.state);
            black.Run("call GameManager.BackToMenu", "wait 1");
            Play.Run("wait 1");
            Assert.Equal("Your opponent surrendered", DialogOver.Instance.titleOver.text);
            // The room closed, with only a waiting room left: the viewer's list shows no room.
            Assert.Equal("ItemRoom.State.text = Unlimit time 2/5", viewer.Run("wait 1", "show ItemRoom.State.text"));
            // B opens a new waiting room by choosing online again.
            black.Run("wait 1", "call MenuController.ChangeTypeGame 3", "call SelectPlayerController.CreateGame", "wait 2");
            // This copy leaves the ended match, after which the viewer's list has no active room
            // item.
            Play.Run("call GameManager.BackToMenu", "wait 1");
            Assert.Equal("error: no active ItemRoom", viewer.Run("wait 1", "show ItemRoom.State.text"));
        }
    }
}
