using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game afresh as the host does, each time with a PlayerPrefs folder of its own, and
    /// drives it with the host's commands.
    /// </summary>
    public static class Play
    {
        /// <summary>
        /// restart: the same device again, with the PlayerPrefs it kept.
        /// </summary>
        public static void Start(string scene = "Trademark", bool restart = false)
        {
            if (!restart)
            {
                Environment.SetEnvironmentVariable("GAME_PREFS_DIR", Path.Combine(Path.GetTempPath(), "chess-tests", Guid.NewGuid().ToString("N")));
            }
            Scenes.Register();
            PlayerLoop.Reset();
            LoginController.isSyncing = false;      // a new launch has no sync in progress
            SceneManager.LoadScene(scene);
            PlayerLoop.Frame();
        }

        /// <summary>
        /// The server stand-in on a free loopback port; gives its address.
        /// </summary>
        public static string StartServer(out GameServer server)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new GameServer(port);
            server.Start();
            return "http://127.0.0.1:" + port;
        }

        public static string Run(params string[] lines)
        {
            return string.Join("\n", lines.Select(Program.Run));
        }

        /// <summary>
        /// From the splash to the lobby as a guest with no server.
        /// </summary>
        public static void ToLobby(bool restart = false)
        {
            Start("Trademark", restart);
            Run("wait 7", "call LoginController.PlayAsGuest", "wait 3");
        }

        /// <summary>
        /// From the lobby into a match of that mode (TypePlay).
        /// </summary>
        public static void ToMatch(string mode, params string[] lobby)
        {
            ToLobby();
            Run("call MenuController.ChangeTypeGame " + mode);
            Run(lobby);
            Run("call SelectPlayerController.CreateGame", "wait 3");
        }
    }
}
