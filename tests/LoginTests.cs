/*
 * Drives the login scene through text commands and checks the scene, error texts, PlayerPrefs and
 * synced lobby values that result. xUnit builds a new instance for each test, so every test gets
 * its own GameServer from the constructor, and Dispose stops it and clears the environment
 * variables the tests set. Calling Device again partway through a test acts as a second device, so
 * only what the server kept survives. Server(false) removes the address to reach the no-connection
 * paths. Register and Login return the error text, and Lobby confirms the scene change before
 * running lobby commands.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The login screen and every call to the server, against the server stand-in started here on
    /// a free loopback port; each "Device" is a fresh PlayerPrefs folder.
    /// </summary>
    public class LoginTests : IDisposable
    {
        readonly GameServer server;
        readonly string url;

        public LoginTests()
        {
            // StartServer hands back the running server through the out parameter and returns its
            // address, which Server(true) then publishes.
            url = Play.StartServer(out server);
            Server(true);
        }

        public void Dispose()
        {
            server.Stop();
            // Clearing all three keeps one test's server address, Facebook account or device id
            // out of the next; setting a variable to null deletes it.
            foreach (string name in new[] { "GAME_SERVER_URL", "GAME_FB_ACCOUNT", "GAME_DEVICE_ID" })
            {
                Environment.SetEnvironmentVariable(name, null);
            }
        }

        void Server(bool on)
        {
            // Deleting the variable leaves the game with no server address, which the tests
            // observe as "No connection" messages and the guest warning.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", on ? url : null);
        }

        static string Show(string path)
        {
            // "show" prints "path = value", so skipping the path and the three characters " = "
            // leaves the value: "LoginController.strUser = bob" with its 23-character path gives
            // "bob" from index 26.
            return Play.Run("show " + path).Substring(path.Length + 3);
        }

        static void Device()
        {
            Play.Start("Login");
            Play.Run("wait 2");
        }

        static string Register(string user, string pass2 = "pw", string email = "a@b")
        {
            // The defaults fill a valid form: both passwords "pw", an email containing '@', and a
            // display name that is the user upper-cased, later listed as "BOB". An empty user, a
            // different pass2 or an email without '@' each fail one check.
            Play.Run("call LoginController.CallRegister", "type LoginController.userID " + user, "type LoginController.passID01 pw",
                "type LoginController.passID02 " + pass2, "type LoginController.displayName " + user.ToUpper(),
                "type LoginController.emailID " + email, "call LoginController.Register", "wait 0.5");
            // On success the text reads "Completed" and the scene moves on to the lobby, which the
            // caller then awaits with Lobby.
            return Show("LoginController.errorContent.text");
        }

        static string Login(string user, string pass = "pw")
        {
            // An empty user or a wrong password keeps the login scene and leaves a message to
            // read; a correct pair starts the move to the lobby.
            Play.Run("type LoginController.user " + user, "type LoginController.pass " + pass, "call LoginController.Login", "wait 0.5");
            return Show("LoginController.errorContent.text");
        }

        static void Lobby(params string[] lines)
        {
            // The lines run only after the lobby is confirmed, and the closing second lets their
            // effects land before anything is read.
            Play.Run("wait 3");
            Assert.Equal("LobbyScene", Play.Run("scene"));
            Play.Run(lines);
            Play.Run("wait 1");
        }

        [Fact]
        public void LoginChecksThePasswordThenSyncsTheAccount()
        {
            Device();
            Register("bob");
            // The hints granted on the first device are what the second device must get back.
            Lobby("call MenuController.GetHint 3");
            Device();
            Assert.Contains("Enter", Login(""));
            Assert.Contains("isn't correct", Login("bob", "bad"));
            Login("bob");
            Lobby();
            // This device's PlayerPrefs folder is new, so 3 can only come from the account synced
            // on the server.
            Assert.Equal("3", Show("MenuController.hintCount"));
            Server(false);
            Device();
            // With the address removed, the same valid login fails for lack of a connection.
            Assert.Contains("No connection", Login("bob"));
        }

        [Fact]
        public void RegisterRefusesEachMistake()
        {
            Device();
            // All the failing forms run on one device; only the valid one registers and leaves for
            // the lobby.
            Assert.Contains("fill all", Register(""));
            Assert.Contains("aren't the same", Register("bob", "px"));
            Assert.Contains("Invalid email", Register("bob", "pw", "ab"));
            Assert.Equal("Completed", Register("bob"));
            Lobby();
            Device();
            // A second device can't reuse a name the server already holds.
            Assert.Contains("already exists", Register("bob"));
            Server(false);
            // Removing the address between two attempts on the same device is enough to get "No
            // connection".
            Assert.Contains("No connection", Register("bob2"));
        }

        [Fact]
        public void GuestIsSyncedOrGoesToLobbyOrIsWarned()
        {
            // A fixed device id ties the guest to one server record across the two PlayerPrefs
            // folders made below.
            Environment.SetEnvironmentVariable("GAME_DEVICE_ID", "dev-1");
            Device();
            Assert.Equal("OK", LoginController.ReadString("FIRST_START"));
            Play.Run("call LoginController.PlayAsGuest");
            Lobby("call MenuController.GetHint 2");
            Device();
            Play.Run("call LoginController.PlayAsGuest");
            Lobby();
            // The second folder starts empty, so 2 hints show the guest's data came back by device
            // id.
            Assert.Equal("2", Show("MenuController.hintCount"));
            Server(false);
            // The scene is reloaded on the same device with no server, so the guest attempt opens
            // the warning instead of moving on.
            Play.Run("call Fade.ChangeScene Login", "wait 3", "call LoginController.PlayAsGuest", "wait 0.5");
            Assert.Equal("Open", Show("LoginController.warningObj.state"));
            Play.Run("call LoginController.OKWarning");
            Lobby();
            // Once the warning is accepted, the lobby opens with 0 hints, not the 2 synced
            // earlier.
            Assert.Equal("0", Show("MenuController.hintCount"));
        }

        /// <summary>
        /// The Facebook account registers, its picture is the custom avatar of the card, uploaded
        /// once; on another device it logs in and the avatar comes back from the server.
        /// </summary>
        [Fact]
        public void FacebookAccountLogsInWithItsPictureAsAvatar()
        {
            Facebook.Unity.FB.LogOut();
            Device();
            // GAME_FB_ACCOUNT isn't set yet, so the Facebook login yields no account and the scene
            // stays on Login.
            Play.Run("call LoginController.LoginFacebook", "wait 3");
            Assert.Equal("Login", Play.Run("scene"));
            // The value has three ';'-separated fields, and the second comes back upper-cased as
            // the player's name.
            Environment.SetEnvironmentVariable("GAME_FB_ACCOUNT", "77;Fay Book;fay@x");
            Play.Run("call LoginController.LoginFacebook");
            Lobby();
            Assert.Equal("FAY BOOK", Show("PlayerUI.Name.text"));
            Assert.Equal("EN", Show("PlayerUI.Flag.sprite"));
            string avatar = PlayerPrefs.GetString("AVATAR");
            Assert.NotEqual(string.Empty, avatar);
            Assert.Equal("True", PlayerPrefs.GetString("LOADED_AVATAR"));
            // Re-encoding the lobby avatar's texture as JPG and then Base64 must reproduce the
            // stored string exactly, so the sprite shown is the stored picture.
            Assert.Equal(avatar, Convert.ToBase64String(((PlayerUI)Program.Find("PlayerUI")).Avatar.sprite.texture.EncodeToJPG()));
            Device();
            Play.Run("call LoginController.LoginFacebook");
            Lobby();
            // The fresh folder had no AVATAR, so an equal string here came from the server.
            Assert.Equal(avatar, PlayerPrefs.GetString("AVATAR"));
        }

        [Fact]
        public void EarlierAccountIsListedAndChosen()
        {
            Device();
            Register("bob");
            Lobby("call Fade.ChangeScene Login", "wait 3", "toggle LoginController.rememberME off", "call LoginController.Remember");
            // "texts" prints each text item as "name: value"; only the first account exists yet,
            // with its upper-cased display name and its user name.
            Assert.Equal("nameAcc: BOB\nuserAcc: bob", Play.Run("texts"));
            Register("carol");
            // Choosing the listed item logs in without typing, so the lobby opens again, and the
            // saved user is the listed account rather than the one registered last.
            Lobby("call Fade.ChangeScene Login", "wait 3", "call ItemAcc.Choose");
            Lobby();
            Assert.Equal("LoginController.strUser = bob", Play.Run("show LoginController.strUser"));
        }

        [Fact]
        public void QuitAndOpenLink()
        {
            Device();
            // The host records the last opened URL and the quit request, and the checks below read
            // them.
            Play.Run("call LoginController.OpenLink https://example.org/chess", "call LoginController.Quit");
            Assert.Equal("https://example.org/chess", Application.lastOpenedURL);
            Assert.True(Application.quitRequested);
        }

        /// <summary>
        /// A disguised online draw is uploaded: the match's info panel, the top list's row and the
        /// badge show it. A result made with no server is added to the next upload.
        /// </summary>
        [Fact]
        public void ResultIsUploadedAndRanked()
        {
            Device();
            Register("bob");
            Lobby("call SelectPlayerController.CreateGame", "wait 3");
            // The rank is read from the match panel of a game created while online.
            Assert.Equal("RANK: 1", Show("GameManager.owedRank.text"));
            Server(false);
            // This first draw is made with no server, so its result can only be held locally until
            // the next upload.
            Play.Run("call MenuController.ChangeTypeGame 4", "call DialogOver.UpdateData StaleMate");
            int exp = int.Parse(Show("DialogOver.exp.text"));
            Server(true);
            Play.Run("call GameManager.BackMenu");
            Lobby("call SelectPlayerController.CreateGame", "wait 3", "call MenuController.ChangeTypeGame 4", "call DialogOver.UpdateData StaleMate");
            // The EXP of both draws is summed to compare with the ranked total.
            exp += int.Parse(Show("DialogOver.exp.text"));
            // Local EXP reads 0 once the second result has gone up together with the first.
            Assert.Equal("0", LoginController.ReadString("EXP"));
            Play.Run("call GameManager.BackMenu");
            Lobby("call RankingController.GetTop b");
            bool listed = false;
            // Calling GetTop directly checks that the request itself succeeds; the callback's
            // first argument carries that flag.
            Connector.Instance.StartCoroutine(Connector.Instance.GetTop(25, "b", (ok, rows) => listed = ok));
            Play.Run("wait 0.5");
            Assert.True(listed);
            // Two draws on the top row show that the offline result counted as well as the online
            // one.
            Assert.Equal("2", Show("RankingController.listRanking.0.Draw"));
            Assert.Equal(exp.ToString(), Show("RankingController.listRanking.0.Exp"));
            Assert.Equal("Gold", Show("ItemRank.rank.sprite"));
            Assert.Equal("False", Show("ItemRank.flag.gameObject.activeSelf"));
            Assert.Equal("Gold", Show("RankingController.rankUser.sprite"));
        }

        [Fact]
        public void NewsAndTheMonthlyRewardComeOnce()
        {
            Device();
            Register("bob");
            Lobby("call Fade.ChangeScene Login", "wait 3");
            // The first login after registering brings the news and the 500-coin reward.
            Login("bob");
            Lobby();
            Assert.StartsWith("[Welcome", Show("NotificationInGame.contentMes"));
            Assert.Equal("+500", Show("MenuController.rewardTop.text"));
            Assert.Equal("500", Show("MenuController.coinCount"));
            Play.Run("call Fade.ChangeScene Login", "wait 3");
            Login("bob");
            Lobby();
            // A second login leaves coins at 500 and the reward panel hidden, so the reward is
            // paid once.
            Assert.Equal("500", Show("MenuController.coinCount"));
            Assert.Equal("False", Show("MenuController.rewardMonthObj.activeSelf"));
        }

        /// <summary>
        /// Every synced field comes back in its place on another device.
        /// </summary>
        [Fact]
        public void SyncKeepsEachFieldInPlace()
        {
            Device();
            Register("bob");
            Lobby();
            // Each key gets a distinct value below, so a field restored under the wrong key fails.
            var keys = new System.Collections.Generic.List<string> { "COINCOUNT", "HINTCOUNT", "Win", "Lose", "Draw", "Surrender", "Pawn", "Bishop", "Knight", "Rock", "Queen" };
            // Each side's six pieces add their name and three derived keys: a name N gives N,
            // DataN, SkillN and SkillDataN.
            foreach (var side in SelectPlayerController.Instance.SidePiece)
            {
                foreach (var piece in new[] { side.PieceSet.King, side.PieceSet.Queen, side.PieceSet.Rook, side.PieceSet.Knight, side.PieceSet.Bishop, side.PieceSet.Pawn })
                {
                    string name = piece.GetComponent<SparepartController>().Name;
                    keys.AddRange(new[] { name, "Data" + name, "Skill" + name, "SkillData" + name });
                }
            }
            // These two are written straight to PlayerPrefs rather than through SaveString, and
            // they must sync too.
            PlayerPrefs.SetInt("AVATAR_INDEX", 3);
            PlayerPrefs.SetString("REWARD", "r");
            for (int i = 0; i < keys.Count; i++)
            {
                // The value is "v" plus the index, so keys[2], "Win", is saved as "v2".
                LoginController.SaveString(keys[i], "v" + i);
            }
            LoginController.Instance.AutoSync();
            Device();
            // Only Login runs on the new device, with no Lobby wait, before the synced values are
            // read.
            Login("bob");
            Assert.Equal(3, PlayerPrefs.GetInt("AVATAR_INDEX"));
            Assert.Equal("r", PlayerPrefs.GetString("REWARD"));
            for (int i = 0; i < keys.Count; i++)
            {
                Assert.Equal("v" + i, LoginController.ReadString(keys[i]));
            }
        }

        [Fact]
        public void NewAccountWithNoDataResetsLocalData()
        {
            // The guest plays while no server is reachable.
            Server(false);
            Device();
            Play.Run("call LoginController.PlayAsGuest");
            Lobby("call MenuController.GetHint 3");
            Server(true);
            Play.Run("call Fade.ChangeScene Login", "wait 3");
            Register("erin");
            Lobby();
            // The 3 offline guest hints are gone. The next test differs only in the guest playing
            // online, and there its hints carry over.
            Assert.Equal("0", Show("MenuController.hintCount"));
        }

        [Fact]
        public void GuestDataIsCarriedToTheNewAccount()
        {
            Device();
            Play.Run("call LoginController.PlayAsGuest");
            Lobby("call MenuController.GetHint 4", "call Fade.ChangeScene Login", "wait 3");
            Register("carol");
            Lobby();
            Assert.Equal("4", Show("MenuController.hintCount"));
            // userAcc[0] holds the account just registered.
            Assert.Equal("carol", LoginController.Instance.userAcc[0].User);
        }
    }
}
