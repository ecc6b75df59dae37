using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The platform services on their stand-ins (Facebook, push, ads, image picker, the match
    /// video) and the visual components where the scenes hold them.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// What the game logs while it runs.
        /// </summary>
        static string Logged(Action run)
        {
            var log = new StringWriter();
            // The current writer is kept so the finally block can put it back even when run
            // throws, so a failed assertion does not leave later tests writing into this buffer.
            var error = Console.Error;
            Console.SetError(log);
            try
            {
                run();
            }
            finally
            {
                Console.SetError(error);
            }
            // Gives every line written during run, or an empty string if nothing was logged.
            return log.ToString();
        }

        [Fact]
        public void FacebookCallsAreAnsweredAndPaymentsStayUnpaid()
        {
            Play.ToLobby();
            string log = Logged(() => Play.Run("call FacebookController.ShareFeed", "call FacebookController.AppRequest user",
                "call FacebookController.AppRequest nonUser", "call FacebookController.MobileInvite", "call FacebookController.AppEvent",
                "call FacebookController.Buy coins", "call FacebookController.FastBuy coins"));
            foreach (string answer in new[] { "Share feed call back", "App user request Call back", "App none user request Call back",
                "Mobile Invite call back", "FB app event: fb_mobile_tutorial_completion" })
            {
                Assert.Contains(answer, log);
            }
            // Buy and FastBuy must each give one line that, once trimmed, is exactly "[Log]
            // canceled"; trimming ignores a trailing carriage return or spaces.
            Assert.Equal(2, log.Split('\n').Count(line => line.Trim() == "[Log] canceled"));
        }

        [Fact]
        public void PushServiceStartsAndPostsToThisDevice()
        {
            // The whole launch is captured, because the state change with the user id is logged
            // while the lobby is reached.
            string log = Logged(() => Play.ToLobby());
            string me = "os-" + SystemInfo.deviceUniqueIdentifier;
            Assert.Contains("stateChanges.to.userId: " + me, log);
            OnlineNotification.Instance.SendTag(new Dictionary<string, string> { { "level", "b" } });
            OnlineNotification.Instance.SendNotification(new Dictionary<string, object> { { "en", "Come back" } });
            Assert.Equal("b", OneSignal.Tags["level"]);
            Assert.Equal(new List<string> { me }, OneSignal.Posted.Last()["include_player_ids"]);
        }

        [Fact]
        public void InterstitialAtMatchStartAndBackToLobby()
        {
            // The count is static and carries over from earlier tests, so it is compared with the
            // value read here: for example 4 before, 5 once the match starts, 6 back in the lobby.
            int shown = InterstitialAd.ShowCount;
            Play.ToMatch("1");
            Assert.Equal(shown + 1, InterstitialAd.ShowCount);
            Play.Run("call GameManager.BackToMenu", "wait 3");
            Assert.Equal(shown + 2, InterstitialAd.ShowCount);
        }

        [Fact]
        public void ImagePickerHasNoDeviceAndAnswersByMessage()
        {
            Play.ToLobby();
            var picker = (Kakera.Unimgpicker)Program.Find("Unimgpicker");
            string path = null, error = null;
            // The handlers are attached before Show so that its immediate failure is caught.
            picker.Completed += p => path = p;
            picker.Failed += m => error = m;
            Play.Run("call Unimgpicker.Show Avatar avatar.png 512");
            Assert.Equal("Unimgpicker is not supported on this platform.", error);
            // SendMessage calls OnComplete and OnFailure by name, as a native side would, so the
            // tuple check proves both messages reach the handlers.
            GameObject.Find("Unimgpicker").SendMessage("OnComplete", "avatar.png");
            GameObject.Find("Unimgpicker").SendMessage("OnFailure", "cancelled");
            Assert.Equal(("avatar.png", "cancelled"), (path, error));
        }

        [Fact]
        public void MatchVideoAndLinkAreShared()
        {
            Play.ToMatch("1");
            // The match runs for ten seconds before the surrender, so there is play to record when
            // the video is shared.
            string log = Logged(() => Play.Run("wait 10", "call GameManager.OKSurrender", "call GameManager.ShareVideo", "call GameManager.Share"));
            // The last entry handed to the share sheet must be a path to a file that exists.
            Assert.True(File.Exists(ShareSheet.Shared.Last()));
            Assert.Contains("[Log] post_", log);
        }

        [Fact]
        public void ComponentsRunWhereTheScenesHoldThem()
        {
            Play.ToLobby();
            Assert.Equal("GridSnap.done = True", Play.Run("show GridSnap.done"));
            float turn = Program.Find("RotateControl").transform.localEulerAngles.y;
            Play.Run("wait 1");
            Assert.NotEqual(turn, Program.Find("RotateControl").transform.localEulerAngles.y);
            // Freeze is called twice on purpose: the later check for a single Combined Mesh child
            // means a second freeze must not add another.
            Play.Run("call SelectPlayerController.CreateGame", "wait 3", "toggle GameManager.tog2DMap on", "call SkinnedMeshBaker.Freeze", "call SkinnedMeshBaker.Freeze");
            Assert.Equal("Pixelation.cam.targetTexture.width = 300\nPixelation.cam.orthographicSize = 4.6875",
                Play.Run("show Pixelation.cam.targetTexture.width", "show Pixelation.cam.orthographicSize"));
            var gradient = GameManager.Instance.checkTitle.vertices;
            // The first two vertices of the title must differ in red, so a gradient has been
            // applied.
            Assert.NotEqual(gradient[0].color.r, gradient[1].color.r);
            var baker = Program.Find("SkinnedMeshBaker").transform;
            Assert.Single(baker.Cast<Transform>(), child => child.name.StartsWith("Combined Mesh"));
            // After freezing, the first skinned renderer is off while every plain mesh renderer
            // under the baker stays on.
            Assert.False(baker.GetComponentsInChildren<SkinnedMeshRenderer>()[0].enabled);
            Assert.All(baker.GetComponentsInChildren<MeshRenderer>(), part => Assert.True(part.enabled));
        }

        [Fact]
        public void PreviewPlaysThePieceStates()
        {
            Play.Start("Preview");
            // Each call answers "ok" and each show answers "name = value", so the expected text
            // interleaves them in command order; the animator state follows the piece state.
            Assert.Equal("ok\nok\nPiece.currentState = Selected\nAnimator.state = Selected\nok\nPiece.currentState = Attack\nok\nPiece.currentState = Idle",
                Play.Run("wait 1", "call Test.Selected", "show Piece.currentState", "show Animator.state", "call Test.Attack", "show Piece.currentState",
                    "call Test.ReturnIdle", "show Piece.currentState"));
            Assert.Equal("ok\nPiece.currentState = Die", Play.Run("call Test.Die", "show Piece.currentState"));
        }
    }
}
